/*
 * Draws the mini-map panel by polling the ClientDataManager singleton about every 0.1 seconds.
 * Each poll colours the rune icon, the RFID areas and the guard, outpost and aerial icons, places
 * the own team's aerial icon, and rebuilds one MapRobot marker per connected robot of the own
 * team. While enabled, the panel listens for base-hit events, which start a base animation, and
 * for map-click notifications, which show a single marker for 10 seconds. When login is not
 * successful, or the panel is disabled, ClearUI hides every icon and destroys the robot markers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PowerRune;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapPanelItem : MonoBehaviour
{
    public Image redGuard;              //哨兵
    public Image redOutpost;            //前哨
    public Image redAirplane;           //空中机器人
    public Image redBaseArea;           //基地
    public Image redOutpostArea;        //前哨
    public Vector2 redAirplaneOnPortPos;        //飞机在起飞口的位置
    public Vector2 redAirplaneOutPortPos;       //飞机起飞后的位置
    public BaseRobotAnimation redbaseAnimation; //红色基地的动画

    public Image rune;                  //能量机关的状态图标    
    public Text runeCountTime;          //能量机关激活倒计时
    public Image blueGuard;             //哨兵
    public Image blueOutpost;           //前哨
    public Image blueAirplane;          //空中机器人
    public Image blueBaseArea;          //基地RFID
    public Image blueOutpostArea;       //前哨RFID
    public Vector2 blueAirplaneOnPortPos;       //飞机在起飞口的位置
    public Vector2 blueAirplaneOutPortPos;      //飞机起飞后的位置
    public BaseRobotAnimation bluebaseAnimation;    //蓝色基地的动画
    /// <summary>
    /// Last seen base HP and shield values; UpdateBaseAnimation compares them with current data to
    /// detect a drop.
    /// </summary>
    private int redcurhp = 0;
    private int bluecurhp = 0;
    private int redShield = 0;
    private int blueShield = 0;

    /// <summary>
    /// Cooldowns in seconds. Update counts them down to zero, and a new base animation starts only
    /// while the cooldown is exactly zero.
    /// </summary>
    private float redBaseAnimationTick = 0;
    private float blueBaseAnimationTick = 0;

    /// <summary>
    /// Time accumulated since the last DoUpdate; DoUpdate resets it to zero.
    /// </summary>
    private float updateTimeSpan = 0;       //刷新间隔
    private ClientDataManager data;         //数据管理器

    public Transform robotArea;         //再地图上的位置
    public GameObject prefabRobot;      //机器人的预设

    public GameObject prefabEnemyRobot;  //敌方机器人的预设

    public GameObject PrefabMapMarkItem;//点位的预设

    private List<GameObject> robots;    //机器人
    /// <summary>
    /// Created once in Start with seven entries, where index i holds the enemy marker for robot id
    /// i + 1, and hidden straight away.
    /// </summary>
    private GameObject[] enemyRobots;   //敌方机器人

    /// <summary>
    /// Seconds the current map marker stays visible; a new marker resets this to 10.
    /// </summary>
    private float lasttime;             //标点剩余显示时间
    private bool showmarker;            //是否显示标点

    /// <summary>
    /// Divides world x and y into fractions of the field before they are scaled to the 424 by 240
    /// panel.
    /// </summary>
    private readonly Vector2 groundSize = new Vector2(28, 15);

    void Start()
    {
        robots = new List<GameObject>();
        data = ClientDataManager.Instance;
        enemyRobots = new GameObject[7];
        for (int i = 0; i < enemyRobots.Length; i++)
        {
            // Passing false keeps the prefab's local layout under robotArea rather than its world
            // position.
            enemyRobots[i] = Instantiate(prefabEnemyRobot, robotArea, false);
            enemyRobots[i].GetComponent<MapEnemyRobot>().SetRobotID(i + 1);
            enemyRobots[i].GetComponent<MapEnemyRobot>().Hide();
        }

    }

    private void OnUIBaseBeHit(UIBaseBeHitEvent ev)
    {
        // Team id 0 animates the red base, and any other team id animates the blue base.
        if (ev.teamid == 0)
        {
            redbaseAnimation.Start(5);
        }
        else
        {
            bluebaseAnimation.Start(5);
        }
    }


    private void OnMapClickInfo(RecvProtoEvent ev)
    {
        // Any exception from the cast or the array lookups is caught and logged, so it does not
        // propagate out of the handler.
        try
        {
            var info = (MapClickInfoNotify)ev.proto;
            if (info.teamid != data.ClientTeamID)
            {
                // 发给敌我方的点位，过滤
                return;
            }

            if (info.type != (byte)CommandType.MAP_SHOW_FLAG)
            {
                // 不是标点类型,过滤
                return;
            }

            // A team-wide marker is always shown. Otherwise the first six robotid slots are read,
            // zero slots are skipped as empty, and the marker is shown only if the local robot id
            // is listed. For example, {3,0,0,0,0,0} shows it to robot 3 only.
            if (info.isSendAll == (int)AirplaneMarkerType.ALL)
            {
                // 全队标记
                SetMarkFromAirplane(info);
            }
            else
            {
                List<int> robotids = new List<int>();
                for (int i = 0; i < 6; i++)
                {
                    if (info.robotid[i] != 0)
                    {
                        robotids.Add(info.robotid[i]);
                    }
                }
                if (robotids.Contains(data.rdata.robotID))
                {
                    SetMarkFromAirplane(info);
                }
            }
        }
        catch (Exception e)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, string.Format("奇怪的错误 {0} {1}", e.Message, e.StackTrace));
        }
    }

    /// <summary>
    /// 显示他人发送的标点
    /// </summary>
    /// <param name="info"></param>
    private void SetMarkFromAirplane(MapClickInfoNotify info)
    {
        // There is only one marker object, so each new marker replaces the previous one and
        // restarts the 10-second window.
        lasttime = 10f;
        showmarker = true;
        if (PrefabMapMarkItem == null)
        {
            return;
        }
        if (PrefabMapMarkItem.activeSelf == false)
        {
            PrefabMapMarkItem.SetActive(true);
        }

        var mapSize = new Vector2(424, 240);
        // World x from 0 to 28 maps to -212 to 212, and y from 0 to 15 maps to -120 to 120 around
        // the panel centre. For example, (14, 7.5) becomes (0, 0). The marker is not passed
        // through LimitPos.
        Vector2 point = new Vector2(info.map_x / groundSize.x * mapSize.x - 212, info.map_y / groundSize.y * mapSize.y - 120);
        PrefabMapMarkItem.transform.localPosition = point;


        PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIcon((MarkMapMode)info.mode);
        // In PROMPT mode, the single byte becomes a one-character ASCII label. Other modes set an
        // empty label so text from an earlier marker does not remain.
        if ((byte)MarkMapMode.PROMPT == info.mode)
        {
            byte[] bytes = new byte[1];
            bytes[0] = info.ascii;
            string strAscii = Encoding.ASCII.GetString(bytes);
            PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIconText(strAscii);
        }
        else
        {
            PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetIconText("");
        }

        // Shows the world coordinates with two decimals, for example "(14.00,7.50)".
        PrefabMapMarkItem.GetComponent<MarkerMapItem>().SetPositionText(String.Format("({0:F2},{1:F2})", info.map_x, info.map_y));

    }


    // Update is called once per frame
    void Update()
    {
        // DoUpdate resets the accumulator, so the refresh runs at most once per frame and about
        // every 0.1 seconds.
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }

         if(redBaseAnimationTick > 0){
            redBaseAnimationTick -= Time.deltaTime;
        }

        // The countdown is clamped at zero so that the equality check against zero in
        // UpdateBaseAnimation can succeed again.
        if(redBaseAnimationTick < 0){
            redBaseAnimationTick = 0;
        }

        if(blueBaseAnimationTick > 0){
            blueBaseAnimationTick -= Time.deltaTime;
        }

        if(blueBaseAnimationTick < 0){
            blueBaseAnimationTick = 0;
        }


        if (showmarker)
        {
            if (PrefabMapMarkItem == null)
            {
                return;
            }
            // When the countdown crosses zero, the marker is hidden and showmarker is cleared,
            // which stops further countdown.
            if (lasttime > 0)
            {
                lasttime -= Time.deltaTime;
                if (lasttime <= 0)
                {
                    showmarker = false;
                    lasttime = 0;
                    if (PrefabMapMarkItem.activeSelf == true)
                    {
                        PrefabMapMarkItem.SetActive(false);
                    }
                }
            }
        }
    }

    //状态刷新
    private void DoUpdate()
    {
        // The accumulator is reset before the login check, so the UI stays cleared on each poll
        // while login is not successful.
        updateTimeSpan = 0f;

        if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            ClearUI();
            return;
        }
        UpdateRune();
        UpdateRfidArea();
        UpdateRedStatus();
        UpdateBlueStatus();

        // Team 0 tracks robot ids 1 to 5 and team 1 tracks ids 101 to 105. Any other team id
        // leaves the robot markers unchanged.
        if (data.ClientTeamID == 0)
        {
            UpdateRobot(1, 5);
        }
        if (data.ClientTeamID == 1)
        {
            UpdateRobot(101, 105);
        }
    }

    //默认透明
    private void ClearUI()
    {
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
        // Each aerial icon is moved back to its on-port position along with being made
        // transparent.
        redAirplane.rectTransform.localPosition = redAirplaneOnPortPos;

        blueGuard.color = Color.clear;
        blueOutpost.color = Color.clear;
        blueAirplane.color = Color.clear;
        blueAirplane.rectTransform.localPosition = blueAirplaneOnPortPos;

        runeCountTime.text = string.Empty;
        // The robots list is created in Start, and OnDisable can call ClearUI before Start has
        // run, so the list may still be null here.
        if (robots != null)
        {
            foreach (var item in robots)
            {
                Destroy(item);
            }
            robots.Clear();
        }
    }

    //能量机关
    private void UpdateRune()
    {
        // Checks run in priority order and the first match wins: red activated, blue activated,
        // any in-progress state, red countdown, blue countdown, and otherwise hidden. For example,
        // red ACTIVED with a blue countdown of 30 shows the red sprite and the red time. The text
        // is cleared first so branches without a time leave it blank.
        rune.color = Color.white;
        runeCountTime.text = string.Empty;

        if (data.redRune.state == (uint)PowerRuneStatus.ACTIVED || data.redRune.state == (uint)PowerRuneStatus.ACTIVEL)
        {
            runeCountTime.text = data.redRune.time.ToString();
            rune.sprite = SpriteManager.Get("map_island_red");
            return;
        }

        if (data.blueRune.state == (uint)PowerRuneStatus.ACTIVED || data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL)
        {
            runeCountTime.text = data.blueRune.time.ToString();
            rune.sprite = SpriteManager.Get("map_island_blue");
            return;
        }

        if ((data.redRune.state == (uint)PowerRuneStatus.BUFF_SELECT || data.redRune.state == (uint)PowerRuneStatus.RESULT) ||
            (data.blueRune.state == (uint)PowerRuneStatus.BUFF_SELECT || data.blueRune.state == (uint)PowerRuneStatus.RESULT) ||
            (data.redRune.state == (uint)PowerRuneStatus.ACTIVEL_START || data.redRune.state == (uint)PowerRuneStatus.ACTIVEL_PRE_END) ||
            (data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL_START || data.blueRune.state == (uint)PowerRuneStatus.ACTIVEL_PRE_END))
        {
            rune.sprite = SpriteManager.Get("map_island_active");
            return;
        }

        if (data.redRune.availble_countdown != 0)
        {
            rune.sprite = SpriteManager.Get("map_island_counting");
            runeCountTime.text = data.redRune.availble_countdown.ToString();
            return;
        }

        if (data.blueRune.availble_countdown != 0)
        {
            rune.sprite = SpriteManager.Get("map_island_counting");
            runeCountTime.text = data.blueRune.availble_countdown.ToString();
            return;
        }

        rune.color = Color.clear;
    }

    //rfid
    private void UpdateRfidArea()
    {
        // Index 0 holds red and index 1 holds blue, and an area is drawn white only when enable
        // equals 1. When baseArea is null, all four colours keep their previous values.
        if (data.rfidSync.baseArea != null)
        {
            if (data.rfidSync.baseArea[0].enable == 1)
            {
                redBaseArea.color = Color.white;
            }
            else
            {
                redBaseArea.color = Color.clear;
            }

            if (data.rfidSync.outpostArea[0].enable == 1)
            {
                redOutpostArea.color = Color.white;
            }
            else
            {
                redOutpostArea.color = Color.clear;
            }


            if (data.rfidSync.baseArea[1].enable == 1)
            {
                blueBaseArea.color = Color.white;
            }
            else
            {
                blueBaseArea.color = Color.clear;
            }

            if (data.rfidSync.outpostArea[1].enable == 1)
            {
                blueOutpostArea.color = Color.white;
            }
            else
            {
                blueOutpostArea.color = Color.clear;
            }
        }
    }

    //创建机器人
    private void UpdateRobot(int min, int max)
    {
        // Only the count of connected robots is compared with the marker count. For example, three
        // connected robots against two markers triggers a full rebuild.
        int connCount = 0;
        for (int i = min; i <= max; i++)
        {
            if (data.robotsData[i].robotStatus.connState == true)
            {
                connCount++;
            }
        }
        if (robots.Count != connCount)
        {
            CreateRobot(min, max);
        }
    }

    //实例化机器人
    private void CreateRobot(int min, int max)
    {
        // Every existing marker is destroyed before rebuilding. Each new marker receives its real
        // robot id, so it reads its own data every frame.
        foreach (var item in robots)
        {
            Destroy(item);
        }

        robots.Clear();

        for (int i = min; i <= max; i++)
        {
            if (data.robotsData[i].robotStatus.connState == false)
            {
                continue;
            }
            GameObject robot = Instantiate(prefabRobot, robotArea, false);
            robot.GetComponent<MapRobot>().Init(i);
            robots.Add(robot);
        }
    }

 

    private void UpdateBaseAnimation()
    {
        // A base change is tracked only while that side's outpost is not surviving. A drop in HP
        // or shield starts the animation if the cooldown is zero, the client is on that team and
        // the game status is GAMING. Cached values update on any change, so a rise is recorded
        // without animating.
        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.survivalState)
        {
            int tmpcurhp = data.robotsData[(int)RobotID.R_ID_BASE].curHP;
            if (redcurhp != tmpcurhp || redShield != data.baseShield.redShield)
            {
                if (redcurhp > tmpcurhp || redShield > data.baseShield.redShield)
                {
                   if(redBaseAnimationTick == 0 && data.ClientTeamID == 0 && data.GameProgressStatus == (int)eGameStatus.GAMING){
                        // 1 / 2.0f * 60 gives a 30-second cooldown before another animation can
                        // start.
                        redBaseAnimationTick = 1 / 2.0f * 60;
                        redbaseAnimation.Start(5);
                    }
                }
                redcurhp = tmpcurhp;
                redShield = data.baseShield.redShield;
            }
        }
        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.survivalState)
        {
            int tmpcurhp = data.robotsData[(int)RobotID.B_ID_BASE].curHP;
            if (bluecurhp != tmpcurhp || blueShield != data.baseShield.blueShield)
            {
                if (bluecurhp > tmpcurhp || blueShield > data.baseShield.blueShield)
                {
                    if(blueBaseAnimationTick == 0 && data.ClientTeamID == 1 && data.GameProgressStatus == (int)eGameStatus.GAMING){
                        blueBaseAnimationTick = 1 / 2.0f * 60;
                        bluebaseAnimation.Start(5);
                    }
                }
                bluecurhp = tmpcurhp;
                blueShield = data.baseShield.blueShield;
            }
        }
    }


    //红方状态
    private void UpdateRedStatus()
    {
        // Only the own team's aerial icon is active and positioned; the other team's icon is
        // hidden. Its colour is still updated below.
        if (data.ClientTeamID == 0)
        {
            if (redAirplane.gameObject.activeSelf == false)
            {
                redAirplane.gameObject.SetActive(true);
            }
            UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_RED, redAirplane);
        }
        else
        {
            if (redAirplane.gameObject.activeSelf == true)
            {
                redAirplane.gameObject.SetActive(false);
            }
        }

        // Colour rule: a disconnected robot is transparent, a connected robot that is not
        // surviving is 30% alpha, and any other robot is white.
        if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.connState)
        {
            redAirplane.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.survivalState)
            {
                redAirplane.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                redAirplane.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.connState)
        {
            redGuard.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.survivalState)
            {
                redGuard.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                redGuard.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.connState)
        {
            redOutpost.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.survivalState)
            {
                redOutpost.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                redOutpost.color = Color.white;
            }
        }
    }

    //蓝方状态
    private void UpdateBlueStatus()
    {
        // Mirrors UpdateRedStatus for team 1 and the blue robot ids.
        if (data.ClientTeamID == 1)
        {
            if (blueAirplane.gameObject.activeSelf == false)
            {
                blueAirplane.gameObject.SetActive(true);
            }
            UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_BLUE, blueAirplane); ;
        }
        else
        {
            if (blueAirplane.gameObject.activeSelf == true)
            {
                blueAirplane.gameObject.SetActive(false);
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.connState)
        {
            blueAirplane.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.survivalState)
            {
                blueAirplane.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                blueAirplane.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.connState)
        {
            blueGuard.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.survivalState)
            {
                blueGuard.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                blueGuard.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.connState)
        {
            blueOutpost.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.survivalState)
            {
                blueOutpost.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                blueOutpost.color = Color.white;
            }
        }
    }


    #region mono

    /// <summary>
    /// Created on the first OnEnable and kept afterwards, so the same instance adds and removes the
    /// handlers.
    /// </summary>
    INotifier notifier;

    public void OnDestroy()
    {
        if (notifier != null)
        {
            // Removes both handlers again on destruction; the log line is written whether or not a
            // notifier exists.
            notifier.RemoveEvent((int)EventId.UIBaseBeHitId, OnUIBaseBeHit);
            notifier.RemoveEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
        }
        Debuger.LogFormat(DebugLogEnum.GAMESERVICE, "OnMapClickInfo 回调被释放");
    }

    /// <summary>
    /// 更新机器人的位置，和朝向
    /// </summary>
    /// <param name="robot_id"></param>
    /// <param name="img"></param>
    private void UpdateRobotPos(int robot_id, Image img)
    {
        Vector4 value = data.robotsData[robot_id].position;
        Vector2 mapSize = new Vector2(424, 240);
        Vector2 postion = new Vector2(value.x / groundSize.x, value.y / groundSize.y);
        postion.x = Mathf.Clamp01(postion.x);
        postion.y = Mathf.Clamp01(postion.y);
        // Uses the same world-to-panel mapping as the map marker.
        Vector2 point = new Vector2(value.x / groundSize.x * mapSize.x - 212, value.y / groundSize.y * mapSize.y - 120);
        // For example, world x of 0 maps to -212, which is clamped to -200.
        point = LimitPos(point);
        img.rectTransform.localPosition = point;
    }

    /// <summary>
    /// 设置对象在边界的值
    /// </summary>
    /// <param name="postion"></param>
    /// <returns></returns>
    private Vector2 LimitPos(Vector2 postion)
    {
        // Clamps x to the range -200 to 200 and y to the range -106 to 107. For example, world y
        // of 15 maps to 120, which is clamped to 107.
        int limitX = 200;
        int limitY = 106;
        if (postion.x < -limitX)
        {
            postion.x = -limitX;
        }
        if (postion.x > limitX)
        {
            postion.x = limitX;
        }

        if (postion.y < -limitY)
        {
            postion.y = -limitY;
        }
        if (postion.y > limitY + 1)
        {
            postion.y = limitY + 1;
        }
        return postion;
    }

    /// <summary>
    /// 禁用界面时，注销事件
    /// </summary>
    public void OnDisable()
    {
        // Icons are hidden and robot markers destroyed before the handlers are removed.
        ClearUI();
        if (notifier != null)
        {
            notifier.RemoveEvent((int)EventId.UIBaseBeHitId, OnUIBaseBeHit);
            notifier.RemoveEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
        }
    }

    /// <summary>
    /// 启用界面时，注册事件
    /// </summary>
    public void OnEnable()
    {
        if (notifier == null)
        {
            notifier = new Notifier(ThreadPool.MainLoop);
        }
        // Handlers are added on each enable and removed on each disable, so event handling is tied
        // to the panel being active.
        notifier.AddEvent((int)EventId.UIBaseBeHitId, OnUIBaseBeHit);
        notifier.AddEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
    }
    #endregion
}
