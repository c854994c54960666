/*
 * Shows its Image for showTime seconds on each Show call, restarting the countdown if already
 * visible; Start hides it first, so Start must run before Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackedTipShow : MonoBehaviour {

	public float showTime;//显示提示的时间
	Image image;
	bool showing;
	float showTiming;

	// Use this for initialization
	void Start () {
	
		image = transform.GetComponent<Image> ();
		image.gameObject.SetActive (false);

	}
	
	// Update is called once per frame
	void Update () {
		
		if (showing) {

			showTiming -= Time.deltaTime;

			if(showTiming <= 0f){

				showTiming = 0f;
				showing = false;
				image.gameObject.SetActive(false);

			}
			
		}

	}

	public void Show(){
		showing = true;
		showTiming = showTime;
		image.gameObject.SetActive (true);
	}
	

}
