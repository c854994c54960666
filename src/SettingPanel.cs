/*
 * Settings panel that every 0.1 s shows the version, the video serial link, the transmitter link,
 * the speed rate, the frequency and the mode from shared client data. It also writes the mouse
 * sensitivity and volume slider values into DataManager as integers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{
    public Text version;

    public Text sensitiveValue;
    public Text volumeValue;
    public Text BgVolumeValue;
    public Slider sensitiveslider;
    public Slider volumeSlider;
    public Slider bgvolumeSlider;
    RobotInput robotInput;
    public Image serialPort;
    public Image connect;
    public Text speedRate;
    public Text mode;
    public Text aisle;
    public Color green;
    public Color red;

    float updateTimeSpan;
    ClientDataManager data;
    VideoSerialPortManager video;
    Dictionary<int, string> country_model;

    public SettingPanel()
    {
        // The mode names are looked up once at construction, so they keep the language that was
        // active then.
        this.country_model = new Dictionary<int,string>
                                {  {0, LanguageManager.GetString("Message_Race")}, {1, LanguageManager.GetString("Message_ModeOne")}, {2, LanguageManager.GetString("Message_ModeTwo")}, {255, LanguageManager.GetString("Message_Inactivated")} };
    }

    // Start is called before the first frame update
    void Start()
    {
        robotInput = RobotInput.Instance;
        data = ClientDataManager.Instance;
        video = VideoSerialPortManager.Instance;
        sensitiveslider.onValueChanged.AddListener(OnChangeSensitive);
        volumeSlider.onValueChanged.AddListener(OnChangeVolume);
        bgvolumeSlider.onValueChanged.AddListener(OnChangeBGVolume);
        string strVersion = "";
        // Joins the version parts with dots: {1, 2, 3} gives "1.2.3". Version must hold at least
        // one element.
        for (int i = 0; i < data.Version.Length-1; ++i)
        {
            strVersion += data.Version[i]+".";
        }
        strVersion += data.Version[data.Version.Length-1];
        version.text = strVersion;
    }

    // Update is called once per frame
    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }
    }


    void DoUpdate()
    {
        updateTimeSpan = 0f;
        if(video.IsConnected){
            serialPort.color = green;
        }
        else{
            serialPort.color = red;
        }

        speedRate.text = data.current_speed_rate +"";

        aisle.text = data.current_freq + "";

        // A country code missing from the map leaves the previous mode text on screen.
        if(country_model.ContainsKey(data.current_country_code)){
            mode.text = this.country_model[data.current_country_code];
        }

        if(data.tx_connect == (int)TxConnectState.Connected){
            connect.color = green;
        }
        else{
            connect.color = red;
            // This overrides the speed rate written above, so a disconnected transmitter always
            // shows 0.
            speedRate.text = "0";
        }

    }

    /// <summary>
    /// 改变滑块值，统一简化成整型
    /// </summary>
    void OnChangeSensitive(float current)
    {
        // The cast truncates the value: 3.7 is stored and shown as 3.
        DataManager.Instance.MouseSensitive = (int)sensitiveslider.value;
        sensitiveValue.text = DataManager.Instance.MouseSensitive + "";
    }

    void OnChangeVolume(float current)
    {
        // The label shows the raw float while the stored value is truncated: 42.5 shows "42.5" but
        // stores 42.
        volumeValue.text = current + "";
        
        DataManager.Instance.currentVolume = (int)current;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "音量值"+  volumeValue.text);
    }

    void OnChangeBGVolume(float current)
    {
        BgVolumeValue.text = current +"";
        
        DataManager.Instance.currentBGVolume = (int)current;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "背景音量值"+  BgVolumeValue.text);
    }
}
