/*
 * Runs the small-bullet reload panel. Four buttons request 50, 100, 150 or 200 bullets, and each
 * opens a confirmation box whose OK sends an -addsmallbullet GM command for this robot. Every
 * frame, Update shows the team's coin count and CheckAvailable enables only the buttons the coins
 * can pay for. All buttons are disabled, and a warning is shown in some cases, when the player is
 * not logged in, the game is not in competition, coins are under 50 or no small shooter is
 * detected. While the confirmation box is open all buttons are disabled, so only one amount is
 * pending at a time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class StandSupplyItem2023RMUL : MonoBehaviour {
    public Button Add50, Add100, Add150, Add200;
    public Text AvailableBullets;
    public GameObject Check;
    public Button BtnOK;
    public Button BtnCancel;
    public Text Tip;

    private ClientDataManager m_data;
    /// <summary>
    /// Amount chosen by the last button press; it is sent when the confirmation is accepted.
    /// </summary>
    private int addBulletsNum; // 添加弹量
    public Image middle_messageFrame;
    public Text middle_messgeLabel;
    public TransAlpha borderAni;
    public TransAlpha messageAni;

    void Start() {
        m_data = ClientDataManager.Instance;
        addBulletsNum = 0;
        Add50.onClick.AddListener(OnAdd50);
        Add100.onClick.AddListener(OnAdd100);
        Add150.onClick.AddListener(OnAdd150);
        Add200.onClick.AddListener(OnAdd200);
        BtnOK.onClick.AddListener(OnConfirm);
        BtnCancel.onClick.AddListener(OnCancel);
    }

    void OnConfirm() {
        // The first argument is always 0, followed by the robot ID and the chosen amount, e.g.
        // -addsmallbullet 0 3 100.
        SendGMOrder("-addsmallbullet {0} {1} {2}", 0, m_data.rdata.robotID, addBulletsNum);
        Debuger.Log(DebugLogEnum.GAMESERVICE, $"请求加小子弹{addBulletsNum}");
        Check.SetActive(false);
    }

    void OnCancel() {
        Check.SetActive(false);
    }

    void OnAdd50() {
        AddBullets(50);
    }

    void OnAdd100() {
        AddBullets(100);
    }

    void OnAdd150() {
        AddBullets(150);
    }

    void OnAdd200() {
        AddBullets(200);
    }

    private void SetButtonEnable(Button btn, bool active) {
        // Returns early when the state is unchanged, so the label colour is only rewritten on a
        // transition: white for enabled, gray for disabled.
        if (active == btn.interactable)
            return;
        btn.interactable = active;
        if (active) {
            btn.GetComponentInChildren<Text>().color = Color.white;
        } else {
            btn.GetComponentInChildren<Text>().color = Color.gray;
        }
    }

    public void AddBullets(int num) {
        // A second press while the box is open is ignored, and the first amount is kept.
        if (Check.activeSelf)
            return;
        Check.SetActive(true);
        addBulletsNum = num;
        // Fills the localized cost text with the chosen amount, e.g. 150.
        Tip.text = string.Format(LanguageManager.GetString("Cost_Coins"), addBulletsNum);
    }

    public void OnEnable() {
        // Closing the box on enable discards any amount left pending when the panel was hidden.
        if (Check.activeSelf) {
            Check.SetActive(false);
        }
    }

    public void CheckAvailable() {
        // The checks run in order and the first match wins. These states disable all buttons
        // without the warning animation; low coins is checked next, then no detected small
        // shooter.
        if (m_data.LoginStatus != (int)CLIENT_LOGIN_STATUS.LOGINED || Check.activeSelf || m_data.GameProgressStatus != (int)GAME_PROCESS_FLAG.SCHEDULE_AT_COMPETITING) {
            SetButtonEnable(this.Add50, false);
            SetButtonEnable(this.Add100, false);
            SetButtonEnable(this.Add150, false);
            SetButtonEnable(this.Add200, false);
            StopAnimation();
            middle_messgeLabel.text = string.Empty;
        }
        else if (m_data.teamInfos[m_data.ClientTeamID].coinNum < 50) {
            PlayAnimation();
            middle_messgeLabel.text = LanguageManager.GetString("ReloadingPanel_NoEnoughCoin");

            AvailableBullets.color = Color.red;
            SetButtonEnable(this.Add50, false);
            SetButtonEnable(this.Add100, false);
            SetButtonEnable(this.Add150, false);
            SetButtonEnable(this.Add200, false);
        }
        else if (!m_data.rdata.robotModule.smallShooterDetect[0] && !m_data.rdata.robotModule.smallShooterDetect[1] ) {
            PlayAnimation();
            middle_messgeLabel.text = LanguageManager.GetString("ReloadingPanel_NoConnect17mm");
            AvailableBullets.color = Color.red;
            SetButtonEnable(this.Add50, false);
            SetButtonEnable(this.Add100, false);
            SetButtonEnable(this.Add150, false);
            SetButtonEnable(this.Add200, false);

        }
        else {
            AvailableBullets.color = Color.white;
            StopAnimation();
            middle_messgeLabel.text = string.Empty;
            // Each tier enables every amount up to the coin count; for example, 120 coins enables
            // only 50 and 100.
            if (m_data.teamInfos[m_data.ClientTeamID].coinNum >= 200) {
                StopAnimation();
                SetButtonEnable(this.Add50, true);
                SetButtonEnable(this.Add100, true);
                SetButtonEnable(this.Add150, true);
                SetButtonEnable(this.Add200, true);
            }
            else if (m_data.teamInfos[m_data.ClientTeamID].coinNum >= 150) {
                StopAnimation();
                SetButtonEnable(this.Add50, true);
                SetButtonEnable(this.Add100, true);
                SetButtonEnable(this.Add150, true);
                SetButtonEnable(this.Add200, false);
            }
            else if (m_data.teamInfos[m_data.ClientTeamID].coinNum >= 100) {
                StopAnimation();
                SetButtonEnable(this.Add50, true);
                SetButtonEnable(this.Add100, true);
                SetButtonEnable(this.Add150, false);
                SetButtonEnable(this.Add200, false);
            }
            else if (m_data.teamInfos[m_data.ClientTeamID].coinNum >= 50) {
                StopAnimation();
                SetButtonEnable(this.Add50, true);
                SetButtonEnable(this.Add100, false);
                SetButtonEnable(this.Add150, false);
                SetButtonEnable(this.Add200, false);
            }
        }

    }

    private void SendGMOrder(string order, params object[] args) {
        order = string.Format(order, args);
        byte[] msg = ProtoManager.StructToBytes(new GameMangerCommand() {
            cmd = Encoding.UTF8.GetBytes(order),
            len = (byte)order.Length
        });
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, msg);
    }

    void Update() {
        // The AvailableBullets label shows the team's coin count.
        this.AvailableBullets.text = m_data.teamInfos[m_data.ClientTeamID].coinNum.ToString();

        CheckAvailable();
    }

    public void PlayAnimation() {
        this.borderAni.StartByOne();
    }

    public void StopAnimation() {
        this.borderAni.StopAndEmpty();
    }
}
