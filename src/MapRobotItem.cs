/*
 * Toggles a robot entry's selection on each button click, switching the background sprite between
 * a highlighted and a transparent one and keeping the state in isSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapRobotItem : MonoBehaviour {

    public Image mapSecletBG;
    public Button mapSecletBtn;
    public bool isSelected;

    // Use this for initialization
    void Start () {
        isSelected = false;
        mapSecletBtn.onClick.AddListener(OnRobotItemSelectd);
    }

    private void OnRobotItemSelectd()
    {
        if (!isSelected)
        {
            isSelected = true;
            mapSecletBG.sprite = SpriteManager.Get("Own side2");
        }
        else{
            isSelected = false;
            mapSecletBG.sprite = SpriteManager.Get("Transparent");        
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
