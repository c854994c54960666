using UnityEngine;
using UnityEngine.UI;
public class RMUTIRO : MonoBehaviour {
    public Text iro_num;
    private ClientDataManager m_data;
	// Use this for initialization
	void Start () {
        m_data = ClientDataManager.Instance;
    }
	// Update is called once per frame
	void Update () {
        iro_num.text = m_data.exchange_pro_data[0].goldCount + "/5";
    }
}
