/*
 * Shows each team's current coin count by reading the client data singleton every frame and
 * writing the values into the red and blue labels.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CoinItem : MonoBehaviour
{
    public Text RedCoin; // 红方当前金币
    public Text BlueCoin; // 蓝方当前金币

    public Text RedGoldCoin; // 红方最大金币值
    public Text RedSilverCoin; // 红方最小\起始金币值
    public Text BlueGoldCoin; // 蓝方最大金币值
    public Text BlueSilverCoin; // 蓝方最小\起始金币值

    private ClientDataManager m_data;

    private void Start()
    {
        m_data = ClientDataManager.Instance;
    }

    void Update()
    {
        // Team index 0 feeds the red label and index 1 the blue one.
        RedCoin.text = m_data.teamInfos[0].coinNum.ToString();
        BlueCoin.text = m_data.teamInfos[1].coinNum.ToString();
    }

}
