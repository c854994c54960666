/*
 * Runs the login screen. Start shows the localized client label, restores the language dropdown
 * from the saved choice and hooks up the dropdown and the button. Picking a language saves it,
 * reloads the language pack and relabels the button. The button loads the client scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoginPanel : MonoBehaviour
{
    private static LoginPanel m_instance;

    public static LoginPanel Instance
    {
        get { return m_instance; }
    }

    public Button loginClientBtn;
    public Dropdown dpLang;
    public Text langLabel;
    public Text loginClientLabel;

    private void Awake()
    {
        // The static instance is whichever LoginPanel woke last.
        m_instance = this;
    }

    private string ServerIP = "192.168.1.2";
    private int ServerPort = 15863;

    // Start is called before the first frame update
    void Start()
    {
        loginClientLabel.text = LanguageManager.GetString("Message_Client");

        dpLang.onValueChanged.AddListener(OnSelectLang);
        loginClientBtn.onClick.AddListener(OnBtnLoginClient);

        ServerIP = ServerIPConfig.Instance.ServerIP;

        int langIndex = LanguageManager.LangChoiceIndex;
        // Saved choices 1 to 3 are shown as they are, and anything else falls back to 1; the
        // listener is already attached, so a value change here also fires OnSelectLang.
        switch (langIndex)
        {
            case 1:
                dpLang.value = langIndex;
                break;
            case 2:
                dpLang.value = langIndex;
                break;
            case 3:
                dpLang.value = langIndex;
                break;
            default:
                dpLang.value = 1;
                break;
        }
    }

    void OnSelectLang(int index)
    {
        // Out-of-range indices, including 0, are stored as 1.
        switch (index)
        {
            case 1:
                LanguageManager.LangChoiceIndex = 1;
                break;
            case 2:
                LanguageManager.LangChoiceIndex = 2;
                break;
            case 3:
                LanguageManager.LangChoiceIndex = 3;
                break;
            default:
                LanguageManager.LangChoiceIndex = 1;
                break;
        }

        // The choice is written before the pack is reloaded, and the label is read afterwards, so
        // it comes from the new language.
        LanguageManager.SetLanguageChoice(Path.Combine(Application.streamingAssetsPath, 
            LanguageManager.LanguageXml), LanguageManager.LangChoiceIndex);
        LanguageManager.ReloadLanguage(Path.Combine(Application.streamingAssetsPath, 
            LanguageManager.LanguagePackPath));

        loginClientLabel.text = LanguageManager.GetString("Message_Client");
    }

    void OnSelectLang()
    {
    }

    void OnDestroy()
    {
    }

    void OnBtnLoginClient()
    {
        SceneManager.LoadScene("ClientScene");
    }
}
