/*
 * Controls the dart silo panel for the client's team. Update destroys the panel once login is no
 * longer successful. It also reads the team's silo record from ClientDataManager and maps its door
 * status and cooldown to one SiloStatus object, whose DoUpdate then runs every frame to set
 * titles, keys and indicators. The status objects drive the panel size by setting siloAnimation,
 * which Update turns into per-frame grow or shrink steps, and they send gate commands through
 * ControlGate. During a game a warning line is shown when the team's entry in robotsData is in the
 * send-off state with no HP left.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GameDataDef;

public class SiloItem : MonoBehaviour {
	private SiloStatus siloStatus;
	public Text title;

    public Text SentOfLabel;
    
    public Text speed;
	public Text count;
	public Text keyLable;
    public Text validTiming;

    public GameObject no;
	public GameObject yes;
	public GameObject key;
	public GameObject info;
    public GameObject time;
    public GameObject loading;
	public GameObject bottomArea;

    public SiloBottom siloBottom;

    public Image background;

    /// <summary>
    /// Filled from the team's entry on each DoUpdate and read by the status objects.
    /// </summary>
    [HideInInspector]
    public SiloDevStatus silo;
    public float animationSpeed;

    private float updateTimeSpan = 0;
    [HideInInspector]
    public ClientDataManager data;
    [HideInInspector]
    public SiloAnimation siloAnimation = SiloAnimation.None;

    /// <summary>
    /// Values of silo.door_status: 0 means open, 1 closed and 2 moving.
    /// </summary>
    private const int gate_opend = 0;
    private const int gate_closed = 1;
    private const int gate_running = 2;

    void Start () {
        data = ClientDataManager.Instance;
    }
	
	void Update () {
        if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            // Logging out removes the whole panel object rather than hiding it.
            Destroy(gameObject);
            return;
        }
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f) {
            DoUpdate ();
        }
        // A status object runs only while the silo is not reported offline (online value 2).
        if (siloStatus != null && silo.online != 2)
            siloStatus.DoUpdate();
        if(siloAnimation == SiloAnimation.Spread)
        {
            PlaySpreadAnimation();
        }
        if(siloAnimation == SiloAnimation.Shrink)
        {
            PlayShrinkAnimation();
        }
        CheckDartSentof();
    }

    void CheckDartSentof()
    {
        if(data.GameProgressStatus == (int)eGameStatus.GAMING)
        {
            if (data.ClientTeamID == TEAM.RED)
            {
                // The red team checks robotsData entry 8 and the blue team entry 108; the warning
                // needs both the send-off substate and HP at or below 0.
                if (data.robotsData[8].robotStatus.deathSubState == (uint)eDeathSubState.SENDOFF && data.robotsData[8].curHP <= 0)
                {
                    SentOfLabel.text = "<color=#ff0000>飞镖已被罚下</color>";
                }
                else
                {
                    SentOfLabel.text = "";
                }
            }
            else
            {
                if (data.robotsData[108].robotStatus.deathSubState == (uint)eDeathSubState.SENDOFF && data.robotsData[108].curHP <= 0)
                {
                    SentOfLabel.text = "<color=#ff0000>飞镖已被罚下</color>";
                }
                else
                {
                    SentOfLabel.text = "";
                }
            }
        }
        else
        {
            SentOfLabel.text = "";
        }
    }

	private void DoUpdate () {
        if (data.siloData.silotDevStatus != null)
        {
            silo = data.siloData.silotDevStatus[data.ClientTeamID];
        }
        else
        {
            return;
        }
		// An offline silo keeps its current status object and only changes the title.
		if (silo.online == 2 ) {
			title.text = "飞镖发射井离线";
            return;
        }

        if (silo.door_status == gate_closed)
        {
            // A closed gate with cooldown left is shown as Freeze; once the cooldown reaches 0 it
            // becomes Close and the panel snaps to the small size. The status checks avoid
            // rebuilding the same state on each refresh, which would reset its fields such as the
            // Close lockout timer.
            if (silo.silo_cooldown > 0)
            {
                if (siloStatus == null || siloStatus.status != SiloSatusType.Freeze)
                {
                    SetStatus(typeof(SiloStatus_Freeze), this);
                }
            }
            else
            {
                if (siloStatus == null || siloStatus.status != SiloSatusType.Close)
                {
                    SetStatus(typeof(SiloStatus_Close), this);
                    SetPanelSmall();
                }
            }

        }
        // Unlike the other states, Running is rebuilt on every refresh while the gate moves.
        if(silo.door_status == gate_running)
        {
            SetStatus(typeof(SiloStatus_Running), this);
        }
        if (silo.door_status == gate_opend)
        {
            if (siloStatus == null || siloStatus.status != SiloSatusType.Opend)
            {
                SetStatus(typeof(SiloStatus_Opend), this);
            }
        }
        // Speed is divided by 10 and shown with one decimal, so 150 displays as 15.0m/s.
        speed.text = string.Format("{0:F1}m/s", silo.speed / 10);
		count.text = ""+silo.missileCount;
	}

	/// <summary>
	/// Builds the status through a constructor taking a SiloItem, so every class passed here needs
	/// one; args carries this panel.
	/// </summary>
	private void SetStatus(System.Type type, params System.Object[] args)
	{
		siloStatus = null;
        siloStatus = System.Activator.CreateInstance(type, args) as SiloStatus;
    }


    /// <summary>
    /// Each frame grows the background by deltaTime × animationSpeed and moves the bottom area down
    /// by the same amount, clamped at 310 and -210. For example, a speed of 700 at 0.02 s per frame
    /// steps 14 units. Only when both values reach their limits are the yes/no buttons shown and
    /// the animation cleared.
    /// </summary>
    private void PlaySpreadAnimation()
    {
        Vector2 backgroundSize = background.rectTransform.sizeDelta;
        backgroundSize.y += Time.deltaTime * animationSpeed;
        if (backgroundSize.y > 310)
        {
            backgroundSize.y = 310;
        }
        background.rectTransform.sizeDelta = backgroundSize;
        
        Vector3 pos = bottomArea.transform.localPosition;
        pos.y += -Time.deltaTime * animationSpeed;
        if (pos.y < -210)
        {
            pos.y = -210;
        }
        bottomArea.transform.localPosition = pos;
        
        if (backgroundSize.y == 310 && pos.y == -210)
        {
            no.SetActive(true);
            yes.SetActive(true);
            siloAnimation = SiloAnimation.None;
        }

    }

    /// <summary>
    /// Instant version of the spread end state, without showing the yes/no buttons.
    /// </summary>
    public void SetPanelExpand()
    {
        Vector2 backgroundSize = background.rectTransform.sizeDelta;
        backgroundSize.y = 310;
        background.rectTransform.sizeDelta = backgroundSize;
        Vector2 pos = bottomArea.transform.localPosition;
        pos.y = -210;
        bottomArea.transform.localPosition = pos;
    }

    /// <summary>
    /// Mirror of the spread: shrinks the background to 170 and moves the bottom area up to -70,
    /// then clears the animation. The caller hides the yes/no buttons before it starts.
    /// </summary>
    private void PlayShrinkAnimation()
    {
        Vector2 backgroundSize = background.rectTransform.sizeDelta;
        backgroundSize.y -= Time.deltaTime * animationSpeed;
        if (backgroundSize.y < 170)
        {
            backgroundSize.y = 170;
        }
        background.rectTransform.sizeDelta = backgroundSize;

        Vector3 pos = bottomArea.transform.localPosition;
        pos.y -= -Time.deltaTime * animationSpeed;
        if (pos.y > -70)
        {
            pos.y = -70;
        }
        bottomArea.transform.localPosition = pos;

        if (backgroundSize.y == 170 && pos.y == -70)
        {
            siloAnimation = SiloAnimation.None;
        }
    }

    public void SetPanelSmall()
    {
        SetYesAndNoEnable(false);
        Vector2 backgroundSize = background.rectTransform.sizeDelta;
        backgroundSize.y = 170;
        background.rectTransform.sizeDelta = backgroundSize;
        Vector2 pos = bottomArea.transform.localPosition;
        pos.y = -70;
        bottomArea.transform.localPosition = pos;
    }

    public void SetYesAndNoEnable(bool enable)
    {
        no.SetActive(enable);
        yes.SetActive(enable);
    }

    /// <summary>
    /// The control code is ctrl plus 2, so ControlGate(0) sends code 2.
    /// </summary>
    public void ControlGate(int ctrl)
    {
        var req = new SiloCtrlReq() { teamid = data.ClientTeamID, controlCode = (byte)(ctrl + 2) };
        byte[] bytes = ProtoManager.StructToBytes(req);
        UINetManager.Instance.SendProto(ProtoDef.SiloCtrlReq, bytes);

    }
}
