/*
 * Draws the player's own status bar: avatar, level and experience, health bar, power and buffer
 * energy, warning marks, bullet count and a buff highlight. Update calls DoUpdate about every 0.1
 * seconds. DoUpdate resets the timer and either blanks the bar while not logged in or refreshes
 * each part in turn from ClientDataManager's rdata. Sprites are picked by building names from the
 * team (red or blue), the robot type and the level. The energy bar colours come from the
 * serialized red and green fields, while text colours mostly use Color.red and Color.white.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusbarItem : MonoBehaviour {
    public Image avatar; // 头像
    public Image level, exp, expbg; // 等级和经验
    public Text id; // 编号
    public Image idborder;
    public Text bullets; // 弹量
    public Image bulletIcon;
    public Text bloodValue1, bloodValue3; // 血量
    public Image blood, addbuff;
    public Image bloodbg;
    public Image engry; // 能量缓冲
    public Image tip; // 连接提示
    /// <summary>
    /// Four marks; UpdateOthers shows the first warningCredit of them.
    /// </summary>
    public Image[] warnings; // 警报计数
    public Text engryValue, cacheValue; // 能量、缓冲能量数值
    public TransAlpha lowBloodEffect;

    public RobotBuffGrid buffgrid;
    private ClientDataManager data;
    /// <summary>
    /// Seconds since the last refresh; DoUpdate resets it to zero.
    /// </summary>
    private float updateTimeSpan;

    public Color red;
    public Color green;

    void Start() {
        data = ClientDataManager.Instance;
        buffgrid.InitId(data.rdata.robotID);
    }

    void Update() {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan >= 0.10f) {
            DoUpdate();
        }
    }

    void DoUpdate() {
        updateTimeSpan = 0;
        // Re-initialised on every refresh so the buff grid follows the current robot ID.
        buffgrid.InitId(data.rdata.robotID);

        if (data.LoginStatus != (int)CLIENT_LOGIN_STATUS.LOGINED) {
            UpdateOffline();
        } else {
            UpdateOnline();
        }
    }

    private void UpdateOffline() {
        if (data.ClientTeamID == TEAM.RED) {
            avatar.sprite = SpriteManager.Get("red_statusbar_avatar_empty");
        }
        if (data.ClientTeamID == TEAM.BLUE) {
            avatar.sprite = SpriteManager.Get("blue_statusbar_avatar_empty");
        }
        // While offline, the bars collapse to zero size and every value reads zero.
        blood.rectTransform.sizeDelta = Vector2.zero;
        engry.rectTransform.sizeDelta = Vector2.zero;
        expbg.gameObject.SetActive(false);
        level.gameObject.SetActive(false);
        addbuff.gameObject.SetActive(false);
        exp.fillAmount = 0;
        bullets.text = "0";
        engryValue.text = "0 kW";
        cacheValue.text = "0 J";
        engry.color = Color.white;
        cacheValue.color = Color.white;
        id.gameObject.SetActive(false);
        tip.gameObject.SetActive(false);
        warnings[0].gameObject.SetActive(false);
        warnings[1].gameObject.SetActive(false);
        warnings[2].gameObject.SetActive(false);
        warnings[3].gameObject.SetActive(false);
        bullets.gameObject.SetActive(false);
        idborder.gameObject.SetActive(false);
        bulletIcon.gameObject.SetActive(false);
    }
    private void UpdateOnline() {
        UpdateAvatar();
        UpdateLevelExp();
        UpdateBlood();
        UpdateEngry();
        UpdateOthers();
    }
    private void UpdateAvatar() {
        string team = "";
        string type = "";
        if (data.ClientTeamID == TEAM.RED) {
            team = "red";
        }
        if (data.ClientTeamID == TEAM.BLUE) {
            team = "blue";
        }
        if (data.rdata.robotType == ROBOT_TYPE.HERO) {
            type = "hero";
        }
        if (data.rdata.robotType == ROBOT_TYPE.INFANTRY) {
            type = "infantry";
        }
        if (data.rdata.robotType == ROBOT_TYPE.ENGINEER) {
            type = "enginner";
        }
        // Any robot type other than hero, infantry or engineer falls back to the infantry avatar;
        // for example, a blue hero gives blue_statusbar_avatar_hero.
        if (type == "") {
            type = "infantry";
        }
        string source = string.Format("{0}_statusbar_avatar_{1}", team, type);
        avatar.sprite = SpriteManager.Get(source);
    }

    private void UpdateLevelExp() {
        if (data.rdata.robotType == ROBOT_TYPE.HERO || data.rdata.robotType == ROBOT_TYPE.INFANTRY) { // 英雄和步兵只显示
            if (!exp.IsActive()) {
                exp.gameObject.SetActive(true);
            }
            if (!expbg.IsActive()) {
                expbg.gameObject.SetActive(true);
            }
            if (!level.IsActive()) {
                level.gameObject.SetActive(true);
            }
            string team = "";
            string levelIcon = "";
            if (data.ClientTeamID == TEAM.RED) {
                team = "red";
            }
            if (data.ClientTeamID == TEAM.BLUE) {
                team = "blue";
            }
            // Levels outside 1 to 3 show the level 1 icon.
            if (data.rdata.level == 1) {
                levelIcon = "1";
            } else if (data.rdata.level == 2) {
                levelIcon = "2";
            } else if (data.rdata.level == 3) {
                levelIcon = "3";
            } else {
                levelIcon = "1";
            }
            string levelSource = string.Format("{0}_statusbar_level_{1}", team, levelIcon);
            string expSource = string.Format("{0}_statusbar_expbar_bg", team);
            level.sprite = SpriteManager.Get(levelSource);
            expbg.sprite = SpriteManager.Get(expSource);
            // At level 3 the bar is drawn full instead of as exp over levelUpExp.
            if (data.rdata.level != 3) {
                exp.fillAmount = data.rdata.exp / data.rdata.levelUpExp;
            } else {
                exp.fillAmount = 1;
            }
        } else {
            if (exp.IsActive()) {
                exp.gameObject.SetActive(false);
            }
            if (expbg.IsActive()) {
                expbg.gameObject.SetActive(false);
            }
            if (level.IsActive()) {
                level.gameObject.SetActive(false);
            }
        }
    }
    private void UpdateBlood() {
        bloodValue1.text = data.rdata.curHP.ToString();
        bloodValue3.text = data.rdata.fixHP.ToString();
        // ∵ 能量槽 & 血量槽 的底衬 相对于 上面居中 作用
        // ∴ sizeDelta = (最大宽度，64)
        if (data.rdata.robotStatus.survivalState) {
            // The width is the health fraction of 380 px; for example, 150 of 200 HP gives 285. At
            // or above fixHP the width is clamped to 380, and the addbuff overlay always takes the
            // same width.
            float len = (float)data.rdata.curHP / data.rdata.fixHP * 380;
            if (data.rdata.curHP >= data.rdata.fixHP) {
                blood.rectTransform.sizeDelta = new Vector2(380, 64);
                addbuff.rectTransform.sizeDelta = new Vector2(380, 64);
            } else {
                blood.rectTransform.sizeDelta = new Vector2(len, 64);
                addbuff.rectTransform.sizeDelta = new Vector2(len, 64);
            }
        } else {
            // Only the health bar collapses when the robot is not alive; addbuff keeps its last
            // size.
            blood.rectTransform.sizeDelta = Vector2.zero;
        }
    }

    private void UpdateEngry() {
        engryValue.text = $"{data.rdata.curPower:F1} W";
        cacheValue.text = $"{data.rdata.cachePower:F1} J";

        // Power above fixPower turns the power value red.
        if (data.rdata.curPower > data.rdata.fixPower) {
            engryValue.color = Color.red;
        } else {
            engryValue.color = Color.white;
        }

        // Engineers always get a plain white energy bar, and SetNativeSize then replaces the 300
        // by 30 size with the sprite's own size.
        if (data.rdata.robotType == ROBOT_TYPE.ENGINEER) {
            engry.color = Color.white;
            cacheValue.color = Color.white;
            engryValue.color = Color.white;
            engry.rectTransform.sizeDelta = new Vector2(300f, 30f);
            engry.SetNativeSize();
            return;
        } 
        // Without a positive unrecoverable threshold, only the colours are reset and the bar keeps
        // its previous size.
        if (data.rdata.fixCachePowerUnrecoverableThreshold <= 0) {
            engry.color = Color.white;
            cacheValue.color = Color.white;
            return;
        } 
        // Above the recoverable threshold, the 300 px bar shows, in green, how far the buffer
        // energy lies between the recoverable and unrecoverable thresholds.
        if (data.rdata.cachePower > data.rdata.fixCachePowerRecoverableThreshold) {
            float f = (data.rdata.cachePower - data.rdata.fixCachePowerRecoverableThreshold) / (data.rdata.fixCachePowerUnrecoverableThreshold - data.rdata.fixCachePowerRecoverableThreshold);
            engry.rectTransform.sizeDelta = new Vector2(f * 300, 30);
            engry.color = green;
            cacheValue.color = green;
            return;
        }
        // At or below the recoverable threshold, the bar shows buffer energy as a fraction of that
        // threshold. It turns red at 60 px or less, which is one fifth of the 300 px width.
        if (data.rdata.cachePower <= data.rdata.fixCachePowerRecoverableThreshold) {
            float f = data.rdata.cachePower / data.rdata.fixCachePowerRecoverableThreshold;
            engry.rectTransform.sizeDelta = new Vector2(f * 300, 30);
            if (engry.rectTransform.sizeDelta.x <= 60) {
                engry.color = red;
                cacheValue.color = red;
            } else {
                engry.color = Color.white;
                cacheValue.color = Color.white;
            }
        }
    }

    private void UpdateOthers() {
        id.gameObject.SetActive(true);
        idborder.gameObject.SetActive(true);
        bullets.gameObject.SetActive(true);
        bulletIcon.gameObject.SetActive(true);
        tip.gameObject.SetActive(true);
        // The connection hint stays visible, showing the disconnect sprite, only while connState
        // is false.
        if (!data.rdata.robotStatus.connState) {
            tip.sprite = SpriteManager.Get("teammate_disconnect");
        } else {
            tip.gameObject.SetActive(false);
        }
        // Only credits from 0 to 4 update the marks: the first warningCredit marks are shown and
        // the rest hidden, so 2 lights marks 0 and 1. Other values leave the marks as they were.
        if (data.rdata.warningCredit >= 0 && data.rdata.warningCredit <= 4) {
            for (int i = 0; i < data.rdata.warningCredit; ++i) {
                if (!warnings[i].gameObject.activeSelf) {
                    warnings[i].gameObject.SetActive(true);
                } 
            }
            for (int i = data.rdata.warningCredit; i < 4; ++i) {
                if (warnings[i].gameObject.activeSelf) {
                    warnings[i].gameObject.SetActive(false);
                }
            }
        }

        if (data.ClientTeamID == TEAM.RED) {
            // Red reads supply slot 1; 50 usable bullets or fewer turns the count red.
            bullets.text = (data.supplyStatus[1].usableBullets).ToString();
            if (data.supplyStatus[1].usableBullets <= 50) {
                bullets.color = Color.red;
            } else {
                bullets.color = Color.white;
            }
            id.text = data.rdata.robotID.ToString();
            idborder.sprite = SpriteManager.Get("red_statusbar_id_border");
            bloodbg.sprite = SpriteManager.Get("red_statusbar_blood_background");
            addbuff.sprite = SpriteManager.Get("red_statusbar_blood_slid_addbuff");
            // Below 20% of max HP, the low-health sprite is used and the flash effect is started
            // once. Going back above that level stops the effect with StopAndFull.
            if (data.rdata.curHP < data.rdata.fixHP * 0.2f) {
                blood.sprite = SpriteManager.Get("red_statusbar_blood_slid_low");
                if (!lowBloodEffect.running) {
                    lowBloodEffect.StartByOne();
                }
            } else {
                blood.sprite = SpriteManager.Get("red_statusbar_blood_slid");
                if (lowBloodEffect.running) {
                    lowBloodEffect.StopAndFull();
                }
            }
        } else if(data.ClientTeamID == TEAM.BLUE) {  // 蓝
            // Blue reads supply slot 3, with the same 50-bullet red threshold.
            bullets.text = (data.supplyStatus[3].usableBullets).ToString();
            if (data.supplyStatus[3].usableBullets <= 50) {
                bullets.color = Color.red;
            } else {
                bullets.color = Color.white;
            }
            // Blue IDs are shown minus 100, so robot 103 displays as 3.
            id.text = (data.rdata.robotID - 100).ToString();
            idborder.sprite = SpriteManager.Get("blue_statusbar_id_border");
            bloodbg.sprite = SpriteManager.Get("blue_statusbar_blood_background");
            addbuff.sprite = SpriteManager.Get("blue_statusbar_blood_slid_addbuff");
            if (data.rdata.curHP < data.rdata.fixHP * 0.2f) {
                blood.sprite = SpriteManager.Get("blue_statusbar_blood_slid_low");
                if (!lowBloodEffect.running) {
                    lowBloodEffect.StartByOne();
                }
            } else {
                blood.sprite = SpriteManager.Get("blue_statusbar_blood_slid");
                if (lowBloodEffect.running) {
                    lowBloodEffect.StopAndFull();
                }
            }
        }
        
        // The health bar overlay appears only while a rune buff exists for this robot.
        if (Utility.CheckRuneBuffExist(data.rdata.robotID)) {
            addbuff.gameObject.SetActive(true);
        } else {
            addbuff.gameObject.SetActive(false);
        }
    }
}
