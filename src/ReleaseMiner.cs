/*
 * Runs a confirm-to-send panel that lets the client release ore 2 and then ore 4 by sending GM
 * drop commands to the server. Pressing U while the status is GAMING and the robot is joined,
 * connected and alive opens the Check dialog. Y confirms and sends the next drop, N dismisses the
 * dialog, and CheckGameStatus closes it if any of those conditions lapse. The release count is
 * reset only when a progress ack moves the status into GAMING from another value.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
public class ReleaseMiner : MonoBehaviour
{
    public Text tip;
    public GameObject Check;
    public GameObject Tip;
    public Image bg;
    public Sprite Able;
    public Sprite Unable;
    public ClientDataManager m_data;
    private bool isYPressed;  //是否按下Y键
    /// <summary>
    /// Time since Y was pressed; CheckYPressd clears isYPressed once this passes 0.1 s.
    /// </summary>
    private float YPressedCountTimer;
    /// <summary>
    /// Releases used: 0 offers ore 2, 1 offers ore 4, and anything above 1 means none are left.
    /// </summary>
    private int count;
    private int progress;
    private INotifier notifier;
    // Use this for initialization
    void Start()
    {
        m_data = ClientDataManager.Instance;
        isYPressed = false;
        YPressedCountTimer = 0;
        count = 0;
        // Seeded from the current status, so a panel created during GAMING waits for the next
        // transition into GAMING before count is reset.
        progress = m_data.GameProgressStatus;
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
    }
    void OnCurGameProgress(RecvProtoEvent ev)
    {
        CurrentProgress proto = (CurrentProgress)ev.proto;
        if (proto.curProgress == (int)eGameStatus.GAMING && progress != (int)eGameStatus.GAMING) {
            //新的游戏开始后
            count = 0;
        }
        progress = proto.curProgress;
    }

    // Update is called once per frame
    void Update()
    {
        CheckGameStatus();
        // Runs before the key checks, so a dialog that is no longer allowed is closed before Y can
        // confirm it.
        CheckYPressd();

        if (Input.GetKeyDown(KeyCode.N) && Check.activeSelf) {
            Check.SetActive(false);
            if (!Tip.activeSelf) {
                Tip.SetActive(true);
            }
        }

        // Handled before the U check and sets isYPressed, so the same frame cannot reopen the
        // dialog that Y just closed.
        if (Input.GetKeyDown(KeyCode.Y) && Check.activeSelf) {
            Check.SetActive(false);
           
            if (count == 0)   //释放双方2号矿石和4号矿石
            {
                SendGMOrder("-drop 2", m_data.rdata.robotID);
                Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("释放2号矿石", m_data.ClientTeamID));
                count++;
                tip.text = "按下“U”释放4号矿石";
            } else if (count == 1)
            {
                SendGMOrder("-drop 4", m_data.rdata.robotID);
                Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("释放4号矿石", m_data.ClientTeamID));
                count++;
            }
            if (!Tip.activeSelf) {
                Tip.SetActive(true);
            }
            isYPressed = true;
            YPressedCountTimer = 0;
        }

        if (m_data.GameProgressStatus != (int)eGameStatus.GAMING) {
            tip.text = "比赛未开始，无法使用";
            bg.sprite = Unable;
        } else {
            if(count > 1)
            {
                tip.text = "释放次数耗尽";
                bg.sprite = Unable;
            } else if(count == 0)
            {
                tip.text = "按下“U”释放2号矿石";
                bg.sprite = Able;
            } else if (count == 1)
            {
                tip.text = "按下“U”释放4号矿石";
                bg.sprite = Able;
            } else  {
                tip.text = "释放次数耗尽";
                bg.sprite = Unable;
                return;
            }
            if (count > 1) {
                return;
            }
            // Reaching here requires GAMING and a count of 0 or 1; isYPressed adds a short
            // cooldown after each confirm.
            if (Input.GetKeyDown(KeyCode.U) && isYPressed == false && m_data.rdata.robotStatus.joinState && m_data.rdata.robotStatus.connState && m_data.rdata.robotStatus.survivalState) {
                if (!Check.activeSelf) {
                    Check.SetActive(true);
                }
                if (Tip.activeSelf) {
                    Tip.SetActive(false);
                }
            }
        }
    }
    void CheckYPressd()
    {
        if (isYPressed) {
            YPressedCountTimer += Time.deltaTime;
            if (YPressedCountTimer > 0.1f) {
                isYPressed = false;
                YPressedCountTimer = 0;
            }
        }
    }
    void CheckGameStatus()
    {
        if (m_data.rdata.robotStatus.connState == false
            || m_data.rdata.robotStatus.joinState == false
            || m_data.GameProgressStatus != (int)eGameStatus.GAMING
            || m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS
            || m_data.rdata.robotStatus.survivalState == false) {
            if (Check.activeSelf) {
                Check.SetActive(false);
                if (!Tip.activeSelf) {
                    Tip.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// 使用命令给比赛服务器发送指令
    /// </summary>
    /// <param name="order"></param>
    private void SendGMOrder(string order, params object[] args)
    {
        // The command text goes in cmd as UTF-8 bytes, with the string's character count cast to a
        // byte in len; for "-drop 2" both values are 7.
        order = string.Format(order,args);
        byte[] bytes = ProtoManager.StructToBytes(new GameMangerCommand
        {
            cmd = System.Text.Encoding.UTF8.GetBytes(order),
            len = (byte)order.Length
        });
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, bytes);
    }
    public void OnDestroy()
    {
        // Unregisters the progress handler so the notifier no longer calls into this destroyed
        // panel.
        notifier.RemoveEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
    }
}
