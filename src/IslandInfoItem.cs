/*
 * Drives the island capture widget: a middle icon showing which side holds the island, plus red
 * and blue segmented energy bars with numeric totals. Update refreshes from
 * ClientDataManager.islandInfo once more than 0.1 s has accumulated, and DoUpdate resets that
 * timer, redraws the bars and icon, then hides or shows the three areas. OnIslandNofify,
 * registered in Start for the island notify protocol, posts messages and sets the animationing
 * flag. While the flag is set, Update counts down three seconds, and the bar and icon refreshes
 * keep their TransAlpha blinks running until it clears.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IslandInfoItem : MonoBehaviour
{
    public Image middle_bg;
    public Image middle_icon;

    public Text value_red;
    public Text value_blue;

    public Image[] redFixArr;
    public Image[] blueFixArr;

    /// <summary>
    /// Each segment image must carry a TransAlpha component, because Start caches one per index and
    /// UpdateEnergy calls into every cached entry.
    /// </summary>
    public Image[] redTempSlidArr;
    public Image[] blueTempSlidArr;

    private TransAlpha[] redTransAlphaArr;
    private TransAlpha[] blueTransAlphaArr;

    public GameObject leftArea;
    public GameObject middleArea;
    public GameObject rightArea;

    private TransAlpha redAlphaItem;
    private TransAlpha blueAlphaItem;
    private TransAlpha middleAlphaItem;

    private INotifier notifier;

    private float updateTimeSpan;
    private ClientDataManager data;

    /// <summary>
    /// Set by OnIslandNofify when a team gains the buff; cleared by Update once animationingTime
    /// runs out.
    /// </summary>
    private bool animationing;
    private float animationingTime;


    // Use this for initialization
    void Start()
    {
        this.updateTimeSpan = 0.0f;
        this.animationingTime = 3.0f;
        data = ClientDataManager.Instance;

        notifier = new Notifier(ThreadPool.MainLoop);

        redTransAlphaArr = new TransAlpha[redTempSlidArr.Length];
        blueTransAlphaArr = new TransAlpha[blueTempSlidArr.Length];

        middleAlphaItem = middle_icon.gameObject.GetComponent<TransAlpha>();

        notifier.AddEvent(ProtoDef.IslandNotify, OnIslandNofify);
        for (int i = 0; i < redTempSlidArr.Length; i++)
        {
            redTransAlphaArr[i] = redTempSlidArr[i].GetComponent<TransAlpha>();
        }

        for (int i = 0; i < blueTempSlidArr.Length; i++)
        {
            blueTransAlphaArr[i] = blueTempSlidArr[i].GetComponent<TransAlpha>();
        }
    }

    // Update is called once per frame
    void Update()
    {

        this.updateTimeSpan += Time.deltaTime;

        if (updateTimeSpan > 0.1f)  //100ms
        {
            DoUpdate();
        }

        if (animationing)
        {
            animationingTime -= Time.deltaTime;
            // When the countdown passes zero it is reset to three seconds, the flag is cleared and
            // a cooling message is shown; the next DoUpdate then stops the blinks.
            if (animationingTime < 0.0f)
            {
                animationingTime = 3.0f;
                animationing = false;
                MessageCenter.Show(LanguageManager.GetString("Message_GainPointEnterCooling"));
            }
        }
    }

    private void DoUpdate()
    {
        // Resetting here keeps refreshes to roughly one per 0.1 s.
        this.updateTimeSpan = 0.0f;
        UpdateEnergy();
        UpdateMiddleState();


        // The areas stay hidden while islandFreeze is non-zero, except during the blink phase,
        // which keeps them visible until it ends.
        if (data.islandInfo.islandFreeze != 0 && !animationing)
        {
            HideComponent();
        }
        else
        {
            ShowComponent();
        }
    }

    private void OnIslandNofify(RecvProtoEvent ev)
    {
        IslandNotify islandNotify = (IslandNotify)ev.proto;

        // An enable of 1 only reports that the buff is occupied; otherwise team picks the message:
        // the client's own team gives green pop-ups, any other non-zero team red ones, and both
        // start the blink phase.
        if (islandNotify.enable == 1)
        {
            MessageCenter.Show(LanguageManager.GetString("Message_IslandBuffOccupied"));
        }
        else
        {
            if (islandNotify.team == data.ClientTeamID)
            {
                animationing = true;
                MessageCenter.ShowGreenPop(LanguageManager.GetString("Message_GetIslandBuff"));
                MessageCenter.ShowMiddleGreen(LanguageManager.GetString("Message_GetIslandBuff"));
            }
            else if (islandNotify.team != 0)
            {
                animationing = true;
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_EnemyGetIslandBuff"));
                MessageCenter.ShowMiddleRed(LanguageManager.GetString("Message_EnemyGetIslandBuff"));
            }
        }

        // Team 0 hides the areas at once, but the next DoUpdate shows them again unless
        // islandFreeze is non-zero.
        if (islandNotify.team == 0)
        {
            HideComponent();
        }
    }

    private void HideComponent()
    {
        // Each area is toggled only when its state differs, so calling this on every refresh does
        // not repeat SetActive.
        if (leftArea.activeSelf)
        {
            leftArea.SetActive(false);
        }
        if (middleArea.activeSelf)
        {
            middleArea.SetActive(false);
        }
        if (rightArea.activeSelf)
        {
            rightArea.SetActive(false);
        }
    }

    private void ShowComponent()
    {
        if (!leftArea.activeSelf)
        {
            leftArea.SetActive(true);
        }
        if (!middleArea.activeSelf)
        {
            middleArea.SetActive(true);
        }
        if (!rightArea.activeSelf)
        {
            rightArea.SetActive(true);
        }
    }

    private void UpdateMiddleState()
    {
        // captureId 0 means neutral: the plain icon, or the self icon when the local robotID is
        // listed in robotsArr; 1 and 2 select red and blue, and any other value keeps the previous
        // sprite.
        if (data.islandInfo.captureId == 0)
        {
            middle_icon.sprite = SpriteManager.Get("island_icon");
            if (data.islandInfo.robotsArr != null)
            {
                for (int i = 0; i < data.islandInfo.robotsArr.Length; i++)
                {
                    if (data.islandInfo.robotsArr[i] == data.rdata.robotID)
                    {
                        middle_icon.sprite = SpriteManager.Get("island_icon_self");
                        break;
                    }
                }
            }
        }

        if (data.islandInfo.captureId == 1)
        {
            middle_icon.sprite = SpriteManager.Get("red_island_icon");
        }

        if (data.islandInfo.captureId == 2)
        {
            middle_icon.sprite = SpriteManager.Get("blue_island_icon");
        }

        // Starts the middle blink once when animationing begins and stops it at full alpha once
        // the flag clears.
        if (animationing)
        {
            if (!middleAlphaItem.IsRunning())
            {
                middleAlphaItem.StartByOne();
            }
        }
        if (middleAlphaItem.IsRunning())
        {
            if (!animationing)
            {
                middleAlphaItem.StopAndFull();
            }
        }
    }

    private void UpdateEnergy()
    {
        // A captured island shows a fixed 200 and full bars for the holder: SetNativeSize restores
        // every segment to its sprite size, undoing any earlier zeroing or partial width.
        if (data.islandInfo.captureId == 1)
        {
            value_red.text = "200";
            foreach (var img in redFixArr)
            {
                img.SetNativeSize();
            }
            foreach (var img in redTempSlidArr)
            {
                img.SetNativeSize();
            }

            if (animationing)
            {
                foreach (var item in redTransAlphaArr)
                {
                    if (!item.IsRunning())
                    {
                        item.StartByOne();
                    }
                }
            }
            else
            {
                foreach (var item in redTransAlphaArr)
                {
                    if (item.IsRunning())
                    {
                        item.StopAndFull();
                    }
                }
            }

        }

        if (data.islandInfo.captureId == 2)
        {
            value_blue.text = "200";
            foreach (var img in blueFixArr)
            {
                img.SetNativeSize();
            }
            foreach (var img in blueTempSlidArr)
            {
                img.SetNativeSize();
            }

            if (animationing)
            {
                foreach (var item in blueTransAlphaArr)
                {
                    if (!item.IsRunning())
                    {
                        item.StartByOne();
                    }
                }
            }
            else
            {
                foreach (var item in blueTransAlphaArr)
                {
                    if (item.IsRunning())
                    {
                        item.StopAndFull();
                    }
                }
            }

        }

        // For a neutral island the bars are rebuilt on each refresh: all segments are collapsed to
        // zero size and blinks stopped, then UpdateSlid grows the ones the current energy covers.
        if (data.islandInfo.captureId == 0)
        {
            foreach (var img in redFixArr)
            {
                img.rectTransform.sizeDelta = Vector2.zero;
            }
            foreach (var img in blueFixArr)
            {
                img.rectTransform.sizeDelta = Vector2.zero;
            }
            foreach (var img in redTempSlidArr)
            {
                img.rectTransform.sizeDelta = Vector2.zero;
            }
            foreach (var img in blueTempSlidArr)
            {
                img.rectTransform.sizeDelta = Vector2.zero;
            }

            foreach (var item in redTransAlphaArr)
            {
                if (item.IsRunning())
                {
                    item.StopAndFull();
                }
            }
            foreach (var item in blueTransAlphaArr)
            {
                if (item.IsRunning())
                {
                    item.StopAndFull();
                }
            }

            {
                // Current energy is the temporary plus the cached energy; at zero or below
                // UpdateSlid is skipped, so the bar stays empty, and the text shows the value
                // truncated to an int.
                float red_cur = data.islandInfo.red_tempEnergy + data.islandInfo.red_cacheEnergy;
                float blue_cur = data.islandInfo.blue_tempEnergy + data.islandInfo.blue_cacheEnergy;

                if (red_cur > 0.0f)
                {
                    UpdateSlid(red_cur, redTempSlidArr, redFixArr);
                }

                if (blue_cur > 0.0f)
                {
                    UpdateSlid(blue_cur, blueTempSlidArr, blueFixArr);
                }
                value_red.text = ((int)red_cur).ToString();
                value_blue.text = ((int)blue_cur).ToString();
            }


        }
    }

    /// <summary>
    /// Maps energy onto four segments of 50 each: for 130, tempvalue is 2.6, so segments 0 and 1
    /// get full size in both arrays, and segment 2 of tempArr gets native size with its width
    /// scaled to 0.6, while its fixArr image keeps the zero size set by the caller. The length
    /// checks keep indexes inside the arrays when count exceeds them, as 200 or more gives count 4.
    /// </summary>
    private void UpdateSlid(float curEnergy, Image[] tempArr, Image[] fixArr)
    {
        float tempvalue = ((curEnergy / 200.0f) * 4);

        int count = (int)Math.Floor(tempvalue);

        float rest = tempvalue - count;

        int i = 0;
        for (; i < count; i++)
        {
            if (i < fixArr.Length)
            {
                fixArr[i].SetNativeSize();
            }
            if (i < tempArr.Length)
            {
                tempArr[i].SetNativeSize();
            }
        }

        if (i < tempArr.Length)
        {
            tempArr[i].SetNativeSize();
            Vector2 size = tempArr[i].rectTransform.sizeDelta;
            size.x = rest * size.x;
            tempArr[i].rectTransform.sizeDelta = size;
        }
    }
}
