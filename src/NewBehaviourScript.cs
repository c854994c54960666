/*
 * Wires a button so that each click sends the server a silo control request for the client's own
 * team.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewBehaviourScript : MonoBehaviour
{
    public Button shoot;
    // Start is called before the first frame update
    void Start()
    {
        shoot.onClick.AddListener(OnShootMissile);
    }

    private void OnShootMissile()
    {
        SiloCtrlReq siloCtrlReq = new SiloCtrlReq();
        siloCtrlReq.teamid = ClientDataManager.Instance.ClientTeamID;
        // Control code and target are always sent as 0; only the team id varies.
        siloCtrlReq.controlCode = 0;
        siloCtrlReq.target = 0;

        var data = ProtoManager.StructToBytes(siloCtrlReq);
        UINetManager.Instance.SendProto(ProtoDef.SiloCtrlReq, data);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
