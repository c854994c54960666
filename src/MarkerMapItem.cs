/*
 * Displays one map marker: SetIcon picks the icon sprite for a MarkMapMode, and the other two
 * setters write the marker's label and position text.
 */
using UnityEngine;
using UnityEngine.UI;


public class MarkerMapItem : MonoBehaviour
{
    public Image Icon;
    public Text IconTip;
    public Text Tip;

    private MarkMapMode curmode;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetIcon(MarkMapMode mode)
    {
        curmode = mode;

        if (MarkMapMode.Flag == mode)
        {
            Icon.sprite = SpriteManager.Get("ic_fpv_map_cursor_clump_1");
        }
        else if (MarkMapMode.A == mode)
        {
            Icon.sprite = SpriteManager.Get("ic_fpv_map_cursor_attack_1");
        }
        else if (MarkMapMode.B == mode)
        {
            Icon.sprite = SpriteManager.Get("ic_fpv_map_cursor_defense_1");
        }
        else if (MarkMapMode.I == mode)
        {
            Icon.sprite = SpriteManager.Get("ic_fpv_map_cursor_warning_1");
        }
        else if (MarkMapMode.Other == mode)
        {
            Icon.sprite = SpriteManager.Get("ic_fpv_map_cursor_custom_1");
        }
    }

    public void SetIconText(string tip)
    {
        IconTip.text = tip;
    }

    public void SetPositionText(string position)
    {
        Tip.text = position;
    }
}
