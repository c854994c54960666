/*
 * Draws a match minimap from the ClientDataManager singleton and keeps it current. Start
 * subscribes to map-click and base-hit events and creates the seven enemy icons. Update adds up
 * frame time and calls DoUpdate about every 0.1 s. DoUpdate either clears the whole map when the
 * client is not logged in, or refreshes the rune, area overlays, both teams' structure and aerial
 * icons, and this team's robot icons. A map-click notification moves a single shared marker
 * object, and Update hides it again once its 10-second timer runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PowerRune;
using System;

public class MapItem : MonoBehaviour
{
    public Image redGuard;
    public Image redOutpost;
    public Image redAirplane;
    public Image redBaseArea;
    public Image redOutpostArea;
    public Vector2 redAirplaneOnPortPos;
    public Vector2 redAirplaneOutPortPos;
    public BaseRobotAnimation redbaseAnimation;
    public UnityEngine.UI.Image rune;
    public UnityEngine.UI.Text runeCountTime;

    public UnityEngine.UI.Image blueGuard;
    public UnityEngine.UI.Image blueOutpost;
    public UnityEngine.UI.Image blueAirplane;
    public UnityEngine.UI.Image blueBaseArea;
    public UnityEngine.UI.Image blueOutpostArea;
    public Vector2 blueAirplaneOnPortPos;
    public Vector2 blueAirplaneOutPortPos;
    public BaseRobotAnimation bluebaseAnimation;
    
    /// <summary>
    /// Last seen base HP and shield values, which UpdateBaseAnimation compares against fresh data
    /// to detect a drop.
    /// </summary>
    private int redcurhp = 0;
    private int bluecurhp = 0;
    private int redShield;
    private int blueShield;

    /// <summary>
    /// Cooldown in seconds. It is set to 30 when a hit animation starts and counted down in Update,
    /// and a new animation may start only when it is back to exactly 0.
    /// </summary>
    private float redBaseAnimationTick = 0;
    private float blueBaseAnimationTick = 0;
    /// <summary>
    /// Adds up Time.deltaTime between refreshes and is reset to zero by DoUpdate.
    /// </summary>
    private float updateTimeSpan = 0.0f;

    private ClientDataManager data;
    public Transform robotArea;
    public GameObject prefabRobot;
    public GameObject prefabEnemyRobot; //敌方机器人小图标信息预设体
    public GameObject PrefabMapMarkItem;//标记点预设点

    /// <summary>
    /// Icons for this team's connected robots. CreateRobot rebuilds them all at once and ClearUI
    /// destroys them.
    /// </summary>
    List<GameObject> robots;
    /// <summary>
    /// Created once in Start and never rebuilt by this class.
    /// </summary>
    GameObject[] enemyRobots;//敌方机器人
    /// <summary>
    /// Divisor that normalises world x/y to 0..1 before the value is scaled onto the 424x240 map
    /// rectangle.
    /// </summary>
    private Vector2 groundSize = new Vector2(28, 15);

    //计时
    private float lasttime = 0;
    /// <summary>
    /// Gates the marker countdown in Update, while lasttime holds the seconds left before the
    /// marker is hidden.
    /// </summary>
    private bool showmarker = false;

    /// <summary>
    /// 隔离回调
    /// </summary>
    private INotifier notifier;
    // Start is called before the first frame update
    void Start()
    {
        // Must exist before the first Update, because both ClearUI and UpdateRobot read it.
        robots = new List<GameObject>();
        data = ClientDataManager.Instance;

        // Both handlers registered here are removed in OnDestroy using the same method delegates.
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
        notifier.AddEvent((int)EventId.UIBaseBeHitId, OnUIBaseBeHit);

        //初始化敌方机器人
        enemyRobots = new GameObject[7];

        // Each icon gets robot ID index + 1, so IDs run from 1 to 7.
        for (int index = 0; index < enemyRobots.Length; index++)
        {
            enemyRobots[index] = GameObject.Instantiate(prefabEnemyRobot, robotArea, false);
            enemyRobots[index].GetComponent<MapEnemyRobot>().SetRobotID(index + 1);
        }
    }

    private void OnUIBaseBeHit(UIBaseBeHitEvent ev)
    {
        // Team 0 means red, and every other team ID falls to blue. No cooldown is checked here,
        // unlike in UpdateBaseAnimation.
        if (ev.teamid == 0)
        {
            redbaseAnimation.Start(5);
        }
        else
        {
            bluebaseAnimation.Start(5);
        }
    }

    /// <summary>
    /// Only acts on this client's team and on MAP_SHOW_FLAG commands. An ALL broadcast marks the
    /// map for everyone; otherwise the local robot ID must appear among the listed targets. Any
    /// exception, such as a failed cast or a short array, is logged and swallowed so it does not
    /// reach the notifier.
    /// </summary>
    private void OnMapClickInfo(RecvProtoEvent ev)
    {
        try
        {
            MapClickInfoNotify mapclik = (MapClickInfoNotify)ev.proto;

            if (mapclik.teamid == ClientDataManager.Instance.ClientTeamID)
            {
                if (mapclik.type == (byte)CommandType.MAP_SHOW_FLAG)
                {
                    if (mapclik.isSendAll == (int)AirplaneMarkerType.ALL)
                    {
                        SetMarkFromAirplane(mapclik);
                    }
                    else
                    {
                        List<int> robotidList = new List<int>();
                        // Reads exactly six slots and treats 0 as an empty slot. An array shorter
                        // than six throws, and the catch below handles it.
                        for (int i = 0; i < 6; i++)
                        {
                            if (mapclik.robotid[i] != 0)
                            {
                                robotidList.Add(mapclik.robotid[i]);
                            }
                        }
                        if (robotidList.Contains(ClientDataManager.Instance.rdata.robotID))
                        {
                            SetMarkFromAirplane(mapclik);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, string.Format("奇怪的错误 {0} {1}", ex.Message, ex.StackTrace));
        }
    }

    private void SetMarkFromAirplane(MapClickInfoNotify info)
    {
        // The timer restarts before the null check, so a new mark always gives a fresh 10 seconds.
        // Because there is only one marker object, the newest mark replaces the previous one.
        lasttime = 10f;
        showmarker = true;
        if (PrefabMapMarkItem == null)
        {
            return;
        }

        if (!PrefabMapMarkItem.activeSelf)
        {
            PrefabMapMarkItem.SetActive(true);
        }
        Vector2 point = new Vector2(424, 240);
        // Maps field coordinates to a rectangle centred on zero. For example, map_x 14 and map_y
        // 7.5 give 14/28*424-212 = 0 and 7.5/15*240-120 = 0, which is the map centre. Unlike robot
        // icons, the result is not clamped.
        Vector2 postion = new Vector2(info.map_x / groundSize.x * point.x - 212, info.map_y / groundSize.y * point.y - 120);
        PrefabMapMarkItem.transform.localPosition = postion;

        PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIcon((MarkMapMode)info.mode);

        // Only PROMPT mode shows a one-character label taken from info.ascii. Other modes clear
        // the text so an old character does not linger.
        if ((byte)MarkMapMode.PROMPT == info.mode)
        {
            byte[] bytes = new byte[1] { info.ascii };
            string tmp = System.Text.Encoding.ASCII.GetString(bytes);
            PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIconText(tmp);
        }
        else
        {
            PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIconText("");
        }
        // Two decimals per axis, for example "(14.00,7.50)".
        PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetPositionText(string.Format("({0:F2},{1:F2})", info.map_x, info.map_y));
    }

    // Update is called once per frame
    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        // Runs on the first frame where the sum passes 0.1 s. At 60 fps that is about every
        // seventh frame.
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }

        if (redBaseAnimationTick > 0)
        {
            redBaseAnimationTick -= Time.deltaTime;
        }
        // Clamped to zero because UpdateBaseAnimation only restarts the animation when the tick
        // equals 0 exactly.
        if(redBaseAnimationTick < 0)
        {
            redBaseAnimationTick = 0;
        }


        if (blueBaseAnimationTick > 0)
        {
            blueBaseAnimationTick -= Time.deltaTime;
            
        }
        if (blueBaseAnimationTick < 0)
        {
            blueBaseAnimationTick = 0;
        }

        if (showmarker)
        {
            if (PrefabMapMarkItem == null)
            {
                // This early return is harmless because the marker block is the last work in
                // Update.
                return;
            }
            if (lasttime > 0)
            {
                lasttime -= Time.deltaTime;
                // Hides the marker once and clears the flag, so the countdown stops until
                // SetMarkFromAirplane runs again.
                if (lasttime <= 0)
                {
                    showmarker = false;
                    lasttime = 0;
                    if (PrefabMapMarkItem.activeSelf)
                    {
                        PrefabMapMarkItem.SetActive(false);
                    }
                }
            }
        }
        
    }

    private void DoUpdate()
    {
        // Resetting first means the next refresh waits another 0.1 s, even when this call only
        // clears the UI.
        updateTimeSpan = 0.0f;
        if (data.LoginStatus != ClientData.HasLogin)
        {
            // While logged out, the map is cleared on every refresh, and later robot icons are
            // recreated because the list is then empty.
            ClearUI();
            return;
        }
        UpdateRune();

        UpdateRfidArea();
        UpdateRedStatus();
        UpdateBlueStatus();

        // Team 0 tracks robot IDs 1 to 5 and team 1 tracks 101 to 105. Any other team ID leaves
        // the robot icons untouched.
        if (data.ClientTeamID == 0)
        {
            UpdateRobot(1, 5);
        }
        if (data.ClientTeamID == 1)
        {
            UpdateRobot(101, 105);
        }
    }

    private void ClearUI()
    {
        // Hides widgets by making them transparent rather than deactivating them, so the normal
        // update methods can show them again just by setting a colour.
        rune.color = Color.clear;
        redBaseArea.color = Color.clear;
        blueBaseArea.color = Color.clear;
        redOutpostArea.color = Color.clear;
        blueOutpostArea.color = Color.clear;

        redbaseAnimation.Stop();
        bluebaseAnimation.Stop();
        redGuard.color = Color.clear;
        redOutpost.color = Color.clear;
        redAirplane.color = Color.clear;

        blueGuard.color = Color.clear;
        blueOutpost.color = Color.clear;
        blueAirplane.color = Color.clear;
        runeCountTime.text = string.Empty;

        foreach (var item in robots)
        {
            GameObject.Destroy(item);
        }
        robots.Clear();
    }

    private void UpdateRune()
    {
        
        // Visible by default; only the final no-countdown branch makes it transparent again.
        rune.color = Color.white;
        runeCountTime.text = string.Empty;

        // Checks in priority order: red active, then blue active, then any activation phase on
        // either side, then red countdown, then blue countdown, and finally hidden. If both sides
        // are active, red wins.
        if (data.redRune.state == (uint)PowerRuneStatus.ACTIVED || data.redRune.state == (uint)PowerRuneStatus.ACTIVEL)
        {
            // Adding "" turns the numeric time into text.
            runeCountTime.text = data.redRune.time + "";
            rune.sprite = SpriteManager.Get("map_island_red");
        }
        else if (data.blueRune.state == (uint)PowerRuneStatus.ACTIVED || data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL)
        {
            runeCountTime.text = data.blueRune.time + "";
            rune.sprite = SpriteManager.Get("map_island_blue");
        }
        // 激活状态
        else if ((data.redRune.state == (uint)PowerRuneStatus.BUFF_SELECT || data.redRune.state == (uint)PowerRuneStatus.RESULT) ||
                (data.blueRune.state == (uint)PowerRuneStatus.BUFF_SELECT || data.blueRune.state == (uint)PowerRuneStatus.RESULT) ||
                (data.redRune.state == (uint)PowerRuneStatus.ACTIVEL_START || data.redRune.state == (uint)PowerRuneStatus.ACTIVEL_PRE_END) ||
                (data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL_START || data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL_PRE_END))
        {
            rune.sprite = SpriteManager.Get("map_island_active");
        }
        else
        {
            
            if (data.redRune.availble_countdown != 0)
            {
                rune.sprite = SpriteManager.Get("map_island_counting");
                runeCountTime.text = data.redRune.availble_countdown + "";
            }
            else if (data.blueRune.availble_countdown != 0)
            {
                rune.sprite = SpriteManager.Get("map_island_counting");
                runeCountTime.text = data.blueRune.availble_countdown + "";
            }
            else
            {
                rune.sprite = SpriteManager.Get("map_island_counting");
                rune.color = Color.clear;
            }
        }

    }

    private void UpdateRfidArea()
    {
        // Set to white on every refresh regardless of game state.
        redBaseArea.color = Color.white;
        redOutpostArea.color = Color.white;
        blueBaseArea.color = Color.white;
        blueOutpostArea.color = Color.white;
    }

    private void UpdateRobot(int min,int max)
    {
        int count = 0;
        // Inclusive range. Only the number of connected robots is compared with the icon count, so
        // the icons are rebuilt only when that number changes.
        for (int i = min; i <= max; i++)
        {
            if (data.robotsData[i].robotStatus.connState)
            {
                count++;
            }
        }

        if (robots.Count != count)
        {
            CreateRobot(min, max);
        }
    }


    private void CreateRobot(int min, int max)
    {
        // Destroys every existing icon before creating new ones, so the list always matches the
        // connected robots in ascending ID order.
        foreach (var item in robots)
        {
            GameObject.Destroy(item);
        }
        robots.Clear();

        for (int i = min; i <= max; i++)
        {
            if (data.robotsData[i].robotStatus.connState)
            {
                GameObject tmp_robot = GameObject.Instantiate(prefabRobot, robotArea, false);
                tmp_robot.GetComponent<MapRobot>().Init(i);
                robots.Add(tmp_robot);
            }
        }
    }
    /// <summary>
    /// UI根据主基地状态处理受击动画
    /// </summary>
    private void UpdateBaseAnimation()
    {
        // Runs only after this side's outpost is no longer surviving. A fall in base HP or shield
        // compared with the cached values starts the animation, but only for the client's own
        // team, only while the game is STARTSTARTED, and only when the 30 s cooldown is over. For
        // example, HP going from 500 to 480 with the tick at 0 starts the animation and sets the
        // tick to 30, and further drops within 30 s only update the cache.
        if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.survivalState == false)
        {
            int curhd = data.robotsData[(int)RobotID.R_ID_BASE].curHP;

            if (redcurhp != curhd || redShield != data.baseShield.redShield)
            {
                if (redcurhp > curhd || redShield > data.baseShield.redShield)
                {
                    if (redBaseAnimationTick == 0 && data.ClientTeamID == 0 && data.GameProgressStatus == GameProgress.STARTSTARTED)
                    {
                        redBaseAnimationTick = 30;
                        redbaseAnimation.Start(5);
                    }
                }
                // The cache also takes increases, so a later drop is measured from the newest
                // value.
                redcurhp = curhd;
                redShield = data.baseShield.redShield;
            }
        }

        // Same logic as the red side, for blue with team ID 1.
        if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.survivalState == false)
        {
            int curhd = data.robotsData[(int)RobotID.B_ID_BASE].curHP;

            if (bluecurhp != curhd || blueShield != data.baseShield.blueShield)
            {
                if (bluecurhp > curhd || blueShield > data.baseShield.blueShield)
                {
                    if (blueBaseAnimationTick == 0 && data.ClientTeamID == 1 && data.GameProgressStatus == GameProgress.STARTSTARTED)
                    {
                        blueBaseAnimationTick = 30;
                        bluebaseAnimation.Start(5);
                    }
                }
                bluecurhp = curhd;
                blueShield = data.baseShield.blueShield;
            }

        }
    }

    private void UpdateRedStatus()
    {
        // Only this team's aerial icon is shown and moved, and the opposing one is deactivated.
        // Its colour is still updated below even while it is inactive.
        if (data.ClientTeamID == 0)
        {
            if (!redAirplane.gameObject.activeSelf)
            {
                redAirplane.gameObject.SetActive(true);
            }
            UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_RED, redAirplane);
        }
        else
        {
            if (redAirplane.gameObject.activeSelf)
            {
                redAirplane.gameObject.SetActive(false);
            }
        }

        // Colour shows state: transparent when disconnected, 30% alpha when not surviving,
        // otherwise opaque white. The connection check comes first, so a disconnected robot stays
        // hidden whatever its survival flag says.
        if (data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.connState == false)
        {
            redAirplane.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.survivalState == false )
        {
            redAirplane.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            redAirplane.color = Color.white;
        }


        if (data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.connState == false)
        {
            redGuard.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.survivalState == false)
        {
            redGuard.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            redGuard.color = Color.white;
        }

        if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.connState == false)
        {
            redOutpost.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.survivalState == false )
        {
            redOutpost.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            redOutpost.color = Color.white;
        }

    }

    private void UpdateBlueStatus()
    {
        // Same rules as UpdateRedStatus, for blue with team ID 1.
        if (data.ClientTeamID == 1)
        {
            if (!blueAirplane.gameObject.activeSelf)
            {
                blueAirplane.gameObject.SetActive(true);
            }
            UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_BLUE, blueAirplane);
        }
        else
        {
            if (blueAirplane.gameObject.activeSelf)
            {
                blueAirplane.gameObject.SetActive(false);
            }
        }


        if (data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.connState == false)
        {
            blueAirplane.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.survivalState == false)
        {
            blueAirplane.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            blueAirplane.color = Color.white;
        }


        if (data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.connState == false)
        {
            blueGuard.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.survivalState == false)
        {
            blueGuard.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            blueGuard.color = Color.white;
        }

        if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.connState == false)
        {
            blueOutpost.color = Color.clear;
        }
        else if (data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.survivalState == false)
        {
            blueOutpost.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            blueOutpost.color = Color.white;
        }

    }

    public void OnDestroy()
    {
        // Removes the same delegates that Start registered. The log line runs even when Start
        // never did.
        if(notifier != null)
        {
            notifier.RemoveEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
            notifier.RemoveEvent((int)EventId.UIBaseBeHitId, OnUIBaseBeHit);
        }
        Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "OnMapClickInfo 回调被释放");
    }
    

    private void UpdateRobotPos(int robot_id, Image img)
    {
        // Only the x and y parts of the four-component position are used.
        Vector4 pos = data.robotsData[robot_id].position;
        Vector2 point = new Vector2(424, 240);
        Vector2 postion = new Vector2(pos.x / groundSize.x, pos.y / groundSize.y);
        postion.x = Mathf.Clamp01(postion.x);
        postion.y = Mathf.Clamp01(postion.y);

        // Uses the same mapping as the map marker, then clamps it. For example, x = 28 gives
        // 28/28*424-212 = 212, which LimitPos reduces to 200.
        Vector2 localposition = new Vector2(pos.x / groundSize.x * point.x - 212, pos.y / groundSize.y * point.y - 120);
        localposition = LimitPos(localposition);
        img.rectTransform.localPosition = localposition;
    }

    /// <summary>
    /// Clamps x to -200..200 and y to -106..107, with the y range slightly uneven. Values inside
    /// the range pass through unchanged.
    /// </summary>
    private Vector2 LimitPos(Vector2 postion)
    {
        if(postion.x < -200)
        {
            postion.x = -200;
        }
        if (postion.x > 200)
        {
            postion.x = 200;
        }
        if (postion.y < -106)
        {
            postion.y = -106;
        }

        if (postion.y > 107)
        {
            postion.y = 107;
        }
        return postion;
    }
}
