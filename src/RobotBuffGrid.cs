/*
 * Keeps the buff icons of the one robot whose id is m_id, driven by BuffChange events. Op 1
 * instantiates an item, op 2 updates every item with the same buff uid, op 0 destroys the first
 * match, and OP_CLEAR destroys all of them. Events for other robot ids are ignored. A 0.1 s poll
 * also clears all buffs, together with the shared rdata.buffSlots, while the client is logged out
 * or m_id is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RobotBuffGrid : MonoBehaviour {
    /// <summary>
    /// Set with InitId after instantiation. While it is 0, every poll clears the grid.
    /// </summary>
    public int m_id;  //critial
    public Transform grid;
    public GameObject buffItem;

    List<RobotBuffItem> bufflist;

    private ClientDataManager m_data;
    private INotifier notifier;
    float updateTimeSpan;

    void Start() {
        m_data = ClientDataManager.Instance;
        updateTimeSpan  = 0f;

        bufflist = new List<RobotBuffItem>();
        InitListenEvent();
    }

void InitListenEvent(){
        // The handler is registered in Start and removed again in OnDestroy.
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent((int)UIEventType.BuffChange, OnUIBuffChange);
    }

    void OnDestroy(){
        notifier.RemoveEvent((int)UIEventType.BuffChange, OnUIBuffChange);
    }

private void OnUIBuffChange(UIBuffChangeEvent ev)
{
    var item = ev.buffdata;

    if(ev.robotid != m_id)
    {
        return;
    }

    if (ev.op == 1)
    {
        // 不可见的buff也创建(隐藏)，之后的更新才能找到并显示它
        var itemgo = GameObject.Instantiate(buffItem, grid, false);
        var buffui = itemgo.GetComponent<RobotBuffItem>();
        buffui.Init((int)item.buff_uid, (int)item.buff_tid, item.buff_left_time, item.buff_max_time, (int)item.buff_level, GetBuffIcon(item));
        buffui.SetVisible(item.buff_visible == 1);
        bufflist.Add(buffui);
    }
    if (ev.op == 2)
    {
        // There is no break, so every item with this uid is updated. SetMaxTime comes before
        // SetTime so the fill ratio uses the new maximum.
        for (int i = 0; i < bufflist.Count; ++i)
        {
            var buff = bufflist[i];
            if (buff.id == (int)item.buff_uid)
            {
                buff.SetLevel((int)item.buff_level);
                buff.SetMaxTime(item.buff_max_time);
                buff.SetTime(item.buff_left_time);
                buff.SetVisible(item.buff_visible == 1);
            }
        }
    }

    if(ev.op == 0){
        // The loop stops at the first match, which also keeps RemoveAt from shifting later indices
        // under the loop.
        for (int i = 0; i < bufflist.Count; ++i)
        {
            var buff = bufflist[i];
            if (buff.id == (int)item.buff_uid)
            {
                buff.SetDestroy();
                bufflist.RemoveAt(i);
                break;
            }
        }
    }

    if(ev.op == (int)PropertyStatusOperateType.OP_CLEAR){
        Debuger.Log("buff", string.Format("清空buff {0}", m_id));
        DestroyAllBuff();
    }
}

    public void InitId(int _id){
        m_id = _id;
    }

    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }
    }

    void DoUpdate(){
        updateTimeSpan  = 0f;
        if(m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || m_id == 0){
            DestroyAllBuff();
        }
    }

    void DestroyAllBuff(){
        // Also empties rdata.buffSlots, which is shared client data beyond this grid.
        m_data.rdata.buffSlots.Clear();
        if(bufflist.Count > 0){
            foreach(var item in bufflist){
                GameObject.Destroy(item.gameObject);
            }
            bufflist.Clear();
        }
    }

    string GetBuffIcon(BuffData b)
    {
        var spname = "";
        if(b.buff_tid == (int)BuffScript.OFFICIAL_BUFF_ACTIVE_BIG)
        {
            // The first comma-separated field of msg_params is parsed as a number, and int.Parse
            // throws if it is not an integer. Example: num 3 gives "rune_2022_42_13".
            var paramlist = b.msg_params.Split(new char[]{','});
            var num  = int.Parse(paramlist[0]);
            if(num >=1 && num <=4)
            {
                spname = "rune_2022_42_1" + num;
            }
        }
        else if(b.buff_tid == (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL)
        {
            var paramlist = b.msg_params.Split(new char[]{','});
            var num  = int.Parse(paramlist[0]);
            if(num >=1 && num <=4)
            {
                // num*2 is computed before concatenation, so num 3 gives "rune_2022_16". Outside 1
                // to 4 no name is set.
                spname = "rune_2022_1" + num*2;
            }
        }
        else
        {
            // Other buffs use the icon of the first config entry whose type id and level both
            // match.
            foreach(var it in BuffConfig.Instance.buffconfigs)
            {
                if(it.tid == b.buff_tid && it.level == b.buff_level)
                {
                    spname = it.iconname;
                    break;
                }
            }
        }

        return spname;
    }
}
