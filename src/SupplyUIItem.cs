/*
 * 补给站一侧出弹口的界面，数据从父节点 SupplyItem 读取。
 */
using UnityEngine;

public class SupplyUIItem : MonoBehaviour
{
    private SupplyItem m_parent;

    /// <summary>
    /// Sets the SupplyItem this outlet's data is read from; m_parent stays null until this is
    /// called.
    /// </summary>
    public void InitParent(SupplyItem _parent)
    {
        m_parent = _parent;
    }
}
