/*
 * Counts down a warning popup's lifetime and destroys its own GameObject when the countdown
 * reaches zero. Each frame it refreshes a seconds label and a localized message built from the HP
 * reduction percent. SetParm or SetParmNotMe fills the percent and duration from a WarningNotify,
 * choosing the self or the others duration. ResetTime and SetTime restart the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BothMaskWaring : MonoBehaviour
{
    public Text title;
    public Text messageTime;
    public Text showTime;
    public int aliveTime;
    private float timing;
    private bool isme = false;
    private int robotid = 0;
    private int reduce_hp_percent = 0;
 
    // Start is called before the first frame update
    void Start()
    {
        timing = aliveTime;
    }

    // Update is called once per frame
    void Update()
    {
        timing -= Time.deltaTime;
        if (timing <= 0)
        {
            Destroy(gameObject);
            return;
        }
        // Mathf.Ceil rounds the remaining time up, so 2.3 seconds left shows as "3s" and the label
        // reads "1s" until the countdown actually ends.
        this.showTime.text = Mathf.Ceil(timing) + "s";
        // The localized format string receives the HP percent first and the rounded-up seconds
        // second.
        this.messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_2021_both"), this.reduce_hp_percent, Mathf.Ceil(timing));
    }

    public void ResetTime() {
        timing = aliveTime;

    }

    public void SetTime(float _time) {
        this.timing = _time;
        this.aliveTime = (int)_time;
    }

    internal void SetParm(WarningNotify p)
    {
        isme = true;
        reduce_hp_percent = p.hpChangePercent;
        aliveTime = p.maskTimeSelf;
        timing = aliveTime;
        robotid = p.robotID;
    }

    internal void SetParmNotMe(WarningNotify p)
    {
        isme = false;
        reduce_hp_percent = p.hpChangePercent;
        aliveTime = p.maskTimeOthers;
        timing = aliveTime;
        robotid = p.robotID;
    }
}
