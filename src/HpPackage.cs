/*
 * Keyboard-driven health-pack panel. On every frame, CheckGameStatus moves it off-screen unless
 * the player is logged in and the game is GAMING. CheckTip picks the status text and decides
 * whether a pack can be used, and CheckButtonY shows that with the background sprite. K opens the
 * Check confirmation when use is allowed and no cooldown is running. N cancels it, and Y sends a
 * "-usehppackage" GM command and starts a 2.5-second cooldown tracked by isYPressed and
 * YPressedCountTimer.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HpPackage : MonoBehaviour
{
    public Sprite able_bg;
    public Sprite unable_bg;
    public Image bg;
    public Text tip;
    public GameObject Check;
    public GameObject Tip;

    private ClientDataManager m_data;
    private bool show;
    private bool button_enbale;
    private bool isYPressed;
    /// <summary>
    /// Seconds since Y was confirmed. K is ignored until this passes 2.5.
    /// </summary>
    private float YPressedCountTimer;

    void Start()
    {
        m_data = ClientDataManager.Instance;
        button_enbale = false;
        Hide();
    }

    void Update()
    {
        CheckGameStatus();

        CheckYPressd();
        CheckButtonY(CheckTip());

        CheckPressK();
        PressYorN();
    }

    void CheckPressK()
    {
        if (button_enbale)
        {
            if (Input.GetKeyDown(KeyCode.K) && !isYPressed)
            {
                if (!Check.activeSelf)
                {
                    Check.SetActive(true);
                }

                if (Tip.activeSelf)
                {
                    Tip.SetActive(false);
                }
            }
        }
        else
        {
            // While use is not allowed, any open confirmation is closed and the tip is shown on
            // every frame.
            if (Check.activeSelf)
            {
                Check.SetActive(false);
            }

            if (!Tip.activeSelf)
            {
                Tip.SetActive(true);
            }
        }
    }

    void PressYorN()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            if (Check.activeSelf)
            {
                Check.SetActive(false);

                if (!Tip.activeSelf)
                {
                    Tip.SetActive(true);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            if (Check.activeSelf)
            {
                Check.SetActive(false);

                // 发送
                SendGMOrder("-usehppackage {0}", m_data.rdata.robotID);

                Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("机器人{0}请求使用血包", m_data.rdata.robotID));

                if (!Tip.activeSelf)
                {
                    Tip.SetActive(true);
                }

                isYPressed = true;
                YPressedCountTimer = 0;

            }
        }
    }

    /// <summary>
    /// Swaps the sprite only when the allowed state changes.
    /// </summary>
    void CheckButtonY(bool enable)
    {
        if (enable == button_enbale)
        {
            return;
        }

        button_enbale = enable;
        if (enable)
        {
            bg.sprite = able_bg;
        }
        else
        {
            bg.sprite = unable_bg;
        }
    }

    void CheckYPressd()
    {
        if (isYPressed)
        {
            YPressedCountTimer += Time.deltaTime;
            if (YPressedCountTimer > 2.5f)
            {
                isYPressed = false;
                YPressedCountTimer = 0;
            }
        }
    }

    /// <summary>
    /// Checks run in order, and the first failing reason sets the tip. The sent-off test comes
    /// before the plain zero-HP test so that it gets its own message. Use is allowed only at the
    /// team's healing point with packs left.
    /// </summary>
    bool CheckTip()
    {
        // 未连接
        if (!m_data.rdata.robotStatus.connState)
        {
            tip.text = LanguageManager.GetString("Message_hpbag_1");
            return false;
        }
        // 死亡
        if (m_data.rdata.curHP == 0 && m_data.rdata.robotStatus.deathSubState == (uint)eDeathSubState.SENDOFF)
        {
            tip.text = LanguageManager.GetString("Message_hpbag_2");
            return false;
        }
        // 復活狀態：暗灰色
        if (m_data.rdata.curHP == 0)
        {
            tip.text = LanguageManager.GetString("Message_hpbag_3");
            return false;
        }
        // 免战
        if (Utility.CheckBuffExist(m_data.rdata.robotID, (int)eBuffBit.BUFF_IMMUNITYSTATUS_GOLF_BIT))
        {
            tip.text = LanguageManager.GetString("Message_hpbag_4");
            return false;
        }
        // 药包数量
        if (m_data.teamInfos[m_data.ClientTeamID].bloodPackNum <= 0)
        {
            tip.text = LanguageManager.GetString("Message_hpbag_5");
            return false;
        }
        // 治疗点
        if (RFIDData.CheckLeagueHPPoint(
            m_data.rdata.rfidSlots, Utility.GetTeamByRobotId(m_data.rdata.robotID) + 1))
        {
            tip.text = LanguageManager.GetString("Message_hpbag_6");
            return true;
        }
        else
        {
            tip.text = LanguageManager.GetString("Message_hpbag_7");
            return false;
        }
    }

    public void Hide()
    {
        // Hides the panel by moving it far off-screen, not by deactivating it. That keeps Update
        // running, so the panel can show itself again.
        GetComponent<RectTransform>().localPosition = new Vector3(10000, 10000, 0);
        show = false;
    }

    public void Display()
    {
        GetComponent<RectTransform>().localPosition = new Vector3(0, -432.0f, 0);
        show = true;
    }


    void CheckGameStatus()
    {

        if (m_data.GameProgressStatus != (int)eGameStatus.GAMING 
            || m_data.LoginStatus != (int)eLoginStatus.LOGIN)
        {
            if (show)
            {
                Hide();
            }
        }
        else
        {
            if (!show)
            {
                Display();
            }
        }
    }


    /// <summary>
    /// Builds the same GameMangerCommand as HeroAddBullets.SendGMOrder: the formatted string as
    /// UTF-8 bytes with a one-byte length, sent as GMCommand.
    /// </summary>
    void SendGMOrder(string order, params object[] args)
    {

        order = string.Format(order, args);
        byte[] data = ProtoManager.StructToBytes(new GameMangerCommand()
        {
            cmd = Encoding.UTF8.GetBytes(order),
            len = (byte)order.Length
        });
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, data);
    }
}
