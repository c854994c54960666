/*
 * Every frame, disables this item's Toggle and greys its label when the label equals one of three
 * localized mode names or the robot's HP is zero or less, and enables it in white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拨杆模式选择弹出窗口Item脚本
/// </summary>
public class DropDownItem : MonoBehaviour
{
    public Text label;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The three mode entries stay disabled whatever the HP, and the match uses the current
        // localized text.
        if(label.text == LanguageManager.GetString("SitePanel_Autochassis") || label.text == LanguageManager.GetString("SitePanel_Automaticmode")
        || label.text == LanguageManager.GetString("SitePanel_Balanchassis"))
        {
            this.GetComponent<Toggle>().interactable = false;
            this.label.color = Color.gray;
        }
        else if(ClientDataManager.Instance.rdata.curHP <= 0)
        {
            this.GetComponent<Toggle>().interactable = false;
            this.label.color = Color.gray;
        }
        else{
            this.GetComponent<Toggle>().interactable = true;
            this.label.color = Color.white;
        }
    }
}
