/*
 * Sets up the main UI canvas: Start stores the instance in the static self and, on an RM client,
 * instantiates one video panel chosen by VideoConfig's video_version, then turns the Gaussian blur
 * off. Update measures frames per second and toggles its on-screen display with F11, which OnGUI
 * draws. Separate handlers open a GM command panel, send its text as a GMCommand proto and destroy
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
public class MainCanvas : MonoBehaviour {

    public static MainCanvas self;

    public GameObject videoPanel;
    public GameObject videoPanel2019CPU;
    public GameObject videoPanel2019;
    private GameObject videoPanel_obj;
    private GameObject videoPanel2019CPU_obj;
    private GameObject videoPanel2019_obj;

    private RawImage videoPanel_img;
    private RawImage videoPanel2019CPU_img;
    private RawImage videoPanel2019_img;


    public Material guassianBlurCPU;
    public Material guassianBlurGPU;
    public GameObject  prefGMGround;

    [HideInInspector]
    public GameObject gmGroundEntity;
    private InputField m_field;

    private Button sendBtn;

    private INotifier notifier;

    // Use this for initialization
    void Start()
    {
        self = this;
        if ( ClientDataManager.Instance.isRMClient == true )
        {
            if (VideoConfig.Instance.video_version == 0){
                videoPanel_obj = Instantiate(videoPanel, this.transform, false);
            }else if (VideoConfig.Instance.video_version == 1){
                videoPanel2019CPU_obj = Instantiate(videoPanel2019CPU, this.transform, false);
            // Only the version 1 panel has its RawImage cached here.
            videoPanel2019CPU_img = videoPanel2019CPU_obj.GetComponentInChildren<RawImage>();
            }
            else if (VideoConfig.Instance.video_version == 2){
                videoPanel2019_obj = Instantiate(videoPanel2019, this.transform, false);
            }
        }
        notifier = new Notifier(ThreadPool.MainLoop);
        // isGuassianBlur starts as true, so this false call passes the change check and actually
        // disables the blur keyword for the configured version.
        SetGuassianBlur(false);

    }

    #region fps
    public float updateInterval = 0.5F;
    private float lastInterval;  //最后一次测算间隔时间
    private int frames = 0; //帧数
    private float fps;   //最终fps

    private bool mEnableFPS = false;
    #endregion

    // Update is called once per frame
    void Update ()
    {
        //测算本次fps开始
        frames++;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow >= lastInterval + updateInterval)
        {
            // Frames are averaged over the real time since the last sample, at least
            // updateInterval; e.g. 30 frames over 0.5 s gives 60. realtimeSinceStartup is used, so
            // the time scale does not affect the result.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
        //测算本次fps结束

        if(Input.GetKeyDown(KeyCode.F11))
        {
            mEnableFPS = !mEnableFPS;
            
        }
    }

    private void OnOpenGMGround()
    {
        gmGroundEntity = Instantiate(prefGMGround, this.transform, false);
        // The InputField must be the prefab's first child; it is focused so typing can start
        // immediately.
        m_field = gmGroundEntity.transform.GetChild(0).GetComponent<InputField>();
        m_field.ActivateInputField();
    }

    private void OnCloseGMGround()
    {
        Destroy(gmGroundEntity);
        gmGroundEntity = null;
        
    }

    private void OnSendGMClicked()
    {
        if (m_field.text.Length > 0)
        { 
            Debuger.Log(DebugLogEnum.GAMESERVICE, "Send: " + m_field.text);
            GameMangerCommand cmd = new  GameMangerCommand();
            string tmp =  m_field.text;
            // The field is cleared before sending, and the panel is closed afterwards even when
            // the text was empty.
            m_field.text = "";
            cmd.cmd = System.Text.Encoding.UTF8.GetBytes(tmp);
            // len is the UTF-8 byte count cast to byte, so for commands over 255 bytes only its
            // low 8 bits are kept.
            cmd.len = (byte)cmd.cmd.Length;
            UINetManager.Instance.SendProto(ProtoDef.GMCommand, ProtoManager.StructToBytes(cmd));
        }
        OnCloseGMGround();
    }
    bool isGuassianBlur = true;

    public void SetGuassianBlur(bool value)
    {
        // Calls with the current value do nothing; video version 1 toggles the keyword on the CPU
        // material, version 2 on the GPU material, and other versions only record the flag.
        if (isGuassianBlur != value)
        {
            isGuassianBlur = value;
            if (value)
            {
                if (VideoConfig.Instance.video_version == 1){
                    guassianBlurCPU.EnableKeyword("EnableGaussianBlur");
                    Debuger.Log("Video", " Enable blur CPU");
                }
                else if (VideoConfig.Instance.video_version == 2){
                    guassianBlurGPU.EnableKeyword("EnableGaussianBlur");
                    Debuger.Log("Video", " Enable blur GPU");                    
                }
            }
            else
            {
                if (VideoConfig.Instance.video_version == 1){
                    guassianBlurCPU.DisableKeyword("EnableGaussianBlur");
                    Debuger.Log("Video", " Disable blur CPU");
                }
                else if (VideoConfig.Instance.video_version == 2){
                    guassianBlurGPU.DisableKeyword("EnableGaussianBlur");
                    Debuger.Log("Video", " Disable blur GPU");  
                }
            }

            
        }
    }

    private void OnGUI()
    {
        if (mEnableFPS)
        {
            GUI.Label(new Rect(200,40,300,90), fps.ToString());
        }
    }
}
