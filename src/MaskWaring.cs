/*
 * Counts down a warning overlay and destroys its GameObject when the time runs out. Each frame it
 * rewrites the remaining-seconds label and the warning sentence. SetParm fills in the view for the
 * robot being warned, SetParmNotMe fills in the view for other robots, and both load the robot id,
 * HP percent and duration from the notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskWaring : MonoBehaviour
{
    public Text title;
    public Text messageTime;
    public Text showTime;
    public int aliveTime;
    private float timing;
    private bool isme;
    private int robotid;
    private int reduce_hp_percent;
    private void Start()
    {
        timing = aliveTime;
    }
    private void Update()
    {
        // The object destroys itself once the time reaches zero. Holders of a reference then see
        // null and can show the next warning.
        timing -= Time.deltaTime;
        if (timing <= 0)
        {
            Destroy(gameObject);
            return;
        }
        // Rounds up, so 2.3 seconds left displays as "3s".
        showTime.text = Mathf.Ceil(timing).ToString() + "s";
        if (isme)
        {
            // Ids below 100 use the red string with the id as is. Ids of 100 and above use the
            // blue string minus 100, so 103 shows as 3.
            if (robotid < 100)
            {
                if (ClientDataManager.Instance.rdata.robotID == (int)RobotType.SENTINEL)
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_2021_red"), robotid, 0, Mathf.Ceil(timing));
                }
                else
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_2021_red"), robotid, reduce_hp_percent, Mathf.Ceil(timing));
                }
            }
            else
            {
                if (ClientDataManager.Instance.rdata.robotID == (int)RobotType.BLUE_SENTINEL)
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_2021_blue"), robotid - 100, 0, Mathf.Ceil(timing));
                }
                else
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_2021_blue"), robotid - 100, reduce_hp_percent, Mathf.Ceil(timing));
                }
            }
            Debuger.Log(DebugLogEnum.GAMESERVICE,messageTime.text);
        }
        else
        {
            if (robotid < 100)
            {
                if (ClientDataManager.Instance.rdata.robotID == (int)RobotType.SENTINEL)
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_Notme_2021_red"), robotid, 0, Mathf.Ceil(timing));
                }
                else
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_Notme_2021_red"), robotid, 5, Mathf.Ceil(timing));
                }

            }
            else
            {
                if (ClientDataManager.Instance.rdata.robotID == (int)RobotType.BLUE_SENTINEL)
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_Notme_2021_blue"), robotid - 100, 0, Mathf.Ceil(timing));
                }
                else
                {
                    messageTime.text = string.Format(LanguageManager.GetString("Message_YellowWarning_Notme_2021_blue"), robotid - 100, 5, Mathf.Ceil(timing));
                }
            }

        }
    }

    public void ResetTime()
    {
        // Restores the last duration set by SetParm, SetParmNotMe or SetTime.
        timing = aliveTime;
    }
    public void SetTime(float _time)
    {
        timing = _time;
        // aliveTime stores the whole-number part, so SetTime(2.5f) makes a later ResetTime restart
        // at 2.
        aliveTime = (int)_time;
    }

    internal void SetParm(WarningNotify p)
    {
        isme = true;
        reduce_hp_percent = p.hpChangePercent;
        aliveTime = p.maskTimeSelf;
        // aliveTime is set along with timing, so Start reloading timing from aliveTime gives the
        // same duration.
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
