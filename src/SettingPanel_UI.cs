/*
 * Drives a settings panel. Start caches ClientDataManager, sets three colours and wires every
 * button to a handler. Update then refreshes the crosshair label, the control label and the port
 * indicator about every 0.1 s. Two pop-up choosers, one for crosshair show/hide and one for
 * control type, are opened by their own buttons, and opening one closes the other. Choosing an
 * option writes setGunSight or setControlType on the shared data object and closes the chooser. A
 * separate canvas found by name can be hidden, shown or cleared, and its handlers only log if that
 * canvas was not found.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel_UI : MonoBehaviour {

	public Text corssLabel;
	public Text controlLabel;

	public Button btn_hid;
	public Button btn_clear;
	public Button btn_transCross;
	public Button btn_transControlType;

	public GameObject transCorssObj;
	public GameObject transControlTypeObj;

	public Button btn_showCorss;
	public Button btn_hideCorss;
	public Button btn_showControl;
	public Button btn_hideControl;

	public Image showChecked;
	public Image ControlPort;
	public Image hideChecked;

	public Image showControlChecked;
	public Image hideControlChecked;

	public Text showText;
	public Text hideText;
	public Text showControlText;
	public Text hideControlText;

	private GameObject customUIObj;
	private Color checkedColor;
	private Color red;
	private Color green;

	private float updateTimeSpan = 0;
	private  ClientDataManager data;
	void Start () {
		data = ClientDataManager.Instance;
		checkedColor = new Color (0, 0.86f, 1, 1);
		green = new Color (0.54f, 0.9f, 0.615f, 1);
		red = new Color (0.69f, 0.24f, 0.23f, 1);
		btn_hid.onClick.AddListener (OnHideCustomUI);
		btn_clear.onClick.AddListener (OnClearCustomUI);
		btn_transCross.onClick.AddListener (OnShowTransCrossObj);
		btn_transControlType.onClick.AddListener(OnShowTransControlTypeObj);
		btn_showCorss.onClick.AddListener (OnShowCorss);
		btn_hideCorss.onClick.AddListener (OnHideCorss);

		btn_showControl.onClick.AddListener(OnShowControl);
		btn_hideControl.onClick.AddListener(OnHideControl);

		// Looked up once here; if the canvas is created later or has another name, customUIObj
		// stays null and the hide and clear buttons only log.
		customUIObj = GameObject.Find ("CustomUICanvas");

	}


	void Update () {
		updateTimeSpan += Time.deltaTime;
		// The timer is reset inside DoUpdate, so at 60 fps (about 0.0167 s per frame) the refresh
		// runs roughly every sixth or seventh frame.
		if (updateTimeSpan > 0.1f) {
			DoUpdate ();
		}
	}

	private void DoUpdate () {
		updateTimeSpan = 0;
		if (data.setGunSight) {
			corssLabel.text = LanguageManager.GetString ("SitePanel_Display");
		} else {
			corssLabel.text = LanguageManager.GetString ("SitePanel_Hide");
		}
		controlLabel.text = LanguageManager.GetString ("Noun_RC") + "+" + LanguageManager.GetString ("Module_VTM");

		// Green when the control port reports a connection and red otherwise, rechecked on every
		// refresh.
		if (CCSPortManager.Instance.IsConnected) {
			ControlPort.color = green;
		} else {
			ControlPort.color = red;
		}
	}

    /// <summary>
    /// Closing both choosers here means the panel always reopens with neither pop-up showing.
    /// </summary>
    private void OnDisable() {
		transCorssObj.SetActive (false);
		transControlTypeObj.SetActive (false);
	}

	private void OnHideCustomUI () {
		if (customUIObj == null) {
			Debuger.Log (DebugLogEnum.GAMESERVICE, "Not Find CustomUI Canvas");
			return;
		}

		if (customUIObj.activeSelf) {
			customUIObj.SetActive (false);
			// The button text names the action the next click will perform: after hiding it offers
			// display, and after showing it offers hide.
			btn_hid.GetComponentInChildren<Text> ().text = LanguageManager.GetString ("SitePanel_Display");
		} else {
			customUIObj.SetActive (true);
			btn_hid.GetComponentInChildren<Text> ().text = LanguageManager.GetString ("SitePanel_Hide");
		}
	}

	private void OnClearCustomUI () {
		if (customUIObj == null) {
			Debuger.Log (DebugLogEnum.GAMESERVICE, "Not Find CustomUI Canvas");
			return;
		}

		// A raw record whose only set field is the CLEAN operation type; the second argument to
		// DrawCustomUI is passed as null.
		CustomUIRawData clearAll = new CustomUIRawData ();
		clearAll.operate_type = (byte)UIOperateTypeE.CLEAN;
        customUIObj.GetComponent<CustomUICtl>().DrawCustomUI (clearAll, null);
	}

	private void OnShowCorss () {
		data.setGunSight = true;
		transCorssObj.SetActive (false);
	}

	private void OnHideCorss () {
		data.setGunSight = false;
		transCorssObj.SetActive (false);
	}

	/// <summary>
	/// Both options are first reset to white and unchecked, then only the one matching the current
	/// setGunSight is highlighted, so exactly one appears selected.
	/// </summary>
	private void OnShowTransCrossObj () {
		transCorssObj.SetActive (true);
		transControlTypeObj.SetActive (false);
		showText.color = Color.white;
		hideText.color = Color.white;
		showChecked.gameObject.SetActive (false);
		hideChecked.gameObject.SetActive (false);
		if (data.setGunSight) {
			showText.color = checkedColor;
			showChecked.gameObject.SetActive (true);
			
		} else {
			hideText.color = checkedColor;
			hideChecked.gameObject.SetActive (true);
		}
	}

	private void OnShowControl(){
		data.setControlType = true;
		transControlTypeObj.SetActive (false);
	}

	private void OnHideControl(){
		data.setControlType = false;
		transControlTypeObj.SetActive (false);
	}


	/// <summary>
	/// Same reset-then-highlight pattern as the crosshair chooser, keyed on setControlType.
	/// </summary>
	private void OnShowTransControlTypeObj(){
		transControlTypeObj.SetActive (true);
		transCorssObj.SetActive (false);
		showControlText.color = Color.white;
		hideControlText.color = Color.white;
		showControlChecked.gameObject.SetActive (false);
		hideControlChecked.gameObject.SetActive (false);
		if (data.setControlType) {
			showControlText.color = checkedColor;
			showControlChecked.gameObject.SetActive (true);
		} else {
			hideControlText.color = checkedColor;
			hideControlChecked.gameObject.SetActive (true);
		}
	}


}
