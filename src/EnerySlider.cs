/*
 * Shows the robot's power and buffered energy each frame from ClientDataManager.Instance.rdata:
 * current power as watts text, and the buffer as joules text plus a filled image. Engineers get a
 * full white bar and no buffer update. For other robot types, UpdateSlider picks the fill ratio
 * and colour from the two buffer thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnerySlider : MonoBehaviour
{
    public Image imgSlider;
    public Text txt_enery;
    public Text txt_cache;

    ClientDataManager m_data;
    public Color red;
	public Color green = new Color(0.534f, 1f, 0.153f, 1f);

    float m_energy;
    float m_power;

    float cachePowerRecoverableThreshold;
    float cachePowerUnrecoverableThreshold;

    void Start()
    {
        m_energy = 0.1f;
        m_data = ClientDataManager.Instance;
        
    }
	
	// Update is called once per frame
	void Update () {

        // The power text is rewritten only when the value changes.
        if (m_power != m_data.rdata.curPower)
        {
            m_power = m_data.rdata.curPower;
            txt_enery.text = string.Format( "{0:F}W", m_power );
        }
        
        if (m_data.rdata.robotType == ROBOT_TYPE.ENGINEER) {
            imgSlider.color = Color.white;
            txt_enery.color = Color.white;
            imgSlider.fillAmount =  1f;
            return;
        }

        m_energy = m_data.rdata.cachePower;
        // Copied from rdata every frame, before UpdateSlider reads them.
        cachePowerRecoverableThreshold = m_data.rdata.fixCachePowerRecoverableThreshold;
        cachePowerUnrecoverableThreshold = m_data.rdata.fixCachePowerUnrecoverableThreshold;
        
        txt_cache.text = string.Format("{0:F}J", m_energy);
        UpdateSlider();
	}

    /// <summary>
    /// A non-positive unrecoverable threshold turns both white and leaves the fill as it was. Above
    /// the recoverable threshold, the fill is energy over the unrecoverable threshold, in green: 45
    /// of 60 gives 0.75. At or below it, the fill is energy over the recoverable threshold: with a
    /// threshold of 30, 25 J gives 0.83 and stays white, while 20 J gives 0.67 and turns red.
    /// </summary>
    void UpdateSlider()
    {
        if(cachePowerUnrecoverableThreshold <= 0) {
            imgSlider.color = Color.white;
            txt_cache.color = Color.white;
            return;
        }

        if (m_energy > cachePowerRecoverableThreshold) // 能量回充区
        {
            imgSlider.fillAmount = m_energy / cachePowerUnrecoverableThreshold;
            imgSlider.color = green;
            txt_cache.color = green;
            Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "1 power:“{0}” cache:“{1}”" +
                " fixCachePowerRecoverableThreshold:“{2}” fixCachePowerUnrecoverableThreshold:“{3}”" +
                " 百分比:“{4}”", 
                m_data.rdata.curPower, m_data.rdata.cachePower,
                m_data.rdata.fixCachePowerRecoverableThreshold, m_data.rdata.fixCachePowerUnrecoverableThreshold,
                m_energy / cachePowerUnrecoverableThreshold);
        }
        else if (m_energy <= cachePowerRecoverableThreshold)            // 能量警报区
        {
            imgSlider.fillAmount = m_energy / cachePowerRecoverableThreshold;
            Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "2 power:“{0}” cache:“{1}”" +
                " fixCachePowerRecoverableThreshold:“{2}” fixCachePowerUnrecoverableThreshold:“{3}”" +
                " 百分比:“{4}”",
                m_data.rdata.curPower, m_data.rdata.cachePower,
                m_data.rdata.fixCachePowerRecoverableThreshold, m_data.rdata.fixCachePowerUnrecoverableThreshold,
                m_energy / cachePowerRecoverableThreshold);
            // Above 80% of the recoverable threshold the bar stays white; at or below that it
            // takes the public red colour.
            if( imgSlider.fillAmount > 0.8f)
            {
                imgSlider.color = Color.white;
                txt_cache.color = Color.white;
            }
            else
            {
                imgSlider.color = red;
                txt_cache.color = red;
            }
            
        }


    }


}
