/*
 * Draws the status bar of the client's own robot when it is an aerial robot: avatar, ammunition as
 * text and as a row of 25 icons, firing or cooldown bar, warning markers, disconnection tip and
 * buff grid. Start builds the icon row once; Update then redraws about every 0.1 s from the shared
 * ClientDataManager without keeping UI state between ticks. When the client is not logged in
 * everything is reset to an empty look; otherwise the red or blue airplane record is chosen by the
 * client's robot id.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AirplaneStatusbarItem : MonoBehaviour{
	
	//车辆的状态栏
	//一个共4个，根据id显示不同的状态栏
	//不保存ui状态


	public Image avatar;//头像
	public Image slid1; //冷却
	public Image slid2;//冷却
	
	public Text Coolingtime;//射击时间
	public Text curbullet;//当前弹量
	public Text fixbullet;//总弹量

	public GameObject h;//打击文字

	public GameObject bullet;//弹丸
	public Transform bullets;
	
	float updateTimeSpan;
	ClientDataManager data;

	public Image[] warnings;
	
	private int bulletsNumber;
	private Image[] m_bullets;


	public RobotBuffGrid buffgrid;//机器人buff格子

	public Image offlineTip;//离线标识
	

	// Use this for initialization
	void Start ()
	{
		
		// Fixed icon count; UpdateBullets scales any magazine size onto these 25 icons.
		bulletsNumber = 25;
		
		updateTimeSpan = 0;

		data = ClientDataManager.Instance;

		InitBullets();

		buffgrid.InitId (data.rdata.robotID);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		updateTimeSpan += Time.deltaTime;
		
		if (updateTimeSpan > 0.1f) {
			DoUpdate();
		}
		
	}

	void UpdateOffline(){

		UpdateBullets (0, 0);

		curbullet.text = "0";
		fixbullet.text = "/ 0";
		Coolingtime.text = "";

		slid1.rectTransform.sizeDelta = Vector2.zero;
		slid2.rectTransform.sizeDelta = Vector2.zero;

		if (data.ClientTeamID == TEAM.RED) {
			avatar.sprite = SpriteManager.Get ("red_statusbar_avatar_empty");
		}
		
		if (data.ClientTeamID == TEAM.BLUE) {
			avatar.sprite = SpriteManager.Get ("blue_statusbar_avatar_empty");
		}

		// The offline avatar uses a larger size and offset; DoUpdate puts back 148x128 at the
		// origin once logged in.
		avatar.rectTransform.sizeDelta = new Vector2(180f, 152f);
		avatar.rectTransform.localPosition = new Vector3 (12f, 15f);

		offlineTip.gameObject.SetActive (false);

		warnings[0].gameObject.SetActive(false);
		warnings[1].gameObject.SetActive(false);
		warnings[2].gameObject.SetActive(false);
		warnings[3].gameObject.SetActive(false);

	}

	void InitBullets() {
		
		// Clones the bullet prefab under the bullets container, keeping its local layout because
		// worldPositionStays is false.
		m_bullets = new Image[bulletsNumber];
		
		for (int i = 0; i < bulletsNumber; i++) {
			
			GameObject b = Instantiate(bullet, bullets, false); 
			
			m_bullets[i] = b.GetComponent<Image>();
			
		}
		
	}
	
	void DoUpdate() {
		
		updateTimeSpan = 0f;


		if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS) {

			UpdateOffline ();
			return;
		}

		avatar.rectTransform.localPosition = Vector3.zero;
		avatar.rectTransform.sizeDelta = new Vector2 (148, 128);

		offlineTip.gameObject.SetActive (true);

		if (!data.rdata.robotStatus.connState) {

			offlineTip.sprite = SpriteManager.Get ("teammate_disconnect");

		} else {
			
			offlineTip.gameObject.SetActive (false);
		}
		
		// A warning count outside 0 to 4 leaves the markers as they were; inside it, the first
		// warningCredit markers are shown and the rest hidden, e.g. 2 shows markers 0 and 1.
		if (data.rdata.warningCredit >= 0 && data.rdata.warningCredit <= 4) {

			for(int i = 0; i < data.rdata.warningCredit;i++){

				if(!warnings[i].gameObject.activeSelf){
					warnings[i].gameObject.SetActive(true);
				}

			}

			for(int i = data.rdata.warningCredit; i < 4;i++){
				
				if(warnings[i].gameObject.activeSelf){
					warnings[i].gameObject.SetActive(false);
				}
				
			}

		}

		// Re-applied every tick so the buff grid follows a change of robot id.
		buffgrid.InitId (data.rdata.robotID);

		// Until both airplane records exist, only the avatar layout, tips, warnings and buffs are
		// drawn.
		if (data.redAirplaneStatus == null || data.blueAirplaneStatus == null) {
			return;
		}
		
		
		
		
		//是否显示受击Text
		if(data.GameProgressStatus == (int)eGameStatus.GAMING){
			if(!h.activeSelf)
				h.gameObject.SetActive(true);
		}else{
			if(h.activeSelf)
				h.gameObject.SetActive(false);
		}

		float curBullet = 0f;
		float fixBullet = 0f;
		float shootTime = 0f;
		float CoolingTimevalue = 0f;

		bool isFire = false;

		if (data.rdata.robotID == (int)ProtoDef.RobotID.ROBOT_ID_AIRPLANE) {

			isFire = data.redAirplaneStatus.isFire == 1;
			fixBullet = data.redAirplaneStatus.maxbullet;
			curBullet = data.redAirplaneStatus.curbullet;
			
			shootTime = data.redAirplaneStatus.curshoottime;

			CoolingTimevalue = data.redAirplaneStatus.cdleft;

			avatar.sprite = SpriteManager.Get ("red_airplane_statusbar_avatar");

		}

		if (data.rdata.robotID == (int)ProtoDef.RobotID.ROBOT_ID_BLUE_AIRPLANE) {

			isFire = data.blueAirplaneStatus.isFire == 1;
			fixBullet = data.blueAirplaneStatus.maxbullet;
			curBullet = data.blueAirplaneStatus.curbullet;
			
			shootTime = data.blueAirplaneStatus.curshoottime;

			CoolingTimevalue = data.blueAirplaneStatus.cdleft;

			avatar.sprite = SpriteManager.Get ("blue_airplane_statusbar_avatar");
			
		}

		curbullet.text =  "" + curBullet;
		fixbullet.text = "/ " + fixBullet;


		// Firing time takes precedence over cooldown; bars are at most 284 px wide, e.g. 15 s of
		// firing gives 142 px, 30 s of cooldown left gives (60-30)/60*284 = 142 px, and neither
		// shows a full cooldown bar.
		if (shootTime > 0f) {

			Coolingtime.text = string.Format("{0}s", (int)shootTime);

			slid1.rectTransform.sizeDelta = new Vector2((shootTime/30f)*284f, 28f);
			slid2.rectTransform.sizeDelta = new Vector2(0f, 0f);

		} else if(CoolingTimevalue > 0f){

			Coolingtime.text = string.Format("{0}s", (int)CoolingTimevalue);

			slid1.rectTransform.sizeDelta = new Vector2(0f, 0f);
			slid2.rectTransform.sizeDelta = new Vector2(((60f - CoolingTimevalue) / 60f) * 284,28f);

		}else{

			Coolingtime.text = "";
			slid1.rectTransform.sizeDelta = new Vector2(0f, 0f);
			slid2.rectTransform.sizeDelta = new Vector2(284, 28f);

		}

		// Icons stay empty unless the isFire flag is set, though the count text still shows.
		if (isFire) {
			UpdateBullets((int)curBullet, (int)fixBullet);
		}else{
			UpdateBullets(0, (int)fixBullet);
		}

	}

	//更新弹量状态  
	void  UpdateBullets(int cur, int max){

		// Clears every icon first so a falling count never leaves stale full icons.
		for (int j = 0; j < m_bullets.Length; j++) {
			m_bullets[j].fillAmount = 0f;  //fillAmount =0 默认0% 显示灰色图标
		}
		
		if (cur <= 0) {
			return;
		}

		//设置子弹图片的亮度
		float fillNumber = (float)cur / max * bulletsNumber;

		int number = (int) Math.Floor (fillNumber) ; //设置满图片亮度的数量

		float rest = fillNumber - number;   //设置最后的1个闪烁图片

		int i = 0;
		for (; i < number; i++) {
			if(i >= m_bullets.Length){
				break;
			}
			m_bullets[i].fillAmount = 1;  //满亮度    fillAmount = 1 显示彩色图标
		}

		if (i < m_bullets.Length) {
			m_bullets[i].fillAmount = rest;
		}

	}



	
}
