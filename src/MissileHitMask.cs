/*
 * Shows a countdown label for a dart-hit message and destroys itself when time runs out. The title
 * names the scoring side from a team id.
 */
using UnityEngine;
using UnityEngine.UI;


public class MissileHitMask : MonoBehaviour
{
	public Text title;
	public Text messageTime;
	public Text showTime;
	private float timing;
	private int reduce_hp_percent;
	private void Start()
	{
	}
	private void Update()
    {
        timing -= Time.deltaTime;
        if (timing <= 0)
        {
            Destroy(gameObject);
            return;
        }
        showTime.text = Mathf.Ceil(timing).ToString() + "s";
    }
    public void SetTime(float _time)
    {
        // Adds to the remaining time. Timing starts at 0, so if this is not called before the
        // first Update, the object is destroyed on that frame.
        timing += _time;
    }
	public void SetDartHitBase(int teamid)
	{
		// Team id 1 picks the red-side sentence. Any other value picks the blue-side one.
		if (teamid == 1)
		{
			title.text = "红方飞镖击中蓝方基地";
		}
		else
		{
			title.text = "蓝方飞镖击中红方基地";
		}
	}
	public void SetDartHitOutpost(int teamid)
	{
		if (teamid == 1)
		{
			title.text = "红方飞镖击中蓝方前哨站";
		}
		else
		{
			title.text = "蓝方飞镖击中红方前哨站";
		}
	}
}
