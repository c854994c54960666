/*
 * Destroys the match-result panel's GameObject once the shared game progress leaves GameEnd or
 * Escape is pressed, checking both every frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class RMUTCResult : MonoBehaviour {
    public Text Label_RMUTC_score;
    public Text Label_RMUTC_ore_num;
    public Text Label_RMUTC_remaintime;
    private ClientDataManager m_data;
    // Use this for initialization
    void Start () {
        // Cached in Start, so Update relies on the ClientDataManager singleton existing before
        // this panel runs.
        m_data = ClientDataManager.Instance;
    }
	// Update is called once per frame
	void Update () {
      if(m_data.GameProgressStatus != (int)EGameProgressStatus.GameEnd && this.gameObject != null)//比赛结果界面关闭
        {
            Destroy(this.gameObject);
        }

        if (Input.GetKeyDown(KeyCode.Escape) && this.gameObject != null) {
            Destroy(this.gameObject);
        }
	}
}
