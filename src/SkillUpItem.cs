/*
 * Shows the robot's three upgrade tracks (blood, chassis power, shoot speed) as up to three lit
 * points each, together with the points left to assign. F1, F2 and F3 request an upgrade on one
 * track. Each request goes out as a text GM command carrying the robot ID and a performance index.
 * The displayed levels change only when data.rdata reports new values.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SkillUpItem : MonoBehaviour {
    public Image point_1_blood, point_2_blood, point_3_blood;
    public Image point_1_chasis, point_2_chasis, point_3_chasis;
    public Image point_1_speed, point_2_speed, point_3_speed;

    public GameObject skill_tip_blood, skill_tip_chasis, skilll_tip_speed;
    public Text leftPointLabel;

    /// <summary>
    /// Seconds accumulated by Update; DoUpdate is gated on this value exceeding 0.1.
    /// </summary>
    private float updateTimeSpan;

    private ClientDataManager data;

    /// <summary>
    /// Performance indices sent as the second argument of the -performance command, one per upgrade
    /// track.
    /// </summary>
    public const int performance_blood = 0;
    public const int performance_fixPower = 1;
    public const int performance_shootSpeed = 2;

    void Start() {
        updateTimeSpan = 0;
        data = ClientDataManager.Instance;
    }

    void Update() {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f) {
            DoUpdate();
        }
        // The keys are read every frame, outside the 0.1 second gate.
        if (Input.GetKeyDown(KeyCode.F1)) {
            OnUpBlood();
        }
        if (Input.GetKeyDown(KeyCode.F2)) {
            OnUpChssisPower();
        }
        if (Input.GetKeyDown(KeyCode.F3)) {
            OnUpShootSpeed();
        }
    }

    private void DoUpdate() {
        // Every point is reset to dark first, so a level that drops also dims its points. The
        // checks below then light points 1 up to the level; for example, hpLevel 2 lights the
        // first two blood points.
        SetAllDark();
        leftPointLabel.text = LanguageManager.GetString("PointPanel_AssignablePoints") + " " + data.rdata.current_performance_point;
        if (data.rdata.hpLevel >= 1)
            point_1_blood.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.hpLevel >= 2)
            point_2_blood.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.hpLevel >= 3)
            point_3_blood.sprite = SpriteManager.Get("skillup_point_light");

        if (data.rdata.chassisPowerLevel >= 1)
            point_1_chasis.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.chassisPowerLevel >= 2)
            point_2_chasis.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.chassisPowerLevel >= 3)
            point_3_chasis.sprite = SpriteManager.Get("skillup_point_light");

        if (data.rdata.shootSpeedLevel >= 1)
            point_1_speed.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.shootSpeedLevel >= 2)
            point_2_speed.sprite = SpriteManager.Get("skillup_point_light");
        if (data.rdata.shootSpeedLevel >= 3)
            point_3_speed.sprite = SpriteManager.Get("skillup_point_light");

        // Each track's hint stays visible until that track reaches level 3.
        if (data.rdata.hpLevel < 3)
            skill_tip_blood.SetActive(true);
        else
            skill_tip_blood.SetActive(false);

        if (data.rdata.chassisPowerLevel < 3)
            skill_tip_chasis.SetActive(true);
        else
            skill_tip_chasis.SetActive(false);

        if (data.rdata.shootSpeedLevel < 3)
            skilll_tip_speed.SetActive(true);
        else
            skilll_tip_speed.SetActive(false);
    }

    private void SetAllDark() {
        point_1_blood.sprite = SpriteManager.Get("skillup_point_dark");
        point_2_blood.sprite = SpriteManager.Get("skillup_point_dark");
        point_3_blood.sprite = SpriteManager.Get("skillup_point_dark");

        point_1_chasis.sprite = SpriteManager.Get("skillup_point_dark");
        point_2_chasis.sprite = SpriteManager.Get("skillup_point_dark");
        point_3_chasis.sprite = SpriteManager.Get("skillup_point_dark");

        point_1_speed.sprite = SpriteManager.Get("skillup_point_dark");
        point_2_speed.sprite = SpriteManager.Get("skillup_point_dark");
        point_3_speed.sprite = SpriteManager.Get("skillup_point_dark");
    }

    private void OnUpBlood() {
        // Nothing is sent when there are zero assignable points.
        if (data.rdata.current_performance_point == 0)
            return;
        SendGMOrder("-performance {0} {1}", data.rdata.robotID, performance_blood);
    }

    private void OnUpChssisPower() {
        if (data.rdata.current_performance_point == 0)
            return;
        SendGMOrder("-performance {0} {1}", data.rdata.robotID, performance_fixPower);
    }

    private void OnUpShootSpeed() {
        if (data.rdata.current_performance_point == 0)
            return;
        SendGMOrder("-performance {0} {1}", data.rdata.robotID, performance_shootSpeed);
    }

    private void SendGMOrder(string order, params object[] args) {
        // For example, robot 3 upgrading blood gives the text -performance 3 0. It is sent UTF-8
        // encoded, with its character count in a byte field.
        order = string.Format(order, args);
        byte[] msg = ProtoManager.StructToBytes(new GameMangerCommand() {
            cmd = Encoding.UTF8.GetBytes(order),
            len = (byte)order.Length
        });
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, msg);
    }
}
