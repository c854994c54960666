/*
 * Login panel that restores the last chosen role from the first byte of Login.bin, logs in or out
 * on a button click, and mirrors the login state in the button label and the result panels.
 * Dropdown indices 0–5 and 6–11 correspond to ids 1–6 and 101–106; Start and OnBtnClick_Login
 * convert between them. The button is locked during logout, and the dropdown is locked after a
 * successful login.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录设置面板脚本
/// </summary>
public class SettingPanel_Login : MonoBehaviour
{
    public Button login;
    public Dropdown combobox;
    public GameObject loginSuc;
    public GameObject loginFailed;
    public GameObject loginExist;
    public Text LoginLabel;

    private ClientDataManager data;
    /// <summary>
    /// Last seen LoginStatus, so that Update only reacts to changes.
    /// </summary>
    private int state;

    
    private INotifier notifier;
    // Start is called before the first frame update
    void Start()
    {
        this.data = ClientDataManager.Instance;
        this.notifier = new Notifier(ThreadPool.MainLoop);

        if (!File.Exists("./Login.bin"))
        {
            combobox.value = 0;
            combobox.captionText.text = combobox.options[0].text;
        }
        else
        {
            FileStream fsr = File.Open("./Login.bin", FileMode.Open);
            int num = fsr.ReadByte();
            fsr.Close();

            // Example: byte 103 gives index 8, and byte 3 gives index 2.
            if (num >= 101)
            {
                combobox.value = num-100+5;
            }
            else
            {
                combobox.value = num-1;
            }
            combobox.captionText.text = combobox.options[combobox.value].text;
        }
        login.onClick.AddListener(OnBtnClick_Login);
        this.notifier.AddEvent((int)UIEventType.ShowLoginStatus, this.OnLoginStatus);
    }

    // Update is called once per frame
    void Update()
    {
        // An ongoing logout takes precedence over login-state updates.
        if (data.isLogouting)
        {
            if (login.interactable)
            {
                login.interactable = false;
            }
            LoginLabel.text = LanguageManager.GetString("SitePanel_Logouting");
        }
        else
        {
            if (!login.interactable)
            {
                login.interactable = true;
            }

            // States other than init and success update the cache but leave the UI as it is.
            if (this.state != this.data.LoginStatus)
            {
                state = data.LoginStatus;
                if (this.state == (int)LoginStatusEnum.LOGSTATUS_INIT)
                {
                    combobox.enabled = true;
                    LoginLabel.text = LanguageManager.GetString("Message_Login");
                }
                else if (this.state == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
                {
                    combobox.enabled = false;
                    LoginLabel.text = LanguageManager.GetString("Button_Logout");
                }
            }
        }
    }

    private void OnLoginStatus(UILoginStatusEvent ev)
    {
        string status = ev.msg;
        // All result panels are reset first so only the one matching the message shows. Unlisted
        // messages leave them all hidden and the dropdown enabled.
        combobox.enabled = true;
        loginSuc.SetActive(false);
        loginFailed.SetActive(false);
        loginExist.SetActive(false);
        switch(status){
            case "服务器拒绝":
                loginFailed.SetActive(true);
                break;
            case "未知错误":
                loginFailed.SetActive(true);
            break;
            case "登录成功":
                combobox.enabled = false;
                loginSuc.SetActive(true);
            break;
            case "登录角色已存在":
                loginExist.SetActive(true);
            break;
            case "TCP连接失败":
                loginFailed.SetActive(true);
            break;
            default:
            break;
        }
    }

    private void OnDestroy()
    {
        if (this.notifier != null)
        {
            this.notifier.Clear();
        }
    }

    private void OnBtnClick_Login()
    {
        if (this.data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            byte id = 0;
            // Index 8 gives id 103 and key "BLUE3". Index 2 gives id 3 and key "RED3".
            // Out-of-range indices give id 0 and no key.
            if (combobox.value >= 0 && combobox.value <= 5)
            {
                id = (byte)(combobox.value+1);
            }
            else if (combobox.value >= 6 && combobox.value <= 11)
            {
                id = (byte)(combobox.value-5+100); 
            }
            else
            {
                id = 0;
            }

            string key = "";
            if ((id >= 1 && id <= 6) || (id >= 101 && id <= 106)) 
            {
                if (id >= 100)
                {
                    key = "BLUE"+(id-100).ToString();
                }
                else
                {
                    key = "RED"+id.ToString();
                }
                
            }

            UILoginManager.Instance.Login(id, key);
        }
        else
        {
            // When already logged in, the button logs out, sets the manual flag before Logout
            // runs, and hides the success panel.
            UILoginManager.Instance.Manual = true;
            UILoginManager.Instance.Logout();
            loginSuc.SetActive(false);
        }
    }
}
