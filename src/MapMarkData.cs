/*
 * Singleton holding a list of robot ids without duplicates, plus a subId value. Callers fill the
 * list with AddOwnSide, read it back by count and index, and remove or clear entries.
 */
using System.Collections.Generic;
/// <summary>
/// 保存地图标记的机器人分享内容
/// </summary>
public class MapMarkData
{
    private static MapMarkData m_ins;
    //子机器人的 Id
    public int subId;
    //可以发送该消息的id列表
    List<int> ownSideID;
    public static MapMarkData Instance
    {
        get
        {
            if (m_ins == null)
            {
                m_ins = new MapMarkData();
            }
            return m_ins;
        }
    }

    public MapMarkData()
    {
        ownSideID = new List<int>();
    }

    public void ClearOwnSide()
    {
        ownSideID.Clear();
    }
    public void AddOwnSide(int id)
    {
        if (!ownSideID.Contains(id))
        {
            ownSideID.Add(id);
        }
    }
    public int GetOwnSideCount()
    {
        return ownSideID.Count;
    }
    /// <summary>
    /// index must run from 0 to count minus 1; otherwise List throws ArgumentOutOfRangeException.
    /// </summary>
    public int GetIndex(int index)
    {
        return ownSideID[index];
    }

    internal void RemoveOwnSide(int m_id)
    {
        if (ownSideID.Contains(m_id))
        {
            ownSideID.Remove(m_id);
        }
    }
}
