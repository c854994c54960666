/*
 * Drives the shooting HUD around the crosshair. About ten times a second it reads the local
 * robot's data from the client data singleton, counts the fitted launchers, and switches the panel
 * between hidden, single and double layouts. Each layout method first sets which widgets are
 * visible. The update methods then fill in ammo counts, launch speeds coloured against their
 * limits, and heat bars tinted by fill level, and they turn on the canvas blur and the overheat
 * image when heat passes its cap. A notifier subscribed in Start shows the armor hit indicator
 * named by each hit notification for this robot.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    public Text leftLabel;
    public Text leftValue;
    public Text rightLabel;
    public Text rightValue;

    public Text bulletLabel;
    public Text bulletNum;

    public Text leftbulletLabel;
    public Text leftbulletNum;

    /// <summary>
    /// The crosshair mark. DoUpdate shows or hides it from setGunSight on every refresh, including
    /// while logged out.
    /// </summary>
    public Image corss;

    public Image background;

    public Image overheat;
    /// <summary>
    /// Heat bar for the single layout; the two bars below are the left and right bars of the double
    /// layout, each filled with current heat divided by its cap.
    /// </summary>
    public Image singleSlid;
    public Image doubleSlidleft;
    public Image doubleSlidright;

    /// <summary>
    /// Containers for the heat bars. SingleShooterType and DoubleShooterType each leave exactly one
    /// of them active, and NoShooterType hides both.
    /// </summary>
    public GameObject singleHeat;
    public GameObject doubleHeat;

    /// <summary>
    /// Hit indicators, indexed by the armor number carried in a hit notification.
    /// </summary>
    public AttackedTipShow[] attackeds;

	/// <summary>
	/// Last launch speeds seen for the left (or only) readout and the right readout; a readout's
	/// colour is recomputed only when its incoming speed differs from the stored one.
	/// </summary>
	private float m_leftSpeed;
	private float m_rightSpeed;

    ClientDataManager data;
    void Start()
    {
        data = ClientDataManager.Instance;
        showMaskTiming = -1.0f;

        // Hit notifications are dispatched through a notifier bound to ThreadPool.MainLoop, and
        // OnHitNotify filters them down to this robot.
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.HitNotify, OnHitNotify);
    }

	Notifier notifier;
    /// <summary>
    /// Seconds since the last DoUpdate. Update adds frame time and DoUpdate resets it, so the HUD
    /// refreshes roughly every sixth or seventh frame at 60 fps.
    /// </summary>
    float updateTimeSpan = 0.0f;
    /// <summary>
    /// Set to 3 when a launch speed rises above its limit, 2 on overheat, and 0 when logged out.
    /// </summary>
    float showMaskTiming = 0.0f;
	void Update ()
	{
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f) {
            DoUpdate();
        }
    }

    void DoUpdate() {
        updateTimeSpan = 0.0f;
        // Without a successful login the panel is reset to an empty single layout instead of
        // reading robot data.
        if (data.LoginStatus != (int)LoginStatus.LOGIN_SUCCESS) {
            UpdateOffline();
        } else {
            // Counts detected small and big shooters, plus one for an extra shooter; for example,
            // one small shooter and an extra shooter give 2, the double layout.
            int shooterNum = data.rdata.robotModule.smallShooterDetectNum
                + data.rdata.robotModule.bigShooterDetectNum;
            if(data.rdata.robotModule.hasExShooter) {
                shooterNum++; 
            }
                
            // Counts above 2 match none of these branches, so the panel keeps whatever layout and
            // values it last had.
            if(shooterNum == 0) {
                UpdateNoShooter();
            } 
            
            if(shooterNum == 1) {
                UpdateSingleShooter();
            }

            if(shooterNum == 2) {
                UpdateDoubleShooter();
            }
        }
        
        // Toggled only when the state differs, so SetActive is not called on every refresh.
        if(data.setGunSight && !corss.gameObject.activeSelf) {
            corss.gameObject.SetActive(true);
        }

        if(!data.setGunSight && corss.gameObject.activeSelf) {
            corss.gameObject.SetActive(false);
        }
    }

	private void CheckShootSpeed()
	{
	}

    void UpdateOffline() {
        // Zeroes the readouts, hides the left column and the overheat image, and leaves the single
        // heat container active with an empty bar.
        showMaskTiming = 0.0f;
        rightValue.text = "0";
        bulletNum.text = "0";
        leftbulletNum.text = "0";
        
        rightLabel.text = LanguageManager.GetString("ShootPanel_Agency1RateFire");
        singleSlid.fillAmount = 0.0f;
        overheat.gameObject.SetActive(false);
        leftLabel.gameObject.SetActive(false);
        leftValue.gameObject.SetActive(false);

        singleHeat.gameObject.SetActive(true);
        doubleHeat.gameObject.SetActive(false);

        leftbulletLabel.gameObject.SetActive(false);
        leftbulletNum.gameObject.SetActive(false);
        background.sprite = SpriteManager.Get("crosshair_bg_single");
    }

    void UpdateNoShooter() {
        NoShooterType();
    }

    void UpdateSingleShooter() {
        SingleShooterType();

        // 如果是无人机，隐藏子弹数，只显示发射速度
        if(data.rdata.robotType == (int)RobotType.AERIAL) {
            // For aerial robots the text is still refreshed as current/max from the red or blue
            // airplane status, even though the widgets are hidden just below.
            if(data.ClientTeamID == (int) TeamID.RED) {
                bulletNum.text = data.redAirplaneStatus.curbullet.ToString() + "/"
                    + data.redAirplaneStatus.maxbullet.ToString();
            } else if(data.ClientTeamID == (int) TeamID.BLUE) {
                bulletNum.text = data.blueAirplaneStatus.curbullet.ToString() + "/"
                    + data.blueAirplaneStatus.maxbullet.ToString();
            }
            if(bulletNum.gameObject.activeSelf) {
                bulletNum.gameObject.SetActive(false);
            }
            if(bulletLabel.gameObject.activeSelf) {
                bulletLabel.gameObject.SetActive(false);
            }

            float smallSpeed = data.rdata.smallSpeed;
            // Aerial speed is judged against a fixed 30.0 rather than a limit from robot data; for
            // example, 31.2 turns the readout red and 29.8 turns it white.
            if(m_leftSpeed != smallSpeed) {
                m_leftSpeed = smallSpeed;
                if(m_leftSpeed > 30.0f) {
                    rightValue.color = Color.red;
                } else {
                    rightValue.color = Color.white;
                }
            }
            rightLabel.text = LanguageManager.GetString("ShootPanel_Agency1RateFire");
            rightValue.text = string.Format("{0:F1}", smallSpeed);
            background.sprite = SpriteManager.Get("crosshair_bg_single");
            // Returning here skips the heat section, so aerial robots get no heat bar update and
            // no overheat handling.
            return;
        }

        // The bullet widgets are re-enabled here because the aerial path hides them.
        if(!bulletNum.gameObject.activeSelf) {
            bulletNum.gameObject.SetActive(true);
        }
        if(!bulletLabel.gameObject.activeSelf) {
            bulletLabel.gameObject.SetActive(true);
        }

        float speed = 0.0f;
        float fixspeed = 0.0f;
        float curheat = 0.0f;
        float fixheat = 0.0f;

        // Texts are written only for the red and blue team IDs; for any other ID they keep their
        // previous value.
        if(data.rdata.robotType == (int)RobotType.HERO) {
            if(data.ClientTeamID == (int)TeamID.RED 
                || data.ClientTeamID == (int)TeamID.BLUE) {
                bulletNum.text = data.rdata.golfSum.ToString() + "/"
                    + data.rdata.golf_left_sum.ToString();
            }
        } else {
            if(data.ClientTeamID == (int)TeamID.RED 
                || data.ClientTeamID == (int)TeamID.BLUE) {
                // When the first performance entry, decoded from Base64 as GB2312, equals the
                // compared label, only the shot total is shown, without the remaining count.
                if(data.rdata.performance.data != null && UserIDConvertor.GetGB2312FromBase64(data.rdata.performance.data[0].性能类型) == "自动底盘") {
                    bulletNum.text = data.rdata.small_shooter1_sum.ToString();
                }else {
                    bulletNum.text = data.rdata.small_shooter1_sum.ToString() + "/"
                        + data.rdata.small_shooter1_left_sum.ToString();
                }
            }
        }

        // "发射速度/固定频率"
        if(data.rdata.robotType == (int)RobotType.HERO) {
            // Heroes read the big launcher's speed, limit, heat and heat cap; every other type
            // reads the small launcher's.
            speed = data.rdata.bigSpeed;
            fixspeed = data.rdata.bigFixSpeed;
            curheat = data.rdata.bigCurHeat;
            fixheat = data.rdata.bigFixHeat;
        } else {
            speed = data.rdata.smallSpeed;
            fixspeed = data.rdata.smallFixSpeed;
            curheat = data.rdata.smallCurHeat;
            fixheat = data.rdata.smallFixHeat;
        }
        rightLabel.text = LanguageManager.GetString("ShootPanel_Agency1RateFire");
        rightValue.text = string.Format("{0:F1}", speed);
        background.sprite = SpriteManager.Get("crosshair_bg_single");

        // Recoloured only when the speed changes; a speed above fixspeed turns the readout red and
        // sets showMaskTiming to 3.
        if(m_leftSpeed != speed) {
            m_leftSpeed = speed;
            if(m_leftSpeed > fixspeed) {
                showMaskTiming = 3.0f;
                rightValue.color = Color.red;
            }else{
                rightValue.color = Color.white;
            }
        }

        // Runs on every refresh, so a red readout turns white once the limit reaches an unchanged
        // speed; for example, speed 16 was red under limit 15, and a new limit of 18 whitens it.
        if(m_leftSpeed <= fixspeed) {
            rightValue.color = Color.white;
        }

        // "枪口热量/固定上限"
        if(fixheat != 0.0f) {
            singleSlid.fillAmount = curheat / fixheat;
            if(curheat <= fixheat / 2.0f) {
                singleSlid.sprite = SpriteManager.Get("crosshair_slid_circle_white");
            } else if(curheat > fixheat / 2.0f && curheat <= (float)(fixheat * 0.75)) {
                singleSlid.sprite = SpriteManager.Get("crosshair_slid_circle_yellow");
            } else {
                singleSlid.sprite = SpriteManager.Get("crosshair_slid_circle_red");
            }
        }

        // Above the cap the blur and overheat image turn on; otherwise both are cleared on each
        // refresh.
        if(curheat > fixheat) {
            showMaskTiming = 2.0f;
            MainCanvas.self.SetGuassianBlur(true);
            if(!overheat.IsActive()) {
                overheat.gameObject.SetActive(true);
                return;
            }
        } else {
            MainCanvas.self.SetGuassianBlur(false);
            if(overheat.IsActive()) {
                overheat.gameObject.SetActive(false);
            }
        }
    }

    void UpdateDoubleShooter() {
        DoubleShooterType();


        // These stay 0 for robot types other than hero and infantry, which then show 0.0 speeds
        // and empty bars.
        float leftspeed = 0.0f;
        float leftfixspeed = 0.0f;
        float rightspeed = 0.0f;
        float rightfixspeed = 0.0f;
        float leftcurheat = 0.0f;
        float leftfixheat = 0.0f;
        float rightcurheat = 0.0f;
        float rightfixheat = 0.0f;

        // For a hero the left column counts the golf launcher and the right column counts small
        // shooter 1; other types count small shooters 1 and 2.
        if(data.rdata.robotType == (int)RobotType.HERO) {
            if(data.ClientTeamID == (int)TeamID.RED 
                || data.ClientTeamID == (int)TeamID.BLUE) {
                leftbulletNum.text = data.rdata.golfSum.ToString() + "/"
                    + data.rdata.golf_left_sum.ToString();
                bulletNum.text = data.rdata.small_shooter1_sum.ToString() + "/"
                    + data.rdata.small_shooter1_left_sum.ToString();
            }
        } else {
            if(data.ClientTeamID == (int)TeamID.RED 
                || data.ClientTeamID == (int)TeamID.BLUE) {
                if(data.rdata.performance.data != null && UserIDConvertor.GetGB2312FromBase64(data.rdata.performance.data[0].性能类型) == "自动底盘")
                {
                    leftbulletNum.text = data.rdata.small_shooter1_sum.ToString();
                    bulletNum.text = data.rdata.small_shooter2_sum.ToString();
                }else{
                    leftbulletNum.text = data.rdata.small_shooter1_sum.ToString() + "/"
                        + data.rdata.small_shooter1_left_sum.ToString();
                    bulletNum.text = data.rdata.small_shooter2_sum.ToString() + "/"
                        + data.rdata.small_shooter2_left_sum.ToString();

                }
            }
        }

        // Hero pairs the big launcher on the left with the small launcher on the right; infantry
        // pairs the first and second small launchers.
        if(data.rdata.robotType == (int)RobotType.HERO) {
            leftspeed = data.rdata.bigSpeed;
            leftfixspeed = data.rdata.bigFixSpeed;
            leftcurheat = data.rdata.bigCurHeat;
            leftfixheat = data.rdata.bigFixHeat;

            rightspeed = data.rdata.smallSpeed;
            rightfixspeed = data.rdata.smallFixSpeed;
            rightcurheat = data.rdata.smallCurHeat;
            rightfixheat = data.rdata.smallFixHeat;
        }
        if(data.rdata.robotType == (int)RobotType.INFANTRY) {
            leftspeed = data.rdata.smallSpeed;
            leftfixspeed = data.rdata.smallFixSpeed;
            leftcurheat = data.rdata.smallCurHeat;
            leftfixheat = data.rdata.smallFixHeat;

            rightspeed = data.rdata.smallSpeed2;
            rightfixspeed = data.rdata.smallFixSpeed2;
            rightcurheat = data.rdata.smallCurHeat2;
            rightfixheat = data.rdata.smallFixHeat2;
        }

        leftLabel.text = LanguageManager.GetString("ShootPanel_Agency1RateFire");
        leftValue.text = string.Format("{0:F1}", leftspeed);
        rightLabel.text = LanguageManager.GetString("ShootPanel_Agency2RateFire");
        rightValue.text = string.Format("{0:F1}", rightspeed);
        background.sprite = SpriteManager.Get("crosshair_bg_double");

        // m_leftSpeed is shared with the single layout, so after a layout switch the comparison
        // uses the speed last seen in the other mode.
        if(m_leftSpeed != leftspeed) {
            m_leftSpeed = leftspeed;
            if(m_leftSpeed > leftfixspeed) {
                showMaskTiming = 3.0f;
                leftValue.color = Color.red;
            } else {
                leftValue.color = Color.white;
            }
        }

        if(m_leftSpeed <= leftfixspeed) {
            leftValue.color = Color.white;
        }

        if(m_rightSpeed != rightspeed) {
            m_rightSpeed = rightspeed;
            if(m_rightSpeed > rightfixspeed) {
                showMaskTiming = 3.0f;
                rightValue.color = Color.red;
            } else {
                rightValue.color = Color.white;
            }
        }

        // The right readout resets to white only when its speed is strictly below the limit; at
        // exactly the limit it keeps its colour.
        if(m_rightSpeed < rightfixspeed) {
            rightValue.color = Color.white;
        }

        // Here a zero cap empties the bar, whereas the single layout leaves its bar unchanged.
        if(leftfixheat != 0.0f) {
            doubleSlidleft.fillAmount = leftcurheat / leftfixheat;
            if(leftcurheat <= leftfixheat / 2.0f) {
                doubleSlidleft.sprite = SpriteManager.Get("crosshair_slid_double_white_left");
            } else if(leftcurheat > leftfixheat / 2.0f && leftcurheat <= (float)(leftfixheat * 0.75)) {
                doubleSlidleft.sprite = SpriteManager.Get("crosshair_slid_double_yellow_left");
            } else {
                doubleSlidleft.sprite = SpriteManager.Get("crosshair_slid_double_red_left");
            }
        } else {
            doubleSlidleft.fillAmount = 0.0f;
        }

        if(rightfixheat != 0.0f) {
            doubleSlidright.fillAmount = rightcurheat / rightfixheat;
            if(rightcurheat <= rightfixheat / 2.0f) {
                doubleSlidright.sprite = SpriteManager.Get("crosshair_slid_double_white_right");
            } else if(rightcurheat > rightfixheat / 2.0f && rightcurheat <= (float)(rightfixheat * 0.75)) {
                doubleSlidright.sprite = SpriteManager.Get("crosshair_slid_double_yellow_right");
            } else {
                doubleSlidright.sprite = SpriteManager.Get("crosshair_slid_double_red_right");
            }
        } else {
            doubleSlidright.fillAmount = 0.0f;
        }

        // Either launcher over its cap is enough to enable the blur and the overheat image.
        if(leftcurheat > leftfixheat || rightcurheat > rightfixheat) {
            showMaskTiming = 2.0f;
            MainCanvas.self.SetGuassianBlur(true);
            if(!overheat.IsActive()) {
                overheat.gameObject.SetActive(true);
            }
        } else {
            MainCanvas.self.SetGuassianBlur(false);
            if(overheat.IsActive()) {
                overheat.gameObject.SetActive(false);
            }
        }
    }

    // 受击提示
    void OnHitNotify(RecvProtoEvent ev) {
        // Ignores notifications for other robots, hit types at or past DamageType.MAX, and armor
        // numbers outside attackeds; for example, armor 2 with four indicators shows attackeds[2].
        HitNotify proto = (HitNotify)ev.proto;
        if(data.rdata.robotID != proto.robot_id) {
            return;
        }

        if(proto.hit_type >= (sbyte)DamageType.MAX) {
            return;
        }

        if(proto.armorNumber < 0 || proto.armorNumber >= attackeds.Length) {
            return;
        }

        attackeds[proto.armorNumber].Show();
    }

    /// <summary>
    /// 无射击模块
    /// </summary>
    private void NoShooterType()
    {
        // Hides every readout, both heat containers and the overheat image, while the crosshair
        // mark stays under DoUpdate's control. Each widget is toggled only when its state differs.
        if (background.IsActive())
        {
            background.gameObject.SetActive(false);
        }
        if (leftLabel.IsActive())
        {
            leftLabel.gameObject.SetActive(false);
        }
        if (leftValue.IsActive())
        {
            leftValue.gameObject.SetActive(false);
        }
        if (rightLabel.IsActive())
        {
            rightLabel.gameObject.SetActive(false);
        }
        if (rightValue.IsActive())
        {
            rightValue.gameObject.SetActive(false);
        }
        if (bulletLabel.IsActive())
        {
            bulletLabel.gameObject.SetActive(false);
        }
        if (bulletNum.IsActive())
        {
            bulletNum.gameObject.SetActive(false);
        }
        if (leftbulletLabel.IsActive())
        {
            leftbulletLabel.gameObject.SetActive(false);
        }
        if (leftbulletNum.IsActive())
        {
            leftbulletNum.gameObject.SetActive(false);
        }
        if (overheat.IsActive())
        {
            overheat.gameObject.SetActive(false);
        }
        if (singleHeat.activeSelf)
        {
            singleHeat.SetActive(false);
        }
        if (doubleHeat.activeSelf)
        {
            doubleHeat.SetActive(false);
        }
    }

    /// <summary>
    /// 单枪口准星
    /// </summary>
    private void SingleShooterType()
    {
        // Shows the background, right readout, bullet count and single heat container, and hides
        // the left column, the left bullet count and the double container.
        if (!background.IsActive())
        {
            background.gameObject.SetActive(true);
        }
        if (leftLabel.IsActive())
        {
            leftLabel.gameObject.SetActive(false);
        }
        if (leftValue.IsActive())
        {
            leftValue.gameObject.SetActive(false);
        }
        if (!rightLabel.IsActive())
        {
            rightLabel.gameObject.SetActive(true);
        }
        if (!rightValue.IsActive())
        {
            rightValue.gameObject.SetActive(true);
        }
        if (!singleHeat.activeSelf)
        {
            singleHeat.SetActive(true);
        }
        if (doubleHeat.activeSelf)
        {
            doubleHeat.SetActive(false);
        }
        if (!bulletLabel.IsActive())
        {
            bulletLabel.gameObject.SetActive(true);
        }
        if (!bulletNum.IsActive())
        {
            bulletNum.gameObject.SetActive(true);
        }
        if (leftbulletLabel.IsActive())
        {
            leftbulletLabel.gameObject.SetActive(false);
        }
        if (leftbulletNum.IsActive())
        {
            leftbulletNum.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 双枪口准星
    /// </summary>
    private void DoubleShooterType()
    {
        // Shows every readout, including the left column and the left bullet count, with the
        // double heat container in place of the single one.
        if (!background.IsActive())
        {
            background.gameObject.SetActive(true);
        }
        if (!leftLabel.IsActive())
        {
            leftLabel.gameObject.SetActive(true);
        }
        if (!leftValue.IsActive())
        {
            leftValue.gameObject.SetActive(true);
        }
        if (!rightLabel.IsActive())
        {
            rightLabel.gameObject.SetActive(true);
        }
        if (!rightValue.IsActive())
        {
            rightValue.gameObject.SetActive(true);
        }
        if (singleHeat.activeSelf)
        {
            singleHeat.SetActive(false);
        }
        if (!doubleHeat.activeSelf)
        {
            doubleHeat.SetActive(true);
        }
        if (!bulletLabel.IsActive())
        {
            bulletLabel.gameObject.SetActive(true);
        }
        if (!bulletNum.IsActive())
        {
            bulletNum.gameObject.SetActive(true);
        }
        if (!leftbulletLabel.IsActive())
        {
            leftbulletLabel.gameObject.SetActive(true);
        }
        if (!leftbulletNum.IsActive())
        {
            leftbulletNum.gameObject.SetActive(true);
        }
    }
}
