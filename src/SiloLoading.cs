/*
 * Animates a loading image by ping-ponging its fillAmount: it starts full and changes by speed
 * each frame. At each end it flips fillClockwise, which both reverses the fill direction and
 * selects whether the next frames add or subtract. With speed 0.02 one sweep takes about 50
 * frames, independent of frame time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GameDataDef;

public class SiloLoading : MonoBehaviour {
    public float speed;
    public Image loader;
	void Start () {
        loader.fillAmount = 1;
	}
	
	void Update () {

        if (loader.fillClockwise)
        {
            loader.fillAmount += speed;
            if (loader.fillAmount >= 1f)
            {
                loader.fillClockwise = false;
            }
        }
        else
        {
            loader.fillAmount -= speed;
            if(loader.fillAmount <= 0)
            {
                loader.fillClockwise = true;
            }
        }
    }
}
