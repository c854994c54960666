/*
 * Purchase panel for big bullets. Each of the six buttons calls AddBullets with its amount, which
 * opens the Check confirmation and shows the cost at 15 coins per bullet. OK sends a GM command
 * string over the network, and Cancel only closes the confirmation. On every frame, Update
 * refreshes the purchasable count and CheckAvailable enables just the amounts that fit the smaller
 * of the team's purchasable amount and coins / 15. Without login, outside GAMING, or while the
 * confirmation is open, every button is disabled. When the big shooter is missing or coins are
 * short, the border flashes and a message is shown. addBulletsNum carries the chosen amount from
 * AddBullets to OnConfirm.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HeroAddBullets : MonoBehaviour 
{
    public Button Add5;
    public Button Add10;
    public Button Add20;
    public Button Add30;
    public Button Add50;
    public Button Add100;
    public Text AvailableBullets;
    public GameObject Check;
    public Button BtnOK;
    public Button BtnCancel;
    public Text Tip;

    public Image middle_messageFrame;
    public Text middle_messgeLabel;
    private ClientDataManager m_data;

    private int addBulletsNum;

    public TransAlpha borderAni;
    public TransAlpha messageAni;
	// Use this for initialization
	void Start () 
    {
        m_data = ClientDataManager.Instance;

        addBulletsNum = 0;
        Add5.onClick.AddListener(OnAdd5);
        Add10.onClick.AddListener(OnAdd10);
        Add20.onClick.AddListener(OnAdd20);
        Add30.onClick.AddListener(OnAdd30);
        Add50.onClick.AddListener(OnAdd50);
        Add100.onClick.AddListener(OnAdd100);
        BtnOK.onClick.AddListener(OnConfirm);
        BtnCancel.onClick.AddListener(OnCancel);
    }

    /// <summary>
    /// Closes any confirmation left open when the panel is shown again.
    /// </summary>
    void OnEnable()
    {
        Check.SetActive(false);
    }

    void OnConfirm()
    {
        // For example, robot 3 confirming 20 sends "-addbigbullet 3 20".
        SendGMOrder("-addbigbullet {0} {1}", m_data.rdata.robotID, addBulletsNum);

        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("请求加高尔夫弹{0}", addBulletsNum));

        Check.SetActive(false);
    }
    void OnCancel()
    {
        Check.SetActive(false);
    }
    void OnAdd5()
    {
        AddBullets(5);
    }
    void OnAdd10()
    {
        AddBullets(10);
    }

    void OnAdd20()
    {
        AddBullets(20);
    }

    void OnAdd30()
    {
        AddBullets(30);
    }

    void OnAdd50()
    {
        AddBullets(50);
    }

    void OnAdd100()
    {
        AddBullets(100);
    }

    /// <summary>
    /// Writes only when the state changes. The first child Text turns gray when disabled and white
    /// when enabled.
    /// </summary>
    void SetButtonEnable(Button btn, bool active)
    {
        if (active != btn.interactable)
        {
            btn.interactable = active;
            if (active)
            {
                btn.GetComponentInChildren<Text>().color = Color.white;
            }
            else
            {
                btn.GetComponentInChildren<Text>().color = Color.gray;
            }
        }
    }

	// add Big Bullets
    public void AddBullets(int num)
    {
        // Ignores further picks while a confirmation is open, so the pending amount and the cost
        // text stay as shown.
        if (Check.activeSelf)
        {
            return;
        }

        Check.SetActive(true);
        addBulletsNum = num;

        // The cost is 15 coins per bullet, so picking 20 inserts 300 into the "Cost_Coins"
        // template.
        Tip.text = string.Format(LanguageManager.GetString("Cost_Coins"), addBulletsNum * 15);
    }

    public void CheckAvailable()
    {
        if (m_data.LoginStatus != (int)eLoginStatus.LOGIN
            || Check.activeSelf || m_data.GameProgressStatus != (int)eGameStatus.GAMING)
        {
            SetButtonEnable(Add5, false);
            SetButtonEnable(Add10, false);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
            StopAnimation();
            middle_messgeLabel.text = string.Empty;
            return;
        }

        if (!m_data.rdata.robotModule.bigShooterDetect)
        {
            PlayAnimation();
            middle_messgeLabel.text = LanguageManager.GetString("ReloadingPanel_NoConnect42mm");
            AvailableBullets.color = Color.red;
            SetButtonEnable(Add5, false);
            SetButtonEnable(Add10, false);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
            return;
        }

        // 75 coins is the price of the smallest pack (5 × 15), so below that nothing can be
        // bought.
        if (m_data.teamInfos[m_data.ClientTeamID].coinNum < 75)
        {
            PlayAnimation();
            middle_messgeLabel.text = LanguageManager.GetString("ReloadingPanel_NoEnoughCoin");
            AvailableBullets.color = Color.red;
            SetButtonEnable(Add5, false);
            SetButtonEnable(Add10, false);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
            return;
        }


        AvailableBullets.color = Color.white;
        StopAnimation();
        middle_messgeLabel.text = string.Empty;
        // 可买数量同时受剩余可购弹量和金币（每发15金币）限制
        int canBuyNum = System.Math.Min(m_data.teamInfos[m_data.ClientTeamID].BigBulletCanBuyNum, m_data.teamInfos[m_data.ClientTeamID].coinNum / 15);

        // Enables every pack size up to canBuyNum. With 40 purchasable and 500 coins, min(40, 33)
        // = 33 enables 5, 10, 20 and 30.
        if (canBuyNum >= 100)
        {
           
            StopAnimation();
            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, true);
            SetButtonEnable(Add20, true);
            SetButtonEnable(Add30, true);
            SetButtonEnable(Add50, true);
            SetButtonEnable(Add100, true);
        }
        else if (canBuyNum >= 50)
        {
            StopAnimation();
            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, true);
            SetButtonEnable(Add20, true);
            SetButtonEnable(Add30, true);
            SetButtonEnable(Add50, true);
            SetButtonEnable(Add100, false);
        }
        else if (canBuyNum >= 30)
        {
            StopAnimation();

            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, true);
            SetButtonEnable(Add20, true);
            SetButtonEnable(Add30, true);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
        }
        else if (canBuyNum >= 20)
        {

            StopAnimation();
            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, true);
            SetButtonEnable(Add20, true);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
        }
        else if (canBuyNum >= 10)
        {
            StopAnimation();
            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, true);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
        }
        else if (canBuyNum >= 5)
        {
            StopAnimation();

            SetButtonEnable(Add5, true);
            SetButtonEnable(Add10, false);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
        }
        else
        {
            // Fewer than 5 affordable: all buttons are off, and the flashing and message were
            // already cleared above.
            SetButtonEnable(Add5, false);
            SetButtonEnable(Add10, false);
            SetButtonEnable(Add20, false);
            SetButtonEnable(Add30, false);
            SetButtonEnable(Add50, false);
            SetButtonEnable(Add100, false);
        }
    }

    /// <summary>
    /// Formats the command, encodes it as UTF-8 bytes, and puts it in a GameMangerCommand with a
    /// one-byte length field before sending it as GMCommand.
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

	// Update is called once per frame
	void Update ()
    {
        // Shows the team's raw purchasable count, which is not limited by coins.
        AvailableBullets.text = m_data.teamInfos[m_data.ClientTeamID].BigBulletCanBuyNum.ToString();
        CheckAvailable();
	}

    public void PlayAnimation()
    {
        borderAni.StartByOne();
    }

    /// <summary>
    /// Stops the border flash and leaves it fully transparent.
    /// </summary>
    public void StopAnimation()
    {
        borderAni.StopAndEmpty();
    }
}
