/*
 * Resizes an information panel's background and moves its tip to fit how many entries sit under
 * modules, rechecking about ten times a second. More entries give a taller background and a lower
 * tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class SundryItem : MonoBehaviour {

    public Image background;
    public GameObject modules;
    public GameObject tip;

    private float updateTimeSpan;

    /// <summary>
    /// Frame time accumulates until it passes 0.1 s; DoUpdate then runs and resets the counter.
    /// </summary>
    void Update () {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }
    }

    private void DoUpdate()
    {
        updateTimeSpan = 0;
        int childCount = modules.transform.childCount;

        // Thresholds run from largest down and each returns, so 6 children fall into the 5 branch:
        // height 665 and tip at y 35.
        if (childCount >= 9)
        {
            background.rectTransform.sizeDelta = new Vector2(400, 750);
            tip.transform.localPosition = new Vector3(0, -70);
            return;
        }
        if (childCount >= 7)
        {
            background.rectTransform.sizeDelta = new Vector2(400, 720);
            tip.transform.localPosition = new Vector3(0, -30);
            return;
        }
        if (childCount >= 5)
        {
            background.rectTransform.sizeDelta = new Vector2(400, 665);
            tip.transform.localPosition = new Vector3(0, +35);
            return;
        }
        if (childCount >= 3)
        {
            background.rectTransform.sizeDelta = new Vector2(400, 620);
            tip.transform.localPosition = new Vector3(0, +75);
            return;
        }
        background.rectTransform.sizeDelta = new Vector2(400, 585);
        tip.transform.localPosition = new Vector3(0, +110);

    }

}
