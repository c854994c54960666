/*
 * Draws one team's base panel, picked by team (0 red, 1 blue): team and college names, logo,
 * shield armour, health bar with numeric value, low-health alarm and invincibility overlay. Update
 * polls the shared ClientDataManager about every 0.1 s for names, shield, health and invincibility
 * in that order, while the trailing damage bar is eased every frame. The logo arrives through a
 * TeamLogoNotify event and is cached in the shared data, so a panel created later starts with the
 * received logo.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;
using System;
using UnityEngine.UI;
using DG.Tweening;

//基地
public class BaseItem : MonoBehaviour {
	 // 队伍信息
	public int team; //0是红队，1是蓝队
	// 队伍名字
	public Text schoolName;
	// 队伍头像
	public Image schoolIcon;

	// 基地护甲
    public Image armor;
	/// <summary>
	/// Material of the armor image; its _Percent value is set to the shield ratio from 0 to 1.
	/// </summary>
	private Material armorMaterial;

	public Text hpLabel;
	// 基地血条
	public Image blood;
	public Image bloodbg;
	// 血量数值
	public Text bloodValue;
	// 血条掉血过渡效果
	public Image bloodAnimation;
	// 基地无敌保护
	public Image bloodInvincible;
	// 低血量警报效果
	public TransAlpha lowBloodEffect;
	// 基地护盾
	public Text shield;

	ClientDataManager data;
	float updateTimeSpan;

	private Texture2D logoTexture;
	private Sprite logo;
	/// <summary>
	/// Matches any common CJK ideograph; names containing one get shorter length limits.
	/// </summary>
	private Regex regex;

	INotifier notifier;
	// Use this for initialization
	void Start () {
		notifier = new Notifier(ThreadPool.MainLoop);
		regex = new Regex("[\u4e00-\u9fa5]");
        data = ClientDataManager.Instance;
		armorMaterial = armor.material;
		if (armorMaterial.HasProperty("_Color"))
		{
			armorMaterial.SetColor("_Color", Color.white);
		}

		// After Start, only this handler changes the logo; until then the cached sprite or a team
		// default is used.
		notifier.AddEvent(ProtoDef.TeamLogoNotify, OnTeamLogoNotify);

		if (team == 0) {
			schoolIcon.sprite = data.redSchoolIcon != null ? data.redSchoolIcon : SpriteManager.Get("red");
		} else {
			schoolIcon.sprite = data.blueSchoolIcon != null ? data.blueSchoolIcon : SpriteManager.Get("blue");
		}
	}

	// Update is called once per frame
	void Update () {
        updateTimeSpan += Time.deltaTime;
		if (updateTimeSpan >= 0.1f) {
			DoUpdate();
		}
		// Runs every frame, outside the 0.1 s throttle, so the trailing bar eases smoothly.
		UpdateBloodAnimation();
	}

	void DoUpdate() {
		updateTimeSpan = 0f;
        if(team == 0)
        {
			UpdateRedSchool();
			// Shield runs before the invincible update, so it sees the overlay's state from the
			// previous tick when deciding whether to show the health number.
			UpdateRedShield();
            UpdateRedBlood();
			UpdateRedInvincibleEffect();
		}
        if(team == 1)
        {
			UpdateBlueSchool();
			UpdateBlueShield();
			UpdateBlueBlood();
			UpdateBlueInvincibleEffect();
		}

	}

	void UpdateRedSchool() {
		string schoolNameString = Utility.TrimString(data.teamInfos[0].team_name);
		string collegeNameString = Utility.TrimString(data.teamInfos[0].college_name);

        // 去除空格
		schoolNameString = schoolNameString == "default" ? "红队" : schoolNameString;
		collegeNameString = collegeNameString == "default" ? "红队" : collegeNameString;

        // Length limits are 16 characters for the college name and 14 for the team name, or 9 and
        // 8 when any CJK ideograph is present; e.g. a 20-letter Latin college name keeps 16
        // letters plus "..".
        int collegeNameLimit = 16;
        
		if (regex.IsMatch(collegeNameString))
			collegeNameLimit = 9;

        if (collegeNameString.Length > collegeNameLimit)
            collegeNameString = string.Format("{0}..", collegeNameString.Substring(0,collegeNameLimit));

        int schoolNameLimit = 14;
		if (regex.IsMatch(schoolNameString))
			schoolNameLimit = 8;

        if (schoolNameString.Length > schoolNameLimit)
            schoolNameString = string.Format("{0}..", schoolNameString.Substring(0, schoolNameLimit));

		// Red lists team then college; the blue panel uses the mirrored order.
		schoolName.text = string.Format("{0}   {1}", schoolNameString, collegeNameString);
    }

    void UpdateRedShield() {
		shield.text = "" + data.baseShield.redShield;
        // With no shield the armour is hidden and the health number returns unless the invincible
        // overlay covers it; with a shield the number is hidden.
        if (data.baseShield.redHasShield == 0 || data.baseShield.redShield == 0)
        {
            armorMaterial.SetFloat("_Percent", 0f);
            armor.gameObject.SetActive(false);
            bloodValue.gameObject.SetActive(!bloodInvincible.gameObject.activeSelf);
        }
        else
        {
            armor.gameObject.SetActive(true);
            bloodValue.gameObject.SetActive(false);
			
			// 处理特殊情况：等于最大值时直接显示满，防止出现少量空隙
			if(data.baseShield.redShield == 1500)
			{
				armorMaterial.SetFloat("_Percent", 1f);
			}
			else
			{
				// Shield is scaled against 1500, e.g. 750 gives 0.5.
				armorMaterial.SetFloat("_Percent", data.baseShield.redShield / 1500f);
			}
        }
    }

    void UpdateRedBlood() {
        // Red base health comes from robotsData entry 10; blue uses entry 110.
        int redVal = data.robotsData[(int)ProtoDef.RobotID.ROBOT_ID_BASE].curHP;
		int redFix = data.robotsData[(int)ProtoDef.RobotID.ROBOT_ID_BASE].fixHP;
		if (redVal == 0 || redFix == 0) {
			bloodAnimation.gameObject.SetActive(false);
			blood.rectTransform.sizeDelta = Vector2.zero;
		}
		else if (redVal == redFix)
		{
            //解决动画时切出来处于其他状态时满血条不满的问题
            bloodAnimation.gameObject.SetActive(false);
			blood.rectTransform.sizeDelta = new Vector2(880f, 80f);
			if (lowBloodEffect.running) {
				lowBloodEffect.StopAndFull();
			}
			blood.sprite = SpriteManager.Get("red_base_blood_top_full");
		}
		else {
			// Width is 39 px plus a share of 841, so any nonzero health stays visible and full
			// health is 880; e.g. 500 of 2000 gives 0.25*841+39 = 249.25 px.
			blood.rectTransform.sizeDelta = new Vector2((float)redVal/redFix * 841f + 39f, 80f);
			// Low-health look at 20% or less, e.g. 400 of 2000; the trailing bar is hidden and the
			// alarm started only once.
			if (redVal <= redFix * 0.2f) {
				bloodAnimation.gameObject.SetActive(false);
				if (!lowBloodEffect.running) {
					lowBloodEffect.StartByOne();
				}
				blood.sprite = SpriteManager.Get("red_base_blood_middle_lowhp_0");
			} else {
				bloodAnimation.gameObject.SetActive(true);
				if (lowBloodEffect.running) {
					lowBloodEffect.StopAndFull();
				}
				blood.sprite = SpriteManager.Get("red_base_blood_top");
			}
		}
		bloodValue.text = redVal.ToString();
    }

	void UpdateRedInvincibleEffect() {
		if (Utility.CheckInvincibleBuffExist((int)ProtoDef.RobotID.ROBOT_ID_BASE) || Utility.CheckInvincibleBuffExist((int)RobotID.R_ID_OUTPOST))
		{
			bloodInvincible.gameObject.SetActive(true);
		} else
		{
			bloodInvincible.gameObject.SetActive(false);
		}
	}

	private void OnTeamLogoNotify(RecvProtoEvent ev) {
		// Only notifications for this panel's team are used; an empty payload restores the default
		// team sprite.
		S1ProtoTeamLogoNotify proto = (S1ProtoTeamLogoNotify)ev.proto;
		if (team == proto.teamid) {
			if (proto.dataLen != 0) {
				try {
					logoTexture = new Texture2D(128, 128);
					// Payload is GB2312 text holding Base64 image data; trailing NUL padding is
					// trimmed before decoding, and LoadImage replaces the 128x128 placeholder size
					// with the image's own.
					byte[] logoData = Convert.FromBase64String(Encoding.GetEncoding("gb2312").GetString(proto.data).Trim('\0'));
					if (!logoTexture.LoadImage(logoData)) {
						throw new FormatException("logo is no image");
					}
					logo = Sprite.Create(logoTexture, new Rect(0, 0, logoTexture.width, logoTexture.height), new Vector2(0, 0));
					schoolIcon.sprite = logo;
					if (team == 0) {
						// Cached in shared data so later panels start with this logo.
						data.redSchoolIcon = logo;
					} else {
						data.blueSchoolIcon = logo;
					}
					// Lets Unity release earlier logo textures no longer referenced.
					Resources.UnloadUnusedAssets();
				} catch (Exception e) {
					// On failure the previous icon stays and the error is logged.
					Debuger.LogError(DebugLogEnum.GAMESERVICE, string.Format("校徽同步错误 {0} {1}", e.Message, e.StackTrace));
				}
			} else {
				
				if (team == 0) {
					data.redSchoolIcon = SpriteManager.Get("red");
					schoolIcon.sprite = data.redSchoolIcon;
				} else {
					data.blueSchoolIcon = SpriteManager.Get("blue");
					schoolIcon.sprite = data.blueSchoolIcon;
				}
			}
		}
	}

	void UpdateBlueSchool() {
		string schoolNameString = Utility.TrimString(data.teamInfos[1].team_name);
		string collegeNameString = Utility.TrimString(data.teamInfos[1].college_name);

		// 去除空格
		schoolNameString = schoolNameString == "default" ? "蓝队" : schoolNameString;
		collegeNameString = collegeNameString == "default" ? "蓝队" : collegeNameString;

		int collegeNameLimit = 16;
		if (regex.IsMatch(collegeNameString))
			collegeNameLimit = 9;
		if (collegeNameString.Length > collegeNameLimit)
			collegeNameString = string.Format("{0}..", collegeNameString.Substring(0, collegeNameLimit));

		int schoolNameLimit = 14;
		if (regex.IsMatch(schoolNameString))
			schoolNameLimit = 8;
		if (schoolNameString.Length > schoolNameLimit)
			schoolNameString = string.Format("{0}..", schoolNameString.Substring(0, schoolNameLimit));

		schoolName.text = string.Format("{0}   {1}", collegeNameString, schoolNameString);
	}

	void UpdateBlueShield() {
		shield.text = "" + data.baseShield.blueShield;
        if (data.baseShield.blueHasShield == 0 || data.baseShield.blueShield == 0)
        {
            armorMaterial.SetFloat("_Percent", 0f);
            armor.gameObject.SetActive(false);
            bloodValue.gameObject.SetActive(!bloodInvincible.gameObject.activeSelf);
        }
        else
        {
            armor.gameObject.SetActive(true);
			bloodValue.gameObject.SetActive(false);

			// 处理特殊情况：等于最大值时直接显示满，防止出现少量空隙
			if(data.baseShield.blueShield == 1500)
			{
				armorMaterial.SetFloat("_Percent", 1f);
			}
			else
			{
				armorMaterial.SetFloat("_Percent", data.baseShield.blueShield / 1500f);
			}
        }
    }

    void UpdateBlueBlood() {
        int blueVal = data.robotsData[(int)ProtoDef.RobotID.ROBOT_ID_BLUE_BASE].curHP;
		int blueFix = data.robotsData[(int)ProtoDef.RobotID.ROBOT_ID_BLUE_BASE].fixHP;
		if (blueVal == 0 || blueFix == 0) {
			bloodAnimation.gameObject.SetActive(false);
			blood.rectTransform.sizeDelta = Vector2.zero;
		}
		else if (blueVal == blueFix) {
            //解决动画时切出来处于其他状态时满血条不满的问题
            bloodAnimation.gameObject.SetActive(false);
			blood.rectTransform.sizeDelta = new Vector2(880f, 80f);
			if (lowBloodEffect.running) {
				lowBloodEffect.StopAndFull();
			}
			blood.sprite = SpriteManager.Get("blue_base_blood_top_full");
        }
		else {
			// Same rule as the red bar: 39 px plus a share of 841.
			blood.rectTransform.sizeDelta = new Vector2((float)blueVal/blueFix * 841f + 39f, 80f);
			if (blueVal <= blueFix * 0.2f) {
				bloodAnimation.gameObject.SetActive(false);
				if (!lowBloodEffect.running) {
					lowBloodEffect.StartByOne();
				}
				blood.sprite = SpriteManager.Get("blue_base_blood_middle_lowhp_0");
			}
			else {
				bloodAnimation.gameObject.SetActive(true);
				if (lowBloodEffect.running) {
					lowBloodEffect.StopAndFull();
				}
				blood.sprite = SpriteManager.Get("blue_base_blood_top");
			}
		}
		bloodValue.text = "" + blueVal;
    }

	void UpdateBlueInvincibleEffect() {
		if (Utility.CheckInvincibleBuffExist((int) ProtoDef.RobotID.ROBOT_ID_BLUE_BASE) || Utility.CheckInvincibleBuffExist((int)RobotID.B_ID_OUTPOST))
		{
			bloodInvincible.gameObject.SetActive(true);
		} else
		{
			bloodInvincible.gameObject.SetActive(false);
		}
	}

	void UpdateBloodAnimation() {
		bloodAnimation.color = blood.color;
		Vector2 curSize = blood.rectTransform.sizeDelta;
		Vector2 animationSize = bloodAnimation.rectTransform.sizeDelta;
		// Shrinks by 1/50 of the gap each frame, e.g. a 100 px gap closes by 2 px, then 1.96 px;
		// it stops once within 0.1 px.
		float speed = (animationSize.x - curSize.x) / 50;
		// Snaps instantly when health is zero or when the bar grows, so only losses are animated.
		if (curSize.x == 0 || animationSize.x < curSize.x)
		{
			bloodAnimation.rectTransform.sizeDelta = curSize;
		} else if (animationSize.x - curSize.x > 0.1f)
		{
			animationSize.x -= 1 * speed;
			bloodAnimation.rectTransform.sizeDelta = animationSize;
		}
	}

	void OnDestroy() {
		if (notifier != null) {
			notifier.RemoveEvent(ProtoDef.TeamLogoNotify, OnTeamLogoNotify);
		}
	}
}
