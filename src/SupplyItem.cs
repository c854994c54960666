/*
 * Turns the synced status of the client team's two supply gates into one display effect code per
 * gate, which the middle widget shows. Each frame SupplyItem polls ClientDataManager and picks
 * gates 1 and 2 for team 0, or 3 and 4 for team 1. It assigns each gate's SupplySync to a
 * SupplyDataItem, whose Supply setter recomputes the effect at once. Loss of login overrides both
 * gates with the offline code. The panel also frees the cursor while enabled.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Holds one gate's sync data plus the derived effect, isSelf and robotOn; effect persists between
/// updates, which the offline and forced-reload codes rely on.
/// </summary>
public class SupplyDataItem {

    public byte effect = 0;
    public bool isSelf = false;
    public bool robotOn = false;

    private SupplySync supply;
    public SupplySync Supply {
        get {
            return supply;
        }
        // Every assignment reruns SwitchUIEffect, even when the same object comes back each frame,
        // so effect tracks the latest sync.
        set {
            supply = value;
            SwitchUIEffect();
        }
    }

    public SupplyDataItem() {
        supply = new SupplySync();
    }

    /// <summary>
    /// Unlike the setter, this leaves effect at None until Supply is first assigned.
    /// </summary>
    public SupplyDataItem(SupplySync _data) {
        supply = _data;
    }

    private void SwitchUIEffect() {
        // While offline the effect is frozen; SupplyItem.Update resets it to None once login
        // returns.
        if (effect == SupplyUIEffect.ClientOfflineEffect) {
            return;
        }   
        CheckRobotInSupply();
        // A freed gate shows FreedEffect if this robot is on it and OccupyEffect otherwise.
        if (supply.state == SupplyStateDef.Freed) {
            if (isSelf) {
                effect = SupplyUIEffect.FreedEffect;
            }
            else {
                effect = SupplyUIEffect.OccupyEffect;
            }
        }
        else {
            // Gates 1 and 2 are checked against team 0's stock and gates 3 and 4 against team 1's.
            // Empty boxes take precedence over quota, and quota over fewer than 50 coins. Any hit
            // ends the evaluation.
            if (supply.supplyId == 1 || supply.supplyId == 2) {
                if(supply.readyBox < 1) {
                    effect = SupplyUIEffect.BulletEmptyEffect;
                    return;
                } else if (ClientDataManager.Instance.teamInfos[0].SmallBulletQuotaNum <= 0) {
                    effect = SupplyUIEffect.ReachTheUpperLimit;
                    return;
                }
                else if (ClientDataManager.Instance.teamInfos[0].coinNum < 50) {
                    effect = SupplyUIEffect.CoinNotEnough;
                    return;
                }
            }
            else if (supply.supplyId == 3 || supply.supplyId == 4) {
                if (supply.readyBox < 1) {
                    effect = SupplyUIEffect.BulletEmptyEffect;
                    return;
                } else if (ClientDataManager.Instance.teamInfos[1].SmallBulletQuotaNum <= 0) {
                    effect = SupplyUIEffect.ReachTheUpperLimit;
                    return;
                }
                else if (ClientDataManager.Instance.teamInfos[1].coinNum < 50) {
                    effect = SupplyUIEffect.CoinNotEnough;
                    return;
                }
            }
            if (supply.state == SupplyStateDef.Idle) {
                if (robotOn) {
                    if (isSelf) {
                        effect = SupplyUIEffect.NormalEffect;
                    }
                    else {
                        effect = SupplyUIEffect.OccupyEffect;
                    }
                }
                else {
                    // With no robot on the gate, an InCompelEffect already set is kept; otherwise
                    // the gate shows OutCompelEffect.
                    if (effect != SupplyUIEffect.InCompelEffect) {
                        effect = SupplyUIEffect.OutCompelEffect;
                    }
                }
            }
            else {
                // Reload, Uninit or any other non-Idle state is shown as an error.
                effect = SupplyUIEffect.ErrorWithNotIdie;
            }
        }
    }

    /// <summary>
    /// Skips zero slots. Slots [0, 7, 5] give robotOn true, with isSelf true if the own robot id is
    /// 5 and false if it is 9; finding the own id ends the scan.
    /// </summary>
    private void CheckRobotInSupply() {
        isSelf = false;
        robotOn = false;
        if (supply == null) {
            return;
        }
        if (supply.rfid_robotIdArr == null) {
            return;
        }
        for (int i = 0; i < supply.rfid_robotIdArr.Length; ++i) {
            if (supply.rfid_robotIdArr[i] != 0) {
                if (supply.rfid_robotIdArr[i] == ClientDataManager.Instance.rdata.robotID) {
                    isSelf = true;
                    robotOn = true;
                    return;
                }
                else {
                    isSelf = false;
                    robotOn = true;
                }
            }
        }
    }



}

/// <summary>
/// Owns both gate data items and the team's purchasable ammo count, and passes itself to the middle
/// and gate widgets through InitParent.
/// </summary>
public class SupplyItem : MonoBehaviour
{

    public Color redColor;
    public Color greenColor;
    public Color yellowColor;

    public Text leftLabel, rightLabel, label;

    public SupplyMiddle middleWidget;
    public SupplyUIItem leftUI, rightUI;

    [HideInInspector]
    public SupplyDataItem leftData, rightData;

    INotifier notifier = null;

    [HideInInspector]
    public int leftIndex = 0;
    [HideInInspector]
    public int rightIndex = 0;
    [HideInInspector]
    public int allBullets = 0;

    private float updateTimeSpan;
    ClientDataManager data;

    /// <summary>
    /// The data items are created before the widgets get their parent, because SupplyMiddle.Update
    /// reads leftData and rightData from it.
    /// </summary>
    private void Start()
    {
        data = ClientDataManager.Instance;
        leftData = new SupplyDataItem();
        rightData = new SupplyDataItem();
        notifier = new Notifier(ThreadPool.MainLoop);
        label.text = LanguageManager.GetString("ReloadingPanel_Total") ;
        leftLabel.text = LanguageManager.GetString("ReloadingPanel_LeftGate");
        rightLabel.text = LanguageManager.GetString("ReloadingPanel_RightGate");
        middleWidget.InitParent(this);
        leftUI.InitParent(this);
        rightUI.InitParent(this);
    }

    private void Update()
    {

        // Keeps the cursor unlocked and visible while this panel is active; OnDisable locks it
        // again.
        if (Cursor.lockState != CursorLockMode.None)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        // When not logged in, both gates show the offline code and polling is skipped for that
        // frame.
        if (data.LoginStatus != (int)LoginStatus.Login)
        {
            leftData.effect = SupplyUIEffect.ClientOfflineEffect;
            rightData.effect = SupplyUIEffect.ClientOfflineEffect;
            return;
        }
        else {
            if (leftData.effect == SupplyUIEffect.ClientOfflineEffect) {
                leftData.effect = SupplyUIEffect.None;
            }
            if (rightData.effect == SupplyUIEffect.ClientOfflineEffect) {
                rightData.effect = SupplyUIEffect.None;
            }
        }
        // Any other team id keeps the previous indices, which are 0 on a fresh component.
        if (data.ClientTeamID == TEAM.RED)
        {
            leftIndex = 1;
            rightIndex = 2;
        }
        if (data.ClientTeamID == TEAM.BLUE)
        {
            leftIndex = 3;
            rightIndex = 4;
        }

        UpdateData();
    }

    /// <summary>
    /// Resetting non-offline effects drops a kept InCompelEffect, so the panel starts fresh when it
    /// opens again.
    /// </summary>
    private void OnDisable()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        if (leftData != null && rightData != null) {
            if (leftData.effect != SupplyUIEffect.ClientOfflineEffect) {
                leftData.effect = SupplyUIEffect.None;
            }
            if (rightData.effect != SupplyUIEffect.ClientOfflineEffect) {
                rightData.effect = SupplyUIEffect.None;
            }
        }
    }

    /// <summary>
    /// Reads the gates chosen in Update, plus this team's SmallBulletCanBuyNum, which the middle
    /// widget displays.
    /// </summary>
    private void UpdateData() {
        leftData.Supply = data.supplyStatus[leftIndex];
        rightData.Supply = data.supplyStatus[rightIndex];
        if (data.ClientTeamID == TEAM.RED) {
            allBullets = data.teamInfos[0].SmallBulletCanBuyNum;
        }
        else if (data.ClientTeamID == TEAM.BLUE) {
            allBullets = data.teamInfos[1].SmallBulletCanBuyNum;
        }
    }

    void ClientOffline(string msg)
    {
        middleWidget.SetMiddleMessage(msg);
    }

    /// <summary>
    /// OnEnable can run before Start, so data is fetched here for the log line.
    /// </summary>
    void OnEnable()
    {
        if (data == null)
        {
            data = ClientDataManager.Instance;
        }

        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("TeamID:{0} RobotID:{1}", data.ClientTeamID, data.rdata.robotID));
    }

}
