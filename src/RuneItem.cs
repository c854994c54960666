/*
 * Fills a rune activation banner with the team name, team colour and effect texts for either the
 * big or the small rune.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneItem : MonoBehaviour
{
    public Image bg;
    public Text team;
    public Text tip1;
    public Text tip2;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void SetBigRune(int teamid){
        bg.sprite = SpriteManager.Get("rune_big_middle_blue_2");
        // Team id 0 shows red; any other value shows blue. Both teams get the same background
        // sprite.
        if(teamid == 0){
            team.text = "红方";
            team.color = new Color(218/255.0f, 65/255.0f, 61/255.0f);
            tip1.text = "激活大能量机关";
            tip2.text = "攻击力 x2 且获得 50% 防御";
        }else{
            team.text = "蓝方";
            team.color = new Color(31/255.0f,125/255.0f,255/255.0f);
            tip1.text = "激活大能量机关";
            tip2.text = "攻击力 x2 且获得 50% 防御";
        }
    }

    public void SetSmallRune(int teamid){
        bg.sprite = SpriteManager.Get("rune_small_middle_blue_2");
        // Same team rule as the big rune: 0 is red and anything else is blue.
        if(teamid == 0){
            team.text = "红方";
            team.color =  new Color(218/255.0f, 65/255.0f, 61/255.0f);
            tip1.text = "激活小能量机关";
            tip2.text = "攻击力 x1.5";
        }else{
            team.text = "蓝方";
            team.color =  new Color(31/255.0f,125/255.0f,255/255.0f);
            tip1.text = "激活小能量机关";
            tip2.text = "攻击力 x1.5";
        }
    }
}
