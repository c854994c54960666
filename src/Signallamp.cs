/*
 * Shows a row of status lamps for the robot link, control serial port, video link, modules,
 * chassis, shooter and pan. Each DoUpdate picks a green, yellow or red sprite for every lamp and
 * drives a TransAlpha component on it, so red lamps blink and green ones are held steady. Start
 * must run first to cache the data singleton and the seven TransAlpha components found on the lamp
 * images. The same pass relabels the shooter and pan lamps and moves the shooter group depending
 * on whether the robot is a HERO. CheckModuleOnline is the public test behind the module lamp.
 */
using UnityEngine;
using UnityEngine.UI;

public class Signallamp : MonoBehaviour {
	public Image robotlamp;
	public Image controllamp;
	public Image videolamp;
	public Image modulelamp;
	public Image chassis;
	public Image shooter;
	public Image pan;

	public Text shooterLabel;
	public Text panLabel;

	public GameObject shooterObject;

	/// <summary>
	/// One per lamp image; each image needs a TransAlpha component, because Start stores whatever
	/// GetComponent returns and DoUpdate calls it directly.
	/// </summary>
	private TransAlpha robotAlphaItem;
	private TransAlpha controlAlphaItem;
	private TransAlpha videoAlphaItem;
	private TransAlpha moduleAlphaItem;
	private TransAlpha chassisAlphaItem;
	private TransAlpha shooterAlphaItem;
	private TransAlpha panAlphaItem;
	private ClientDataManager data;
	private float updateTimeSpan;

	/// <summary>
	/// Local positions for the shooter group, x = 450 or x = 500, chosen in DoUpdate by robot type.
	/// </summary>
	private Vector3 left;
	private Vector3 right;
    void Start () {
		data = ClientDataManager.Instance;
		robotAlphaItem = robotlamp.gameObject.GetComponent<TransAlpha> ();
		controlAlphaItem = controllamp.gameObject.GetComponent<TransAlpha> ();
		videoAlphaItem = videolamp.gameObject.GetComponent<TransAlpha> ();
		moduleAlphaItem = modulelamp.gameObject.GetComponent<TransAlpha> ();
		chassisAlphaItem = chassis.gameObject.GetComponent<TransAlpha> ();
		shooterAlphaItem = shooter.gameObject.GetComponent<TransAlpha> ();
		panAlphaItem = pan.gameObject.GetComponent<TransAlpha> ();
		left = new Vector3 (450, 0, 0);
		right = new Vector3 (500, 0, 0);
	}
	
	void Update () {
		updateTimeSpan += Time.deltaTime;
		if (updateTimeSpan >= 0.6f) {
			DoUpdate ();
		}
	}

	/// <summary>
	/// Each lamp follows the same pattern. On success it sets the green sprite and stops any
	/// running blink at full alpha. On failure it sets red and starts blinking only if not already
	/// running, so repeated passes do not restart the animation.
	/// </summary>
	private void DoUpdate () {
		if (data.rdata.robotStatus.connState) {
			robotlamp.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (robotAlphaItem.IsRunning ()) {
				robotAlphaItem.StopAndFull ();
			}
		} else {
			robotlamp.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!robotAlphaItem.IsRunning ()) {
				robotAlphaItem.StartByOne ();
			}
		}

		if (SerialPortManager.Instance.IsConnected) {
			controllamp.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (controlAlphaItem.IsRunning ()) {
				controlAlphaItem.StopAndFull ();
			}
		} else {
			controllamp.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!controlAlphaItem.IsRunning ()) {
				controlAlphaItem.StartByOne ();
			}
		}
		
		// Video version 0 uses only the oldVideoIsPlaying flag; any other version needs tx_connect
		// equal to 4 and the video serial port connected.
		if (VideoConfig.Instance.video_version == 0) {
			if(ClientDataManager.Instance.oldVideoIsPlaying){
				videolamp.sprite = SpriteManager.Get("statusbar_signallamp_green_single");
				if(videoAlphaItem.IsRunning())
					videoAlphaItem.StopAndFull();
			}else{
				videolamp.sprite = SpriteManager.Get("statusbar_signallamp_red_single");
				if(!videoAlphaItem.IsRunning())
					videoAlphaItem.StartByOne();
			}
			
		}else{
			if(ClientDataManager.Instance.tx_connect == 4 && VideoSerialPortManager.Instance.IsConnected){
				videolamp.sprite = SpriteManager.Get("statusbar_signallamp_green_single");
				if(videoAlphaItem.IsRunning())
					videoAlphaItem.StopAndFull();

				// With a link, the rate grades the lamp: above 250 and below 10000 it turns
				// yellow, and below 250 it turns red and blinks. Exactly 250, or 10000 and above,
				// stays green. For example, 3000 gives yellow while the blink stays stopped.
				if(ClientDataManager.Instance.current_speed_rate < 2500 * 4 && ClientDataManager.Instance.current_speed_rate > 250)
					videolamp.sprite = SpriteManager.Get("statusbar_signallamp_yellow_single");
				else if(ClientDataManager.Instance.current_speed_rate < 250){
					videolamp.sprite = SpriteManager.Get("statusbar_signallamp_red_single");
					if(!videoAlphaItem.IsRunning())
						videoAlphaItem.StartByOne();
				}
			}else{
				videolamp.sprite = SpriteManager.Get("statusbar_signallamp_red_single");
				if(!videoAlphaItem.IsRunning())
					videoAlphaItem.StartByOne();
			}
		}

		// The module lamp is green only when the robot is connected and CheckModuleOnline passes.
		if (CheckModuleOnline () && data.rdata.robotStatus.connState) {
			modulelamp.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (moduleAlphaItem.IsRunning ()) {
				moduleAlphaItem.StopAndFull ();
			}
		} else {
			modulelamp.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!moduleAlphaItem.IsRunning ()) {
				moduleAlphaItem.StartByOne ();
			}
		}

		// A power value of 0 makes this lamp green only if the robot is also connected and login
		// succeeded. The else-if condition is the exact negation of this one, so one of the two
		// branches always runs. The shooter and pan lamps below use the same rule with their own
		// power fields.
		if (data.ChassisPower == 0 && data.rdata.robotStatus.connState && data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS) {
			chassis.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (chassisAlphaItem.IsRunning ()) {
				chassisAlphaItem.StopAndFull ();
			}
		} else if(data.ChassisPower != 0 || data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !data.rdata.robotStatus.connState) {
			chassis.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!chassisAlphaItem.IsRunning ()) {
				chassisAlphaItem.StartByOne ();
			}
		}

		if (data.ShooterPower == 0 && data.rdata.robotStatus.connState && data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS) {
			shooter.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (shooterAlphaItem.IsRunning ()) {
				shooterAlphaItem.StopAndFull ();
			}
		} else if(data.ShooterPower != 0 || data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !data.rdata.robotStatus.connState) {
			shooter.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!shooterAlphaItem.IsRunning ()) {
				shooterAlphaItem.StartByOne ();
			}
		}

		if (data.PanPower == 0 && data.rdata.robotStatus.connState && data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS) {
			pan.sprite = SpriteManager.Get ("statusbar_signallamp_green_single");
			if (panAlphaItem.IsRunning ()) {
				panAlphaItem.StopAndFull ();
			}
		} else if(data.PanPower != 0 || data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !data.rdata.robotStatus.connState) {
			pan.sprite = SpriteManager.Get ("statusbar_signallamp_red_single");
			if (!panAlphaItem.IsRunning ()) {
				panAlphaItem.StartByOne ();
			}
		}
		// For a HERO the two lamps are labelled as the big and small shooter and the group sits at
		// x = 500; otherwise they read small shooter and pan, at x = 450.
		if (data.rdata.robotType == ROBOT_TYPE.HERO) {
			shooterLabel.text = LanguageManager.GetString ("Message_ShooterBig");
			panLabel.text = LanguageManager.GetString ("Message_ShooterSmall");
			shooterObject.transform.localPosition = right;
		} else {
			shooterLabel.text = LanguageManager.GetString ("Message_ShooterSmall");
			panLabel.text = LanguageManager.GetString ("Message_pan");
			shooterObject.transform.localPosition = left;

		}
		
	}

	/// <summary>
	/// Returns false at the first missing module, checking in this order: the robot link, each
	/// strike sensor up to strikeNum, shooter detectors chosen by robot type and hasExShooter, then
	/// camera, RFID, blood, UWB and cap, each of the last five only when its count is at least 1.
	/// </summary>
	public bool CheckModuleOnline () {
		if (!data.rdata.robotStatus.connState) {
			return false;
		}
        
		for (int i = 0; i < data.rdata.robotModule.strikeNum; ++i) {			
			if (!data.rdata.robotModule.strike [i]) {
				return false;
			}
		}

		// Without an external shooter, a HERO needs the big shooter and an INFANTRY needs small
		// shooter 0; other types skip the shooter checks.
		if (!data.rdata.robotModule.hasExShooter) {
			if (data.rdata.robotType == ROBOT_TYPE.HERO) {
				if (!data.rdata.robotModule.bigShooterDetect) {
					return false;
				}
			} else if (data.rdata.robotType == ROBOT_TYPE.INFANTRY) {
				if (!data.rdata.robotModule.smallShooterDetect [0]) {
					return false;
				}
			}
		} else {
			// With an external shooter, AERIAL needs small shooter 0, HERO needs small shooter 0
			// and the big shooter, and every other type needs small shooters 0 and 1.
			if (data.rdata.robotType == (int)RobotType.AERIAL) {
				if (!data.rdata.robotModule.smallShooterDetect [0]) {
					return false;
				}
			} else if (data.rdata.robotType == ROBOT_TYPE.HERO) {
				if (!data.rdata.robotModule.smallShooterDetect [0]) {
					return false;
				}
				if (!data.rdata.robotModule.bigShooterDetect) {
					return false;
				}
			} else {
				if (!data.rdata.robotModule.smallShooterDetect [0]) {
					return false;
				}
				if (!data.rdata.robotModule.smallShooterDetect [1]) {
					return false;
				}
			}
		}
        
		// Camera, UWB and cap are single flags, while RFID and blood check only index 0, whatever
		// the count.
		if (data.rdata.robotModule.cameraNum >= 1) {
			if (!data.rdata.robotModule.camera) {
				return false;
			}
		}
		if (data.rdata.robotModule.rfidNum >= 1) {
			if (!data.rdata.robotModule.rfid [0]) {
				return false;
			}
		}
		if (data.rdata.robotModule.bloodNum >= 1) {
			if (!data.rdata.robotModule.blood [0]) {
				return false;
			}
		}
		if (data.rdata.robotModule.uwbNum >= 1) {
			if (!data.rdata.robotModule.uwb) {
				return false;
			}
		}
		if (data.rdata.robotModule.capNum >= 1){
			if (!data.rdata.robotModule.cap) {
				return false;
			}
		}
		return true;
	}
}
