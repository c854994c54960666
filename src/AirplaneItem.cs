/*
 * Polls the shared client data about ten times a second and draws the aerial robot of the team
 * picked in the inspector: avatar, ammunition count, firing bar and cooldown bar with its
 * countdown text. Start resolves the robot id from the team, and DoUpdate then chooses the offline
 * or online drawing by the robot's connection state. Firing and cooldown are mutually exclusive on
 * screen: the isFire flag decides which bar fills and whether the right widget shows.
 */
using UnityEngine;
using UnityEngine.UI;
//战机单个车辆状态栏

public class AirplaneItem : MonoBehaviour {
	private int id;
	public TeamType team;//Blue 蓝队，Red 红队
	
	public Image avatar;//头像
	public Image angry1;
	public Image angry2;
	public Image time; //射击时间
	public Text bullet;//当前弹量
	public Text CoolingTime;//冷却时间
	public GameObject rightWidget;
	
	
	/// <summary>
	/// Seconds since the last redraw; DoUpdate resets it so drawing happens about every 0.1 s
	/// rather than every frame.
	/// </summary>
	float updateTimeSpan;
	ClientDataManager data;
	
	Color white = new Color(1, 1, 1, 1);
	Color gray = new Color(1, 1, 1, 0.275f); 

	// Use this for initialization
	void Start ()
	{
		updateTimeSpan = 0;
		data = ClientDataManager.Instance;
		id = (team == TeamType.Red) ? (int)ProtoDef.RobotID.ROBOT_ID_AIRPLANE : (int)ProtoDef.RobotID.ROBOT_ID_BLUE_AIRPLANE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		updateTimeSpan += Time.deltaTime;
		if (updateTimeSpan >= 0.1f) {
			DoUpdate ();
		}
	}

	void DoUpdate() {

		updateTimeSpan = 0f;

		// Skips drawing until the robot's entry exists in the shared table.
		if (id == 0 || data.robotsData[id] == null) {
			return;
		}

		if (!data.robotsData [id].robotStatus.connState) {

			UpdateOffline ();

		}else{

			UpdateOnline ();

		}

	}

	void UpdateOffline(){

		bullet.text = "0";
		time.fillAmount = 0;
		angry1.fillAmount = 0;
		angry2.fillAmount = 0;

		if (CoolingTime.gameObject.activeSelf) {
			CoolingTime.gameObject.SetActive (false);
		}

		if (rightWidget.activeSelf) {
			rightWidget.SetActive (false);
		}
		
		if (team == TeamType.Red) {
			avatar.sprite = SpriteManager.Get ("red_airplaneitem_disable");	
		}
		
		if (team == TeamType.Blue) {
			avatar.sprite = SpriteManager.Get ("blue_airplaneitem_disable");
		}

	}

	void UpdateOnline(){

		if (team == TeamType.Red) {
			avatar.sprite = SpriteManager.Get ("red_airplaneitem");
		}

		if (team == TeamType.Blue) {
			avatar.sprite = SpriteManager.Get ("blue_airplaneitem");
		}

		float curBullet = 0f;
		float shootTime = 0f;
		float CoolingTimevalue = 0f;

		bool isFire = false;

		if (team == TeamType.Red) {

			isFire = data.redAirplaneStatus.isFire == 1;
			curBullet = data.redAirplaneStatus.curbullet;
			
			shootTime = data.redAirplaneStatus.curshoottime;

			// Negative times from the server are clamped so fill amounts never go below 0.
			if (shootTime < 0)
				shootTime = 0;

			CoolingTimevalue = data.redAirplaneStatus.cdleft;

			if(CoolingTimevalue < 0)
				CoolingTimevalue = 0;

		}
		
		if (team == TeamType.Blue) {

			isFire = data.blueAirplaneStatus.isFire == 1;
			curBullet = data.blueAirplaneStatus.curbullet;
			
			shootTime = data.blueAirplaneStatus.curshoottime;

			if(shootTime < 0)
				shootTime = 0;

			CoolingTimevalue = data.blueAirplaneStatus.cdleft;

			if(CoolingTimevalue < 0)
				CoolingTimevalue = 0;
		}

		if (isFire) {
			if (!rightWidget.activeSelf) {
				rightWidget.SetActive(true);
			}
		} else {
			time.fillAmount = 0f;

			if(rightWidget.activeSelf){
				rightWidget.SetActive(false);
			}

		}


		if (isFire) {

			// Firing time fills over 30 seconds, e.g. 15 s left gives 0.5.
			angry1.fillAmount = shootTime/30f;
			angry2.fillAmount = 0;

		} else {
			angry1.fillAmount = 0f;
			// Cooldown bar fills as the 60-second countdown runs down, e.g. 45 s left gives 0.25;
			// while it runs, the avatar is dimmed to 27.5% opacity and the seconds are shown
			// truncated.
			angry2.fillAmount = (60f - CoolingTimevalue) / 60f;

			if(CoolingTimevalue <= 0){

				if(CoolingTime.gameObject.activeSelf){
					CoolingTime.gameObject.SetActive(false);
				}

				avatar.color = white;

			}else{

				if(!CoolingTime.gameObject.activeSelf){
					CoolingTime.gameObject.SetActive(true);
				}

				CoolingTime.text = string.Format("{0}s", (int)CoolingTimevalue);
				avatar.color = gray;

			}

		}

		bullet.text = "" + curBullet;
	}
		
}
