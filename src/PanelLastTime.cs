/*
 * After latetime seconds, either destroys its GameObject or, when autoDestroy is off, sets a flag
 * that CanbeDestroy reports.
 */
using UnityEngine;
using UnityEngine.UI;

class PanelLastTime : MonoBehaviour
{
    public bool autoDestroy;
    public float latetime;
    private float updateTimeSpan;
    private bool canDestroy;
    void Start()
    {
        updateTimeSpan = 0f;
        canDestroy = false;
    }

    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan >= latetime)
        {
            if (autoDestroy)
            {
                Destroy(gameObject);
            }
            else
            {
                canDestroy = true;
            }
        }
    }

    public bool CanbeDestroy()
    {
        return canDestroy;
    }
}
