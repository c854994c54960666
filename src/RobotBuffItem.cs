/*
 * One buff icon that stores its ids and level, shows the remaining time as a rounded-up seconds
 * label and a radial ring fill, and shows or hides its whole GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RobotBuffItem : MonoBehaviour{

    public int id;
    public int tid;
    public int level;
    public Image bg;
    public Image circle;
    public Image icon;
    public Text cooldown;

    //剩余时间
    private float m_time;
    private float max_time;
    private bool visible = true;

    public void Init(int _id, int _tid, float _time, float _max_time, int _level, string sp){
        m_time   = _time;
        max_time = _max_time;
        level    = _level;
        id       = _id;
        tid      = _tid;
        icon.sprite = GetSprite(sp);
        // A max time of exactly -1 selects the cyan ring; any other value selects green.
        if(max_time != -1){
            circle.sprite = SpriteManager.Get("buff_2020_cirle_green");
        }
        else{
            circle.sprite = SpriteManager.Get("buff_2020_cirle_cyan");
        }
    }

    Sprite GetSprite(string sp)
    {
        return SpriteManager.Get(sp);
    }

    void Update()
    {
    }

    public void SetTime(float _time){
        m_time = _time;
        // Runs only when max time is positive. Example: 2.3 s left of 10 shows "3s" with fill
        // 0.23. Zero or negative remaining time gives fill 0.
        if(max_time > 0){
            cooldown.text = Math.Ceiling(m_time) + "s";    
            circle.fillAmount = m_time <= 0f ? 0f : m_time/max_time;
        }
    }

    public void SetMaxTime(float _maxtime){
        max_time = _maxtime;
    }

    public void SetLevel(int _level){
        level = _level;
    }

    public void SetVisible(bool _visible){
        // SetActive is skipped when the requested state equals the cached flag, which starts as
        // true.
        if(visible == _visible)
        {
            return;
        }
        visible = _visible;
        if (visible)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetDestroy(){
        GameObject.Destroy(gameObject);
    }
}
