/*
 * Fills one robot's result card from ClientDataManager once Init is called with its ID. Init
 * derives the team from the ID range, then InitData reads that robot's totalAttack from ResultInfo
 * and its level, type and status from robotsData. Each image gets a sprite from SpriteManager by a
 * name built from the team colour and those values. The damage bar is scaled against the highest
 * totalAttack among the team's robots 1–7 or 101–107 that are not robotType 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValidateRobot : MonoBehaviour
{
    public int ratio;
    public Image slid;
    public Image avatar;
    public Image level;
    public Image id;
    public Image tip;
    public Text hurt;

    private int m_id;
    private TeamType team;
    private ClientDataManager data;

    /// <summary>
    /// Must run before the card shows anything, because InitData relies on m_id, team and data
    /// being set here; IDs 1–11 are red and 101–111 blue.
    /// </summary>
    public void Init(int id)
    {
        m_id = id;

        data = ClientDataManager.Instance;
        if (m_id >= 1 && m_id <= 11)
        {
            team = TeamType.Red;
        }
        if (m_id >= 101 && m_id <= 111)
        {
            team = TeamType.Blue;
        }

        InitData();
    }

    private void InitData()
    {
        var color = "";
        if (team == TeamType.Red)
        {
            color = "red";
        }

        if (team == TeamType.Blue)
        {
            color = "blue";
        }

        // Without result data the damage text and bar are left as they are, but the sprites below
        // are still set.
        if (data.ResultInfo != null && data.ResultInfo.RobotsInfo != null)
        {
            int total = 0;
            if (team == TeamType.Red)
            {
                total = data.ResultInfo.RobotsInfo[m_id - 1].totalAttack;
            }
            if (team == TeamType.Blue)
            {
                // Blue robots are read at m_id - 90, so ID 101 reads index 11, right after red's
                // indexes 0–10 from m_id - 1.
                total = data.ResultInfo.RobotsInfo[m_id - 90].totalAttack;
            }
            hurt.text = total + "";
            // Zero damage collapses the bar completely instead of giving it the 50-pixel base used
            // below.
            if (total == 0)
            {
                slid.rectTransform.sizeDelta = Vector2.zero;
            }
            else
            {
                int maxValue = 0;
                if (team == TeamType.Red)
                {
                    for (int i = 1; i <= 7; i++)
                    {
                        int tmpIndex = UserIDConvertor.GetRobotIndexByID(i);
                        if (data.robotsData[i].robotType != (int)RobotType.ENGINEER && maxValue < data.ResultInfo.RobotsInfo[tmpIndex].totalAttack)
                        {
                            maxValue = data.ResultInfo.RobotsInfo[tmpIndex].totalAttack;
                        }
                    }
                }
                if (team == TeamType.Blue)
                {
                    for (int i = 101; i <= 107; i++)
                    {
                        int tmpIndex = UserIDConvertor.GetRobotIndexByID(i);
                        if (data.robotsData[i].robotType != (int)RobotType.ENGINEER && maxValue < data.ResultInfo.RobotsInfo[tmpIndex].totalAttack)
                        {
                            maxValue = data.ResultInfo.RobotsInfo[tmpIndex].totalAttack;
                        }
                    }
                }

                if (total == maxValue)
                {
                    slid.rectTransform.sizeDelta = new Vector2(200, 28);
                }
                else
                {
                    // Each robot gets a 50-pixel base plus its share of 150, so the best reaches
                    // the top bar's 200 and 60 against a best of 120 gives 0.5 * 150 + 50 = 125.
                    // The cap applies only when total exceeds maxValue by more than two thirds,
                    // which can happen for a robot the scan above skips.
                    float targetValue = (float)total / (float)maxValue * 150 + 50;
                    if (targetValue > 300)
                        targetValue = 300;
                    slid.rectTransform.sizeDelta = new Vector2(targetValue, 28);

                }
            }
        }

        if (team == TeamType.Red)
        {
            id.sprite = SpriteManager.Get(string.Format("red_validate_id_{0}", m_id));
        }
        if (team == TeamType.Blue)
        {
            // Blue sprite numbers start at 1, so ID 101 uses blue_validate_id_1.
            id.sprite = SpriteManager.Get(string.Format("blue_validate_id_{0}", m_id - 101 + 1));
        }

        var tmpStr = string.Empty;
        if (team == TeamType.Red)
        {
            tmpStr = "red_validate_level_{0}";
        }
        if (team == TeamType.Blue)
        {
            tmpStr = "blue_validate_level_{0}";
        }
        // Levels 0 and 1 both use the first-level sprite.
        if (data.robotsData[m_id].level == 0)
        {
            tmpStr = string.Format(tmpStr, "1");
        }
        if (data.robotsData[m_id].level == 1)
        {
            tmpStr = string.Format(tmpStr, "1");
        }
        if (data.robotsData[m_id].level == 2)
        {
            tmpStr = string.Format(tmpStr, "2");
        }
        if (data.robotsData[m_id].level == 3)
        {
            tmpStr = string.Format(tmpStr, "3");
        }
        level.sprite = SpriteManager.Get(tmpStr);

        var typestr = "";
        // Types 2, 5 and 4 get their own avatars, and every other type, including 3, falls back to
        // infantry; _dead is appended when the robot is not alive.
        if (data.robotsData[m_id].robotType == (int)RobotType.HERO)
        {
            typestr = "hero";
        }
        else if (data.robotsData[m_id].robotType == (int)RobotType.AERIAL)
        {
            typestr = "airplane";
        }
        else if (data.robotsData[m_id].robotType == (int)RobotType.Robot_SENTRY)
        {
            typestr = "guard";
        }
        else
        {
            typestr = "infantry";
        }
        var avtarprefix = string.Format("{0}_validate_{1}", color, typestr);
        if (!data.robotsData[m_id].robotStatus.survivalState)
        {
            avtarprefix += "_dead";
        }
        avatar.sprite = SpriteManager.Get(avtarprefix);

        // Only one tip shows, checked in this order: offline, then deathSubState 10, then dead. A
        // connected, live robot hides it.
        tip.gameObject.SetActive(true);
        if (!data.robotsData[m_id].robotStatus.connState)
        {
            tip.sprite = SpriteManager.Get("validate_offline");
        }
        else if (data.robotsData[m_id].robotStatus.deathSubState == (uint)eDeathSubState.SENDOFF)
        {
            tip.sprite = SpriteManager.Get("validate_ban");
        }
        else if (!data.robotsData[m_id].robotStatus.survivalState)
        {
            tip.sprite = SpriteManager.Get("validate_dead");
        }
        else
        {
            tip.gameObject.SetActive(false);
        }
    }
}
