/*
 * Bottom strip of the dart silo panel that lets the J key switch the dart target between 0, shown
 * as the outpost, and 1, shown as the base. Each press flips targetId, sends a SiloCtrlReq with
 * control code 0x01 and the new target, and dims the strip for one second. While that timer runs,
 * further presses are ignored. When it reaches zero, Enable restores full opacity and the normal
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiloBottom : MonoBehaviour {

    public Text j;
    public Text label1;
    public Image icon;
    public Text label2;

    public Text target;
    private float freezeTiming = 0;
    private string targetLabel;

    /// <summary>
    /// Public so the starting target can be set in the inspector; the target label is rebuilt from
    /// it every frame.
    /// </summary>
    public int targetId = 0;

    // Update is called once per frame
    void Update () {
        target.text = (targetId == 0) ? LanguageManager.GetString("Robot_Outpost") : LanguageManager.GetString("Robot_Base");
        if (Input.GetKeyDown(KeyCode.J))
        {
            // This return also skips the countdown below for that frame.
            if (freezeTiming != 0)
                return;
            freezeTiming = 1;
            Disable();
            if (targetId == 0)
            {
                targetId = 1;
            }
            else
            {
                targetId = 0;
            }
            // The request carries the value after flipping, so starting from 0 the first press
            // requests 1.
            var req = new SiloCtrlReq() { teamid = ClientDataManager.Instance.ClientTeamID, controlCode = 0x01, target = (byte)targetId };
            byte[] bytes = ProtoManager.StructToBytes(req);
            UINetManager.Instance.SendProto(ProtoDef.SiloCtrlReq, bytes);
        }
        // Counts down in frame time: starting at 1, at 60 fps it reaches zero after about 60
        // frames.
        if (freezeTiming > 0)
        {
            freezeTiming -= Time.deltaTime;
            if (freezeTiming <= 0)
            {
                freezeTiming = 0;
                Enable();
            }
        }
    }

    
    /// <summary>
    /// Alpha 0.5 on all five elements marks the switch as in progress, and their RGB values are
    /// kept unchanged.
    /// </summary>
    void Disable()
    {
        label1.text = LanguageManager.GetString("Message_Switching");
        j.color = new Color(j.color.r, j.color.g, j.color.b, 0.5f);
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.5f);
        label1.color = new Color(label1.color.r, label1.color.g, label1.color.b, 0.5f);
        label2.color = new Color(label2.color.r, label2.color.g, label2.color.b, 0.5f);
        target.color = new Color(target.color.r, target.color.g, target.color.b, 0.5f);
    }

    void Enable()
    {
        label1.text = LanguageManager.GetString("DartsPanel_ChangeCurrentTarget");
        j.color = new Color(j.color.r, j.color.g, j.color.b, 1f);
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1);
        label1.color = new Color(label1.color.r, label1.color.g, label1.color.b, 1);
        label2.color = new Color(label2.color.r, label2.color.g, label2.color.b, 1);
        target.color = new Color(target.color.r, target.color.g, target.color.b, 1f);
    }
}
