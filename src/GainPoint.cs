/*
 * Shows both teams' gain point energy, blood pack counts and the central point's cooldown, read
 * from ClientDataManager every frame. An add-blood-pack notification plays a full-bar animation,
 * red for TeamID.Left and blue for any other team. While either animation flag is set, only the
 * energy texts refresh. After 1.15 s the flags clear and SetNormal restores idle sprites. A game
 * progress acknowledgement resets the local counters and flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class GainPoint : MonoBehaviour
{
	//红方能量文本
	public Text redEnergyLable;
	//蓝方能量文本
	public Text blueEnergyLable;
	//红方能量
	private int redEnergy;
	//蓝方能量
	private int blueEnergy;
	//红方血包激活后剩余X
	public Text redX;
	//蓝方血包激活后剩余X
	public Text blueX;

	//红方当前血包总量
	public Text redBloodPackNumLable;
	//蓝方当前血包总量
	public Text blueBloodPackNumLable;
	//红方血包数
	private int redBloodPackNum;
	//蓝方血包数
	private int blueBloodPackNum;
	//中间增益点冷却时间
	public Text gainPonitCoolTimeLabel;
	private int gainponitcooltime;


	//中间图标
	public Image middleIcon;

	public Image redBar;
	public Image blueBar;
	public Image redIcon;
	public Image blueIcon;

	private ClientDataManager m_data;
	private bool redanimation;
	private bool blueanimation;
	private float animation_stay_time;
	[SerializeField] private Animator effectAnimator;
	

	private INotifier notifier;

	// Use this for initialization
	void Start()
	{
		m_data = ClientDataManager.Instance;
		InitEvent();
		InitUIAndData();
	}

	/// <summary>
	/// Resets the local counters and animation flags. Start and every game progress acknowledgement
	/// call it.
	/// </summary>
	private void InitUIAndData()
	{
		redEnergy = 0;
		blueEnergy = 0;
		redBloodPackNum = 0;
		blueBloodPackNum = 0;
		animation_stay_time = 0.0f;
		redanimation = false;
		blueanimation = false;
		redX.text = "X";
		blueX.text = "X";
	}

	public void InitEvent()
	{
		notifier = new Notifier(ThreadPool.MainLoop);
		notifier.AddEvent(ProtoDef.S2C_中心增益点_Notify_添加血包, OnAddBloodPack);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
    }

    private void OnCurGameProgress(RecvProtoEvent obj)
    {
		InitUIAndData();
    }

    void OnAddBloodPack(RecvProtoEvent ev)
	{
		
		S2C_中心增益点_Notify_添加血包 notify = (S2C_中心增益点_Notify_添加血包)ev.proto;
		if (notify.teamid == (int)TeamID.Left)
		{
			PlayRedFullAnimation();
		}
		else
		{
			PlayBlueFullAnimation();
		}

	}

	// Update is called once per frame
	void Update()
	{
		// Either team's animation freezes bar scale, pack counts and cooldown for both teams until
		// the 1.15 s window ends. A second notification during the window does not restart the
		// timer.
		if (redanimation || blueanimation)
		{
			redEnergyLable.text = m_data.teamInfos[(int)TeamID.Left].gainPointData.ToString();
			blueEnergyLable.text = m_data.teamInfos[(int)TeamID.Right].gainPointData.ToString();
			animation_stay_time += Time.deltaTime;
			if (animation_stay_time > 1.15f)
			{
				redanimation = false;
				blueanimation = false;
				animation_stay_time = 0.0f;
				this.SetNormal();
			}

		}
		else
		{
			this.SetNormal();
			redEnergyLable.text = m_data.teamInfos[(int)TeamID.Left].gainPointData.ToString();
			blueEnergyLable.text = m_data.teamInfos[(int)TeamID.Right].gainPointData.ToString();
			redBloodPackNumLable.text = m_data.teamInfos[(int)TeamID.Left].bloodPackNum.ToString();
			blueBloodPackNumLable.text = m_data.teamInfos[(int)TeamID.Right].bloodPackNum.ToString();

			// The cooldown arrives in milliseconds and is rounded up to whole seconds, so 1500
			// shows "2S" and 1 shows "1S". Only exactly 0 clears the text and replaces the loading
			// icon that SetNormal just set with the ready icon.
			double ceilingNum = System.Math.Ceiling(m_data.中心增益点冷却时间 / 1000f);
			gainponitcooltime = (int)ceilingNum;
			gainPonitCoolTimeLabel.text = gainponitcooltime.ToString() + "S";
			if (gainponitcooltime == 0)
			{
				gainPonitCoolTimeLabel.text = "";
				this.middleIcon.sprite = SpriteManager.Get("Elements-BloodPack-Mid-Norm@2x");
			}

			// Energy is treated as 0–100 and mapped to the bar's x scale, so 50 gives 0.5.
			float redScaleX = m_data.teamInfos[(int)TeamID.Left].gainPointData / 100f;
			float blueScaleX = m_data.teamInfos[(int)TeamID.Right].gainPointData / 100f;
			redBar.rectTransform.localScale = new Vector2(redScaleX, 1.0f);
			blueBar.rectTransform.localScale = new Vector2(blueScaleX, 1.0f);
		}
	}

	/// <summary>
	/// The "100" text lasts only until the next Update, which keeps writing the live value during
	/// the animation.
	/// </summary>
	public void PlayRedFullAnimation()
	{
        redanimation = true;

        redBar.rectTransform.localScale = new Vector2(1.0f, 1.0f);
        redEnergyLable.text = "100";
        redBar.sprite = SpriteManager.Get("Elements-BloodPack-EnergyBar-L-Fill-Red@2x_0");
		middleIcon.sprite = SpriteManager.Get("Elements-BloodPack-Mid-Active-Red@2x");
		effectAnimator.SetTrigger("Red");

	}
	public void PlayBlueFullAnimation()
	{
        blueanimation = true;
        blueBar.rectTransform.localScale = new Vector2(1.0f, 1.0f);
        blueEnergyLable.text = "100";
        blueBar.sprite = SpriteManager.Get("Elements-BloodPack-EnergyBar-R--Fill-Blue@2x_0");

        middleIcon.sprite = SpriteManager.Get("Elements-BloodPack-Mid-Active-Blue@2x");
		effectAnimator.SetTrigger("Blue");
	}

	/// <summary>
	/// Runs every frame outside animations and when an animation ends, putting every bar, icon and
	/// middle sprite back to its idle look.
	/// </summary>
	public void SetNormal()
	{
		redX.text = "X";
		blueX.text = "X";
		redBar.sprite = SpriteManager.Get("Elements-BloodPack-EnergyBar-L-Fill-Norm@2x_0");
		redIcon.sprite = SpriteManager.Get("Elements-BloodPack-PackVolumn-Red-Norm@2x");
		blueBar.sprite = SpriteManager.Get("Elements-BloodPack-EnergyBar-R--Fill-Norm@2x_0");
		blueIcon.sprite = SpriteManager.Get("Elements-BloodPack-PackVolumn-Blue-Norm@2x");
		middleIcon.sprite = SpriteManager.Get("Elements-BloodPack-Mid-Loading@2x");
	}
}
