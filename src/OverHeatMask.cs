/*
 * Flashes an overheat overlay when either small or big barrel heat exceeds its limit, and hides it
 * when both drop back. A bool flag makes the play and stop calls happen once per transition rather
 * than every frame. All four elements start fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OverHeatMask : MonoBehaviour
{
    public Image imgOverHeatMask;
    public Image imageTest;
    public Text textTop;
    public Text textDown;

    private ClientDataManager dataMgr;
    private bool bOverHeat;


    void Start()
    {
        imgOverHeatMask.color = new Color(1, 1, 1, 0);
        imageTest.color = new Color(1, 1, 1, 0);

        textTop.color = new Color(1, 1, 1, 0);
        textDown.color = new Color(1, 1, 1, 0);

        dataMgr = ClientDataManager.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        // The small heat check comes first. The big heat check runs only when small heat is within
        // its limit, and either one starting the effect sets the same flag.
        if (dataMgr.rdata.smallCurHeat > dataMgr.rdata.smallFixHeat)
        {
            if (!bOverHeat)
            {
                bOverHeat = true;
                PlayEffect();
            }
            
        }
        else if (dataMgr.rdata.bigCurHeat > dataMgr.rdata.bigFixHeat)
        {
            if (!bOverHeat)
            {
                bOverHeat = true;
                PlayEffect();
            }

        }
        else
        {
            if(bOverHeat)
            {
                bOverHeat = false;
                StopEffect();
            }
        }
    }

    /// <summary>
    /// All four elements become opaque, then DOTween fades only the mask image to transparent over
    /// one second. The other three stay visible until StopEffect runs.
    /// </summary>
    public void PlayEffect()
    {
        imgOverHeatMask.color = new Color(1, 1, 1, 1);
        imageTest.color = new Color(1, 1, 1, 1);

        textTop.color = new Color(1, 1, 1, 1);
        textDown.color = new Color(1, 1, 1, 1);

        imgOverHeatMask.DOFade(0, 1f);
    }

    public void StopEffect()
    {
        imgOverHeatMask.color = new Color(1, 1, 1, 0);
        imageTest.color = new Color(1, 1, 1, 0);

        textTop.color = new Color(1, 1, 1, 0);
        textDown.color = new Color(1, 1, 1, 0);
    }
}
