/*
 * Pulses every child Image: Start(int) sets how many one-second pulses run, Update fades each from
 * full alpha to clear while growing it toward 1.5x, and Stop or the final pulse hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class BaseRobotAnimation : MonoBehaviour {

    Image[] imgs ;
    float tickTiming;
    int m_count = 0;
    void Start () {
        m_count = 0;
        tickTiming = 1;
        imgs = GetComponentsInChildren<Image>();
        foreach (Image item in imgs)
        {
            item.color = Color.clear;
        }
	}
    void Update()
    {
        // Idle only when no pulses remain and the timer is at its reset value.
        if (m_count != 0 || tickTiming != 1 )
        {
            tickTiming -= Time.deltaTime;
            if (tickTiming <= 0)
            {
                m_count--;
                tickTiming = 1;
                // Timer was just reset, so this catches the end of the last pulse.
                if (m_count ==0 && tickTiming ==1)
                {
                    foreach (Image item in imgs)
                    {
                        item.color = Color.clear;
                    }
                    return;
                }
                foreach (Image item in imgs)
                {
                    item.color = Color.white;
                    item.rectTransform.localScale = Vector3.one;
                }
            }
            else
            {
                // Example: tickTiming 0.4 gives scale 1.3 and alpha 0.4.
                float scale = (1 - tickTiming) * 0.5f + 1;
                foreach (Image item in imgs)
                {
                    item.color = new Color(1, 1, 1, tickTiming);
                    item.rectTransform.localScale = new Vector3(scale, scale, scale);
                }
            }

        }
    }

    public void Start(int count)
    {
        m_count = count;

    }

    public void Stop()
    {
        m_count = 0;
        tickTiming = 1;
        // imgs is set only in Start(), so Stop may run before it.
        if (imgs != null)
        {
            foreach (Image item in imgs)
            {
                item.color = Color.clear;
            }
        }
    }
}
