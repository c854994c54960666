/*
 * Removes its own game object 0.5 s after appearing; ResetTime restarts that countdown.
 */
using UnityEngine;

public class AttackedMask : MonoBehaviour {

	//播放遮罩
	//特效结束之后，自动删除

	float showTiming = 0.5f;

	void Start(){

		showTiming = 0.5f;

	}

	// Update is called once per frame
	void Update ()
	{

		showTiming -= Time.deltaTime;
		
		if (showTiming <= 0f) {
			showTiming = 0f;
			Destroy(this.gameObject);
		}

	}
	public void ResetTime(){
		showTiming = 0.5f;
	}
}
