/*
 * Runs the air-support call panel for the local client's team. Each frame Update copies that
 * team's airplane status into local fields and sets the cost, closes the confirmation panel when
 * the game or robot state forbids a call, and then walks an ordered chain of blocking conditions
 * that sets the hint text and the background sprite. Pressing H while a call is allowed swaps the
 * hint panel Tip for the confirmation panel Check. Y then sends a server command and blocks H for
 * 2.5 seconds, while N just closes the panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Video;

public class CallHelp : MonoBehaviour
{
    public Text tip;
    /// <summary>
    /// Check is the confirmation panel that H opens and that Y, N or a failed state check closes;
    /// Tip is the hint panel, restored whenever Check closes.
    /// </summary>
    public GameObject Check;
    public GameObject Tip;
    public Image bg;
    public Text CoinTip;
    public Sprite Able;
    public Sprite Unable;
    /// <summary>
    /// Copied each frame from the team's airplane status, with negative times clamped to 0;
    /// countLeft selects the cost and blocks calls at 0 or below.
    /// </summary>
    private float leftShootingTime;
    private float CoolingTime;
    private int countLeft;
    private bool isfiring;

    /// <summary>
    /// Static, so every instance shares it. Start sets it to 150, but GetAirplaneData overwrites it
    /// each frame while countLeft is 1 to 3, so 150 only lasts while countLeft is outside that
    /// range.
    /// </summary>
    public static int callHelpCost = 300;

    // 本机ID相关，判断是否为本机
    public ClientDataManager m_data;

    /// <summary>
    /// Set when Y sends a call, and while it is set H cannot reopen the panel; CheckYPressd clears
    /// it after 2.5 seconds.
    /// </summary>
    private bool isYPressed;
    private float YPressedCountTimer;

    /// <summary>
    /// Result of this frame's condition chain in Update. CheckGameStatus reads it before Update
    /// recomputes it, so that check sees the previous frame's value.
    /// </summary>
    private bool cancallhelp;

    private void Start()
    {
        m_data = ClientDataManager.Instance;

        isYPressed = false;
        YPressedCountTimer = 0f;

        isfiring = false;

        cancallhelp = false;

        callHelpCost = 150;
    }

    public void GetAirplaneData()
    {
        // Red and blue read parallel status blocks; for any other team ID the fields keep their
        // previous values.
        if (m_data.ClientTeamID == TEAM.RED)
        {
            leftShootingTime = m_data.redAirplaneStatus.curshoottime;
            if (leftShootingTime < 0) leftShootingTime = 0;

            CoolingTime = m_data.redAirplaneStatus.cdleft;
            if (CoolingTime < 0) CoolingTime = 0;

            countLeft = m_data.redAirplaneStatus.countleft;

            isfiring = m_data.redAirplaneStatus.isFire == 1;

            // Example: countLeft 3 makes the call cost 0, and 2 or 1 makes it cost 300; any other
            // value leaves callHelpCost unchanged.
            if (countLeft == 3)
            {
                callHelpCost = 0;
            } // 第一次免费
            else if (countLeft == 2)
            {
                callHelpCost = 300;
            }
            else if (countLeft == 1)
            {
                callHelpCost = 300;
            }
        }

        if (m_data.ClientTeamID == TEAM.BLUE)
        {
            leftShootingTime = m_data.blueAirplaneStatus.curshoottime;
            if (leftShootingTime < 0) leftShootingTime = 0;

            CoolingTime = m_data.blueAirplaneStatus.cdleft;
            if (CoolingTime < 0) CoolingTime = 0;

            countLeft = m_data.blueAirplaneStatus.countleft;

            isfiring = m_data.blueAirplaneStatus.isFire == 1;

            if (countLeft == 3)
            {
                callHelpCost = 0;
            } // 第一次免费
            else if (countLeft == 2)
            {
                callHelpCost = 300;
            }
            else if (countLeft == 1)
            {
                callHelpCost = 300;
            }
        }
    }

    void Update()
    {
        // Must run first, because every check below reads the fields it refreshes.
        GetAirplaneData(); //数据有端ID的区别

        CheckGameStatus();

        // 检查Y的按下时间
        CheckYPressd();

        //窗口显示
        if (Input.GetKeyDown(KeyCode.N) && !DataManager.Instance.isMiddleMapShow)
        {

            // N closes the confirmation panel without calling and brings the hint back.
            if (Check.activeSelf)
            {
                Check.SetActive(false);
                if (!Tip.activeSelf)
                {
                    Tip.SetActive(true);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Y) && !DataManager.Instance.isMiddleMapShow)
        {
            // Y only acts while the panel is open, that is, after H passed its checks. The command
            // carries the local robot's ID, and isYPressed then keeps H from reopening the panel.
            if (Check.activeSelf)
            {
                Check.SetActive(false);
                SendGMOrder("-callairplane {0}", m_data.rdata.robotID);
                Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("队伍{0}呼叫空中支援", m_data.ClientTeamID));
                if (!Tip.activeSelf)
                {
                    Tip.SetActive(true);
                }

                isYPressed = true;
                YPressedCountTimer = 0f;
            }
        }

        // 提示文字变化
        if (!m_data.rdata.robotStatus.joinState || !m_data.rdata.robotStatus.connState)
        {
            tip.text = "空中机器人离线, 不可召唤空中支援";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }


        if (!m_data.rdata.robotModule.smallShooterDetect[0])
        {
            tip.text = "空中机器人未安装发射机构，不可召唤空中支援";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }

        if (!m_data.rdata.robotStatus.survivalState)
        {
            tip.text = "空中机器人被罚下, 无法召唤空中支援";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }

        if (countLeft <= 0)
        {
            tip.text = "空中支援机会已耗尽";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }

        // Coins are judged only when no support is running; for example, 100 coins against a 300
        // cost with leftShootingTime at 0 blocks the call.
        if (m_data.teamInfos[m_data.ClientTeamID].coinNum < callHelpCost && countLeft > 0 && leftShootingTime <= 0)
        {
            tip.text = "金币不足, 无法召唤空中支援";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }

        if (leftShootingTime > 0)
        {
            tip.text = "空中支援进行中";
            bg.sprite = Unable;
            cancallhelp = false;
            return;
        }

        // Reached only when every earlier check passed, so the hint shows the current cost, which
        // is 0 for the free call.
        if(m_data.teamInfos[m_data.ClientTeamID].coinNum >= callHelpCost && countLeft > 0 && leftShootingTime <= 0)
        {
            tip.text = $"按下\"H\"使用{callHelpCost}金币召唤空中支援";
            bg.sprite = Able;
            cancallhelp = true;
        }

        // H re-checks coins, calls left, shooting time and robot status itself, and it is ignored
        // for 2.5 seconds after a Y confirmation.
        if (Input.GetKeyDown(KeyCode.H) && !isYPressed && !DataManager.Instance.isMiddleMapShow 
            && m_data.teamInfos[m_data.ClientTeamID].coinNum >= callHelpCost && countLeft > 0 && leftShootingTime <= 0
            && (m_data.rdata.robotStatus.joinState && m_data.rdata.robotStatus.connState && m_data.rdata.robotStatus.survivalState))
        {
            //显示内容
            if (!Check.activeSelf)
            {
                Check.SetActive(true);
                CoinTip.text = string.Format(LanguageManager.GetString("Cost_Coins"), callHelpCost);
            }
            if (Tip.activeSelf)
            {
                Tip.SetActive(false);
            }

        }
    }

    private void CheckYPressd()
    {
        if (isYPressed)
        {
            // Accumulates frame time; once it passes 2.5 seconds, about 150 frames at 60 fps, H is
            // accepted again.
            YPressedCountTimer += Time.deltaTime;
            if (YPressedCountTimer > 2.5f)
            {
                isYPressed = false;
                YPressedCountTimer = 0f;
            }
        }
    }


    private void CheckGameStatus()
    {
        // Closes an open confirmation panel when the robot is offline, not joined or not
        // surviving, the game is not in progress, login has not succeeded, or the previous frame
        // marked calling unavailable.
        if (!m_data.rdata.robotStatus.connState || !m_data.rdata.robotStatus.joinState ||
            m_data.GameProgressStatus != (int)eGameStatus.GAMING || m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !m_data.rdata.robotStatus.survivalState ||
            !cancallhelp)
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
    }

    private void CheckCoinNum()
    {

        if (m_data.teamInfos[m_data.ClientTeamID].coinNum < callHelpCost && Check.activeSelf)
        {
            Check.SetActive(false);
        }
    }

    private void SendGMOrder(string order, params object[] args)
    {
        // For robot ID 3 this gives "-callairplane 3". len is the string's character count cast to
        // byte, 15 here, which equals the UTF-8 byte count for ASCII text.
        order = string.Format(order, args);
        GameMangerCommand gmOrder = new GameMangerCommand()
        {
            cmd = System.Text.Encoding.UTF8.GetBytes(order),
            len = (byte)order.Length,
        };

        var bytes = ProtoManager.StructToBytes(gmOrder);
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, bytes);
    }
}
