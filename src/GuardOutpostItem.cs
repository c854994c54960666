/*
 * Shows the status widget for the one guard or outpost robot chosen by robotId in data.robotsData.
 * Start turns the robot ID into a team string, which is passed with each "{0}_..." format key to
 * SpriteManager.Get. Update calls DoUpdate only once enough frame time has built up. DoUpdate
 * checks the index and slot, then refreshes the blood bar, the bullet text and one type-specific
 * sprite set. UpdateGuardLogic and UpdateOutpostLogic each return early unless robotType matches,
 * so at most one of them acts on a frame. CheckAbnormalState and CheckOtherState read join,
 * connection and death flags to pick the abnormal, offline or sent-off visuals.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大本营前哨站UI类
/// </summary>
public class GuardOutpostItem : MonoBehaviour
{
    public int robotId; //小车Id
    public Text bloodValue; //文本，剩余血量
    public Image bloodSlid; // 总血量条
    public Image bloodbg; //血条背景图
    public Image bg; // 小车背景
    public Image border; // 小车镜框
    public Image bulletImg; // 图标
    public Image avatar; // 小车头像
    public Text bullet; // 剩余子弹
    public Material gray_effect; // 灰度效果
    /// <summary>
    /// Flashes while HP is at or below a fifth of its maximum. In every other state it is stopped
    /// and set to full alpha.
    /// </summary>
    public TransAlpha lowBloodEffect;

    GameObject guard = null;

    /// <summary>
    /// Frame time summed up. DoUpdate runs only once this reaches 0.1 seconds.
    /// </summary>
    float updateTimeSpan = 0;

    private ClientDataManager data;

    /// <summary>
    /// Stays null if robotId is none of the four guard or outpost IDs. It is passed as the format
    /// argument of every sprite key.
    /// </summary>
    private string teamType;

	// Use this for initialization
	void Start()
    {
        data = ClientDataManager.Instance;

        if (robotId == (int)RobotStatusManager.RobotID.Guard_RED || robotId == (int)RobotStatusManager.RobotID.Outpost_RED)
        {
            teamType = "red";
        }

        if (robotId == (int)RobotStatusManager.RobotID.Guard_BLUE || robotId == (int)RobotStatusManager.RobotID.Outpost_BLUE)
        {
            teamType = "blue";
        }
	}
	
	// Update is called once per frame
	void Update()
    {
        updateTimeSpan += Time.deltaTime;

        if (updateTimeSpan >= 0.1f)
        {
            DoUpdate();
        }	
	}

    void DoUpdate()
    {
        // Range check before indexing. An empty slot also skips the frame, so the widget keeps
        // whatever it showed last.
        if (robotId < 0 || robotId >= data.robotsData.Length)
        {
            return;
        }

        if (data.robotsData[robotId] == null)
        {
            return;
        }

        UpdateBlood();

        UpdateBullet();

        UpdateGuardLogic();

        UpdateOutpostLogic();
    }

    void UpdateBlood()
    {
        int curHp = 0;
        int fixHp = 0;
        curHp = data.robotsData[robotId].curHP;
        fixHp = data.robotsData[robotId].fixHP;

        // Zero HP or zero max HP: an abnormal robot (not joined, disconnected, or sent off) shows
        // a full bar with the number made invisible by a clear colour. Otherwise the bar is empty
        // and a gray "0" is shown.
        if (fixHp == 0 || curHp == 0)
        {
            if (CheckAbnormalState())
            {
                bloodSlid.fillAmount = 1.0f;
                bloodValue.color = Color.clear;
            }
            else
            {
                bloodSlid.fillAmount = 0.0f;
                bloodValue.color = Color.gray;
                bloodValue.text = "0";
            }
        }
        else
        {
            bloodValue.text = "" + curHp;
            bloodValue.color = Color.white;
            float percent = (float)curHp / fixHp;
            // The bar never drops below 10% while HP remains, so a little HP stays visible. For
            // example, 30/400 = 0.075 is shown as 0.1, and 200/400 shows as 0.5.
            bloodSlid.fillAmount = (percent > 0.1f || percent == 0.0f) ? percent : 0.1f;
        }
    }

    void UpdateBullet()
    {
        if (bullet == null)
        {
            return;
        }
		RobotDynamicStatus status = data.robotsData[robotId].robotStatus;
        // A guard that has not joined shows "-" in place of a count, and its icon is dimmed.
        bool openDrivingState = (robotId == (int)RobotStatusManager.RobotID.Guard_RED || robotId == (int)RobotStatusManager.RobotID.Guard_BLUE) && !status.joinState;
        int bulletLeft = data.robotsData[robotId].small_shooter1_left_sum;

        // Negative remaining counts are shown as 0.
        bullet.text = openDrivingState == true ? "-" :  "" + (bulletLeft > 0 ? bulletLeft : 0);

        // The icon is dimmed when bulletSum is at least 500, the robot is dead, the guard is
        // unjoined, or no bullets are left.
        if (data.robotsData[robotId].bulletSum >= 500 || !status.survivalState 
                                                      || openDrivingState || bulletLeft <= 0)
        {
            bullet.color = Color.gray;
            bulletImg.sprite = SpriteManager.Get("wingman_bullet_dark");
        }
        else
        {
            bullet.color = Color.white;
            bulletImg.sprite = SpriteManager.Get("wingman_bullet_light");
        }
    }

    void UpdateGuardLogic()
    {
        if (data.robotsData[robotId].robotType != (int)eRobotType.WINGMAN)
        {
            return;
        }
        // Format keys whose {0} is filled from teamType inside SpriteManager.Get. State suffixes
        // such as "_dead" or "_low" are appended below.
        string keyBg = "{0}_wingman_bg";
        string keyBullet = "{0}_wingman_bullet";
        string keyAvatar = "{0}_guard_avatar";
        string keyBloodBg = "{0}_wingman_blood_bg";
        string keyBlood = "{0}_wingman_blood";
		RobotDynamicStatus status = data.robotsData[robotId].robotStatus;

        // The states are tested in order: disconnected with zero HP, dead, invincible, low HP, and
        // normal. The first match wins. The two dead branches set the same keys, and in both the
        // abnormal check chooses the blood bar style.
        if (!status.connState && data.robotsData[robotId].curHP == 0)
        {
            keyBg += "_dead";
            if (CheckAbnormalState())
            {
                keyBlood += "_abnormal";
            }
            else
            {
                keyBlood += "_normal";
            }
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (!status.survivalState)
        {
            keyBg += "_dead";
            if (CheckAbnormalState())
            {
                keyBlood += "_abnormal";
            }
            else
            {
                keyBlood += "_normal";
            }
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (Utility.CheckInvincibleBuffExist(robotId))
        {
            keyBg += "_invincible";
            keyBlood += "_invincible";
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (data.robotsData[robotId].curHP * 5 <= data.robotsData[robotId].fixHP && data.robotsData[robotId].curHP != 0)
        {
            keyBlood += "_low";
            if (!lowBloodEffect.running)
            {
                lowBloodEffect.StartByOne();
            }
        }
        else
        {
            keyBlood += "_normal";
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        // An offline or sent-off robot has its avatar key replaced outright by "offline" or
        // "sendoff", not suffixed. That key has no {0}, so it is the same for both teams.
        CheckOtherState(robotId, ref keyAvatar);
		bg.sprite = SpriteManager.Get(keyBg, teamType);
		border.sprite = SpriteManager.Get(keyBullet, teamType);
		avatar.sprite = SpriteManager.Get(keyAvatar, teamType);
		bloodbg.sprite = SpriteManager.Get(keyBloodBg, teamType);
		bloodSlid.sprite = SpriteManager.Get(keyBlood, teamType);
    }

    /// <summary>
    /// Runs the same state chain as UpdateGuardLogic, but for outposts. It sets only the
    /// background, avatar and blood bar, and leaves the border and blood background alone.
    /// </summary>
    void UpdateOutpostLogic()
    {
        if (data.robotsData[robotId].robotType != (int)eRobotType.OUTPOST)
        {
            return;
        }

        string keyBlood = "{0}_wingman_blood";
        string keyBg = "{0}_wingman_bg";
        string keyAvatar = "{0}_outpost_avatar";
		RobotDynamicStatus status = data.robotsData[robotId].robotStatus;

        if (!status.connState && data.robotsData[robotId].curHP == 0)
        {
            keyBg += "_dead";
            if (CheckAbnormalState())
            {
                keyBlood += "_abnormal";
            }
            else
            {
                keyBlood += "_normal";
            }
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (!status.survivalState)
        {
            keyBg += "_dead";
            if (CheckAbnormalState())
            {
                keyBlood += "_abnormal";
            }
            else
            {
                keyBlood += "_normal";
            }
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (Utility.CheckInvincibleBuffExist(robotId))
        {
            keyBg += "_invincible";
            keyBlood += "_invincible";
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        else if (data.robotsData[robotId].curHP * 5 <= data.robotsData[robotId].fixHP && data.robotsData[robotId].curHP != 0)
        {
            keyBlood += "_low";
            if (!lowBloodEffect.running)
            {
                lowBloodEffect.StartByOne();
            }
        }
        else
        {
            keyBlood += "_normal";
            if (lowBloodEffect.running)
            {
                lowBloodEffect.StopAndFull();
            }
        }
        CheckOtherState(robotId, ref keyAvatar);
        bg.sprite = SpriteManager.Get(keyBg, teamType);
        avatar.sprite = SpriteManager.Get(keyAvatar, teamType);
		bloodSlid.sprite = SpriteManager.Get(keyBlood, teamType);
    }

    /// <summary>
    /// Puts the gray material on the background, border, avatar and, if present, the bullet text.
    /// Passing false sets it to null, which makes each Graphic fall back to its default material.
    /// </summary>
    void SetGrayEffect(bool enable)
    {
        if (enable)
        {
            bg.material = gray_effect;
            border.material = gray_effect;
            avatar.material = gray_effect;
            if (bullet != null)
            {
                bullet.material = gray_effect;
            }
        }
        else
        {
            bg.material = null;
            border.material = null;
            avatar.material = null;
            if (bullet != null)
            {
                bullet.material = null;
            }
        }
    }

    /// <summary>
    /// Abnormal means not joined, disconnected, or dead and sent off. A robot that is dead but not
    /// sent off counts as normal.
    /// </summary>
    bool CheckAbnormalState()
    {
		RobotDynamicStatus status = data.robotsData[robotId].robotStatus;
        if (!status.joinState 
            || !status.connState
            || (!status.survivalState && status.deathSubState == (uint)eDeathSubState.SENDOFF))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Offline is checked first, so a disconnected robot that was also sent off shows "offline". If
    /// neither applies, keyAvatar is left as it was.
    /// </summary>
    void CheckOtherState(int id, ref string keyAvatar)
    {
        string key = "";
        RobotDynamicStatus status = data.robotsData[id].robotStatus;
        if (!status.connState)
        {
            key = "offline";
        }
        else if (!status.survivalState 
            && status.deathSubState == (uint)eDeathSubState.SENDOFF)
        {
            key = "sendoff";
        }

        if (key != "")
        {
            keyAvatar = key;
        }
    }
}
