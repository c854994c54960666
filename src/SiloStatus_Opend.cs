/*
 * Drives the silo panel while the dart gate is fully open. Each DoUpdate call fills in the panel,
 * shows the countdown and the speed warning, watches the team's missile count to announce
 * launches, and sends a fire request when L is pressed. The constructor announces the open gate in
 * the team's colour, but only while the game is in competition. It also records the starting
 * missile count that later updates compare against.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiloStatus_Opend : SiloStatus
{
    private int missileCount;
    public SiloStatus_Opend(SiloItem _parent) : base(_parent)
    {
        status = SiloSatusType.Opend;
        parent.speed.color = Color.white;

        // Baseline count; DoUpdate treats any later change in this value as a dart launch.
        missileCount = this.data.siloData.silotDevStatus[this.data.ClientTeamID].missileCount;
        if (this.data.GameProgressStatus == (int)GAME_PROCESS_FLAG.SCHEDULE_AT_COMPETITING) {
            if (parent.data.ClientTeamID == TEAM.RED) {
                MessageCenter.ShowMiddleRed(LanguageManager.GetString("Message_SiloGateFullyOpened"));
            } else {
                MessageCenter.ShowMiddleBlue(LanguageManager.GetString("Message_SiloGateFullyOpened"));
            }
        }
    }
    public override void DoUpdate()
    {
        parent.SetPanelExpand();
        parent.keyLable.text = "L";
        parent.key.SetActive(true);
        parent.time.SetActive(true);
        parent.info.SetActive(true);
        parent.SetYesAndNoEnable(false);
        parent.loading.SetActive(false);
        parent.title.text = LanguageManager.GetString("DartsPanel_FireDart");
        // Rounded up, so a countdown of 4.2 shows as 5.
        parent.validTiming.text = $"{(int)Mathf.Ceil(data.siloData.silotDevStatus[data.ClientTeamID].countdown_time)}";
        // Only the constructor sets the colour back to white, so once the speed passes 180 the
        // label stays red for the rest of this state.
        if (data.siloData.silotDevStatus[data.ClientTeamID].speed > 180) {
            parent.speed.color = Color.red;
        }
        // The launch message is chosen by the speed label's colour, so a launch after the speed
        // went over 180 is reported as invalid.
        if (this.missileCount != this.data.siloData.silotDevStatus[data.ClientTeamID].missileCount) {
            this.missileCount = this.data.siloData.silotDevStatus[data.ClientTeamID].missileCount;
            if (parent.speed.color == Color.red) {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_DartLaunchingInvalid"));
            } else {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_DartLaunched"));
            }
        }
        if (Input.GetKeyDown(KeyCode.L)) {
            // Control code 0 carries the target ID taken from siloBottom.
            byte[] msg = ProtoManager.StructToBytes(new SiloCtrlReq {
                teamid = ClientDataManager.Instance.ClientTeamID,
                controlCode = 0,
                target = (byte)parent.siloBottom.targetId
            });
            UINetManager.Instance.SendProto(ProtoDef.SiloCtrlReq, msg);
        }
    }
}
