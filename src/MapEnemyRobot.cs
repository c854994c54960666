/*
 * Shows one robot's marker on the minimap. Each frame, Update derives the tracked id m_id from the
 * base number and the client's team, then calls Init to pick the sprites. Radar messages from the
 * Notifier then set the marker's position, heading and alive tint. The marker pulses through an
 * endless scale tween started in Start. It appears when a radar message for its id arrives and
 * hides once two seconds pass without one, or whenever the client is not logged in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapEnemyRobot : MonoBehaviour
{
    public Image id;
    public Image arrowIcon;
    public Image background;
    public GameObject arrow;
    public GameObject mapitem;
    /// <summary>
    /// Team last used to derive m_id; when it differs from ClientTeamID, Update derives m_id again.
    /// </summary>
    private byte teamid;
    private int m_id;
    /// <summary>
    /// Base number from SetRobotID; m_id is either this value or this value plus 100.
    /// </summary>
    private int m_number;
    /// <summary>
    /// Extents of the radar coordinate space; incoming positions are divided by these to get a 0–1
    /// fraction of the map image.
    /// </summary>
    Vector2 groundSize = new Vector2(28, 15);
    /// <summary>
    /// Same white as the alive tint but at 30% opacity, used while the robot is reported dead.
    /// </summary>
    private Color deathColor = new Color(1f, 1f, 1f, 0.3f);
    private ClientDataManager data;
    private float displaytimecount = 0f;
    INotifier notifier;
    // Start is called before the first frame update
    void Start()
    {
        data = ClientDataManager.Instance;
        displaytimecount = 0f;
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.RaderInfoToClient, OnRaderInfoToClient);
        // Tweens between the current scale and 1.5 every 0.75 seconds, back and forth; a loop
        // count of -1 means the tween never ends.
        mapitem.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.75f).SetLoops(-1, LoopType.Yoyo);
    }

    // Update is called once per frame
    void Update()
    {
        displaytimecount += Time.deltaTime;
        if (displaytimecount >= 2f) Hide();
        if (data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            //如果队伍发生变化或者id没有初始化
            if (teamid != data.ClientTeamID || m_id == 0)
            {
                teamid = data.ClientTeamID;
                // Example: base 3 gives m_id 3 when the client team is 1 and 103 otherwise, so the
                // marker follows the robot on the other side of the 1–11 / 101–111 numbering.
                if (teamid == 1)
                {
                    m_id = m_number;
                }
                else
                {
                    m_id = m_number + 100;
                }
                Init(m_id);
                return;
            }
        }
        else
        {
            Hide();
            return;
        }
        
    }

    /// <summary>
    /// Works from the m_id field, which Update passes in as the argument. The self sprites are
    /// assigned after the team sprites, so they win when m_id is the local robot. Ids 8–11 and
    /// 108–111 keep whatever id sprite they already had. The id is also handed to a MouseMove on
    /// the same object, if present, so pointer handling targets the same robot.
    /// </summary>
    public void Init(int _id)
    {
        if (m_id == 0) return;
        GetComponent<MouseMove>()?.SetRobotId(m_id);
        if (m_id >= 1 && m_id <= 11)
        {
            arrowIcon.sprite = SpriteManager.Get("red_map_arrow");
            background.sprite = SpriteManager.Get("red_map_robot");
        }
        if (m_id >= 101 && m_id <= 111)
        {
            arrowIcon.sprite = SpriteManager.Get("blue_map_arrow");
            background.sprite = SpriteManager.Get("blue_map_robot");
        }
        if(m_id == data.rdata.robotID)
        {
            arrowIcon.sprite = SpriteManager.Get("self_map_arrow");
            background.sprite = SpriteManager.Get("self_map_robot");
        }
        if (m_id == 1 || m_id == 101)
        {
            id.sprite = SpriteManager.Get("map_robot_id_1");
        }
        if (m_id == 2 || m_id == 102)
        {
            id.sprite = SpriteManager.Get("map_robot_id_2");
        }
        if (m_id == 3 || m_id == 103)
        {
            id.sprite = SpriteManager.Get("map_robot_id_3");
        }
        if (m_id == 4 || m_id == 104)
        {
            id.sprite = SpriteManager.Get("map_robot_id_4");
        }
        if (m_id == 5 || m_id == 105)
        {
            id.sprite = SpriteManager.Get("map_robot_id_5");
        }
        if (m_id == 6)
        {
            id.sprite = SpriteManager.Get("red_airplaneitem");
        }
        if (m_id == 106)
        {
            id.sprite = SpriteManager.Get("blue_airplaneitem");
        }
        if (m_id == 7)
        {
            id.sprite = SpriteManager.Get("red_guard_avatar");
        }
        if (m_id == 107)
        {
            id.sprite = SpriteManager.Get("blue_guard_avatar");
        }
    }
    /// <summary>
    /// 更新机器人的状态
    /// </summary>
    private void UpdateRobotState()
    {
        //如果没有死亡
        if (data.robotsData[m_id].robotStatus.survivalState)
        {
            // robotsData is indexed by m_id, so an entry for the tracked id must exist by the time
            // a radar message arrives.
            id.color = Color.white;
            arrowIcon.color = Color.white;
            background.color = Color.white;
        }
        else
        {
            id.color = deathColor;
            arrowIcon.color = deathColor;
            background.color = deathColor;
        }
    }
    /// <summary>
    /// Converts radar coordinates to a local position on a 424 by 240 image centred on the parent:
    /// x = posX / 28 * 424 - 212, so posX 14 gives 0, and posX 28 gives 212, which LimitPos pulls
    /// back to 200. The arrow is rotated by the heading minus 90 degrees around z.
    /// </summary>
    private void UpdateRobotPos(RaderInfoToClient info)
    {
        Vector2 mapSize = new Vector2(424f, 240f);
        Vector2 target = new Vector2(info.targetPosX / groundSize.x, info.targetPosY / groundSize.y);
        target.x = Mathf.Clamp01(target.x);
        target.y = Mathf.Clamp01(target.y);
        arrow.transform.eulerAngles = new Vector3(0, 0, info.torwardAngle - 90);
        //这里的212f和120f是因为显示UI真实的位置从（0，0）开始，而地图时（0，0）位置在（424，240）中心
        Vector2 position = new Vector2((info.targetPosX / groundSize.x) * mapSize.x - 212f, (info.targetPosY / groundSize.y) * mapSize.y - 120f);
        position = LimitPos(position);
        transform.localPosition = position;
    }
    /// <summary>
    /// Keeps the marker inside the map edges; y may go one unit further up (107) than down (-106).
    /// Example: posY 15 gives y 120, which becomes 107.
    /// </summary>
    private Vector2 LimitPos(Vector2 postion)
    {
        if (postion.x < -200) postion.x = -200;
        if (postion.x > 200) postion.x = 200;
        if (postion.y < -106) postion.y = -106;
        if (postion.y > 107) postion.y = 107;
        return postion;
    }
    public void Hide()
    {
        if (mapitem.activeSelf)
        {
            mapitem.SetActive(false);
        }
    }
    public void Show()
    {
        if (!mapitem.activeSelf)
        {
            mapitem.SetActive(true);
        }
    }
    /// <summary>
    /// A value set here is replaced on the next Update if it differs from ClientTeamID.
    /// </summary>
    public void SetTeamID(byte team)
    {
        teamid = team;
    }
    public void SetRobotID(int id)
    {
        m_number = id;
    }

    /// <summary>
    /// Every marker receives every radar message, and only the one whose m_id matches the target
    /// acts. It restarts the two-second visibility window, then moves and tints the marker.
    /// </summary>
    private void OnRaderInfoToClient(RecvProtoEvent ev)
    {
        RaderInfoToClient protobuf = (RaderInfoToClient)ev.proto;
        if (protobuf.targetRobotID != m_id) return;
        displaytimecount = 0f;
        Show();
        UpdateRobotPos(protobuf);
        UpdateRobotState();
    }
    public void OnDestroy()
    {
        notifier.RemoveEvent(ProtoDef.RaderInfoToClient, OnRaderInfoToClient);
        Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "RaderInfoToClient 回调被释放");
    }
}
