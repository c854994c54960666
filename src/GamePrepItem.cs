/*
 * Drives the match-preparation status panel from the shared ClientDataManager state on every
 * frame, choosing one of four looks: the preparation countdown, a pause during preparation,
 * self-check progress, or a pause during self-check. The mask is hidden while the status is READY
 * and shown while it is CHECK_PAUSE. Any other status leaves the panel as it was. pauseTiming is a
 * local clock for the self-check bar. It is seeded from GamePassTime in Start, grows by frame time
 * while self-check runs, and is set back to GamePassTime on every paused frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class GamePrepItem : MonoBehaviour
{
	public Image mask;
    public GameObject blueItem;
    public GameObject yellowItem;
    public Image blueTopItem;
    public Image yellowTopItem;
    public Image background;
    public Text title;
    public Text label;
    public Text tips;
    public Color colorCyan;
    public Color colorYellow;
    public Color colorRed;

    public ClientDataManager data;

    /// <summary>
    /// Seconds spent in self-check. The progress bars fill over 15 seconds, so 7.5 gives a fill of
    /// 0.5.
    /// </summary>
    private float pauseTiming;

    void Start()
    {
        data = ClientDataManager.Instance;
        // Seeds the clock when this component starts in the middle of a self-check, so the bar
        // does not begin again from zero.
        if (data.GameProgressStatus == (int)eGameStatus.CHECK_PAUSE)
        {
            pauseTiming = data.GamePassTime;
        }
    }

    // Update is called once per frame
    void Update()
    {
        DoUpdate();
    }

    void  DoUpdate() 
    {
        if (data.GameProgressStatus == (int)eGameStatus.READY)
        {
            if (data.isPaused) 
            {
                UpdatePaused();
            }
            else
            {
                UpdatePre();
            }

			mask.gameObject.SetActive (false);
        }
        else if (data.GameProgressStatus == (int) eGameStatus.CHECK_PAUSE)
        {
			mask.gameObject.SetActive (true);
            if (data.isPaused)
            {
                UpdateCheckPaused();
            }
            else
            {
                // Counts locally between frames. When a pause comes, UpdateCheckPaused replaces
                // this value with GamePassTime.
                pauseTiming += Time.deltaTime;
                UpdateSelfCheck();
            }
        }
    }

    void  UpdatePaused() 
    {
        blueItem.SetActive(false);
	    yellowItem.SetActive(false);
	    background.sprite = SpriteManager.Get("gamestatus_yellow");
        // Shows minutes and two-digit seconds. With 75 seconds this gives "1 : 15". The D2 format
        // works only on integer types, so the countdown must be an integer.
        title.text = string.Format("{0} : {1:D2}", data.PrepareCountDownTime / 60, data.PrepareCountDownTime % 60);
        label.text = LanguageManager.GetString("Message_TechnicalTimeout");
        tips.text = LanguageManager.GetString("Message_PleasePatient");
        SetColor(colorYellow);
    }

    void  UpdatePre() 
    {
        blueItem.SetActive(false);
	    yellowItem.SetActive(false);
        // Red warning for the last 15 seconds, meaning values 1 to 15. A value of 16 stays cyan,
        // 15 turns red, and 0 goes back to cyan.
        if (data.PrepareCountDownTime > 15 || data.PrepareCountDownTime == 0)
        {
            background.sprite = SpriteManager.Get("gamestatus_cyan");
            title.text = string.Format("{0} : {1:D2}", data.PrepareCountDownTime / 60, data.PrepareCountDownTime % 60);
            label.text = LanguageManager.GetString("Message_PreparationStage");
            tips.text = LanguageManager.GetString("Message_PerformanceTipInPrepare");
            SetColor(colorCyan);
        }
        else
        {
            background.sprite = SpriteManager.Get("gamestatus_red");
            title.text = string.Format("{0} : {1:D2}", data.PrepareCountDownTime / 60, data.PrepareCountDownTime % 60);
            label.text = LanguageManager.GetString("Message_PreparationStage");
            tips.text = LanguageManager.GetString("Message_PauseWindowClosed");
            SetColor(colorRed);
        }
    }

    void  UpdateSelfCheck() 
    {
        // The activeSelf checks mean the toggles and the log line run only once, on entering this
        // state, and not on every frame.
        if (yellowItem.activeSelf)
	    {
		    yellowItem.SetActive(false);
	    }
	    if (!blueItem.activeSelf)
	    {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "进入了自检并且倒计时");
            blueItem.SetActive(true);
	    }

	    
	    background.sprite = SpriteManager.Get("gamestatus_cyan");
	    // Image.fillAmount is clamped to 0..1, so after 15 seconds the bar stays full.
	    blueTopItem.fillAmount = pauseTiming / 15.0f;


        title.text = "";
        label.text = LanguageManager.GetString("Message_SelfCheckStage");
        tips.text = LanguageManager.GetString("Message_DontRush");
	    SetColor(colorCyan);

    }

    void  UpdateCheckPaused() 
    {
        if (blueItem.activeSelf)
	    {
		    blueItem.SetActive(false);
	    }
	    if (!yellowItem.activeSelf)
	    {
            Debuger.Log(DebugLogEnum.GAMESERVICE,"进入了自检并且暂停");
            yellowItem.SetActive(true);
	    }
	    
	    background.sprite = SpriteManager.Get("gamestatus_yellow");
        // While paused, the clock follows GamePassTime, so counting picks up from that value once
        // self-check resumes.
        pauseTiming = data.GamePassTime;
	    yellowTopItem.fillAmount = pauseTiming / 15.0f;


		title.text = "";
		label.text = LanguageManager.GetString("Message_SelfCheckStage");
		tips.text = LanguageManager.GetString("Message_PerformanceTipInPrepare");
	    SetColor(colorYellow);
    }

    /// <summary>
    /// Applies one state colour to all three texts so that they match the background sprite chosen
    /// for that state.
    /// </summary>
    void  SetColor(Color color) 
    {
        title.color = color;
        label.color = color;
        tips.color = color;
    }
}
