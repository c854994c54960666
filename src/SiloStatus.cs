/*
 * State objects for the dart silo panel; SiloItem creates one for the current gate state and calls
 * its DoUpdate each frame. The base keeps the owning SiloItem and the data singleton. Close,
 * Freeze and Running each set the status tag that SiloItem checks, and each frame they rewrite the
 * panel's title, key, info and loading elements. Only Close reads input: F opens the confirm
 * panel, N closes it and Y sends the open-gate command.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameDataDef;

public class SiloStatus {
    protected SiloItem parent;
    public SiloSatusType status;
    protected ClientDataManager data;
    public SiloStatus(SiloItem _parent)
    {
        parent = _parent;
        data = ClientDataManager.Instance;
    }

    public virtual void DoUpdate() { }

}

public class SiloStatus_Close : SiloStatus
{
    /// <summary>
    /// timecount and isYPressed form a 5 s lockout after Y sends the open command; isOverLimit
    /// keeps the limit message from being overwritten by the default title.
    /// </summary>
    public float timecount = 0;
    public bool isYPressed = false;
    public bool isOverLimit = false;
    public SiloStatus_Close(SiloItem _parent) : base(_parent) {
        status = SiloSatusType.Close;
    }

    public override void DoUpdate()
    {
        parent.key.SetActive(true);
        parent.keyLable.text = "F";
        parent.info.SetActive(false);
        parent.loading.SetActive(false);
        if(!isOverLimit)
            parent.title.text = LanguageManager.GetString("DartsPanel_OpenDartGate");

        // During the lockout no key is read; once more than 5 s of frame time has built up, the
        // lock clears and input resumes on the next frame.
        if (isYPressed)
        {
            timecount += Time.deltaTime;
            if (timecount > 5f)
            {
                timecount = 0f;
                isYPressed = false;
            }
            return;
        }
        if (!isYPressed)
        {
            // Every key here needs no animation running and the middle map hidden. F first checks
            // that the team's robotsData entry (8 for red, 108 for blue) is not sent off. It then
            // shows a limit message once opened_time_count is 2 or more, and otherwise starts the
            // spread.
            if (Input.GetKeyDown(KeyCode.F) && parent.siloAnimation == SiloAnimation.None && DataManager.Instance.isMiddleMapShow == false)
            {
                
                if (parent.data.ClientTeamID == TEAM.RED)
                {
                    if (data.robotsData[8].robotStatus.deathSubState != (uint)eDeathSubState.SENDOFF)
                    {
                        if (parent.silo.opened_time_count >= 2)
                        {
                            parent.title.text = "<color=#ff0000>发射次数超限</color>";
                            isOverLimit = true;
                        }
                        else
                        {
                            parent.siloAnimation = SiloAnimation.Spread;
                        }
                    }

                }
                if (parent.data.ClientTeamID == TEAM.BLUE)
                {
                    if (data.robotsData[108].robotStatus.deathSubState != (uint)eDeathSubState.SENDOFF)
                    {
                        if (parent.silo.opened_time_count >= 2)
                        {
                            parent.title.text = "<color=#ff0000>发射次数超限</color>";
                            isOverLimit = true;
                        }
                        else
                        {
                            parent.siloAnimation = SiloAnimation.Spread;
                        }
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.N) && parent.siloAnimation == SiloAnimation.None && DataManager.Instance.isMiddleMapShow == false)
            {
                parent.SetYesAndNoEnable(false);
                parent.siloAnimation = SiloAnimation.Shrink;
            }
            if (Input.GetKeyDown(KeyCode.Y) && parent.siloAnimation == SiloAnimation.None && DataManager.Instance.isMiddleMapShow == false)
            {
                // Y acts only once the panel is nearly fully expanded (height above 300 of its 310
                // maximum), so pressing it before or during the spread does nothing.
                if (parent.background.rectTransform.sizeDelta.y > 300)
                {
                    if (data.ClientTeamID == TEAM.RED)
                    {
                        if (data.robotsData[8].robotStatus.deathSubState != (uint)eDeathSubState.SENDOFF)
                        {
                            parent.ControlGate(0);
                            isYPressed = true;
                        }
                    }
                    else
                    {
                        if (data.robotsData[108].robotStatus.deathSubState != (uint)eDeathSubState.SENDOFF)
                        {
                            parent.ControlGate(0);
                            isYPressed = true;
                        }

                    }
                }
            }
        }
    }
}

public class SiloStatus_Freeze : SiloStatus
{
    public SiloStatus_Freeze(SiloItem _parent) : base(_parent) { status = SiloSatusType.Freeze; }
    public override void DoUpdate()
    {
        parent.SetPanelSmall();
        parent.key.SetActive(false);
        parent.info.SetActive(false);
		parent.loading.SetActive (false);
        parent.SetYesAndNoEnable(false);
        // The cooldown is cast to int before formatting, so any fraction is dropped.
        parent.title.text = string.Format("<size=60>{0}s</size>  "+ LanguageManager.GetString("DartPanel_DartStationCooling"), (int)data.siloData.silotDevStatus[data.ClientTeamID].silo_cooldown);
    }
}

public class SiloStatus_Running : SiloStatus
{
    public SiloStatus_Running(SiloItem _parent) : base(_parent) { status = SiloSatusType.Running; }
    public override void DoUpdate()
    {
        // Each frame forces the expanded size, hides the time and yes/no elements, and turns the
        // loading spinner on only if it is off.
        parent.SetPanelExpand();
        parent.key.SetActive(false);
        parent.info.SetActive(true);
        parent.time.SetActive(false);
        parent.SetYesAndNoEnable(false);
        if(!parent.loading.activeSelf)
        {
            parent.loading.SetActive(true);
        }
        parent.title.text = LanguageManager.GetString("Message_GateRunning");
    }
}
