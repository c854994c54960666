/*
 * Keeps the client's shared state in one lazily created singleton: login details, match progress
 * and result, team and field-device data, and a RobotUIData for every byte-sized robot id. The
 * private constructor fills robotsData, teamInfos, supplyStatus and exchange_pro_data with new
 * objects, so readers can index them without null checks; attackRuneStatus only gets its two-slot
 * array. RobotUIData bundles a robot's status, module, buff and RFID lists with its readings, and
 * ClearData zeroes them while keeping id and type. RFIDData adds value comparison and a lookup for
 * a team's HP point.
 */
using System.Collections.Generic;
using UnityEngine;

// 客户端数据中心：登录信息、比赛状态、所有机器人的数据
// 在主线程首次创建，工作线程只读写其中的字段
public class ClientDataManager
{
    /// <summary>
    /// The one shared instance. The Instance getter assigns it once, and nothing here resets it.
    /// </summary>
    private static ClientDataManager m_instance;
    /// <summary>
    /// Used only to serialise the first creation in Instance. Reads and writes of the instance's
    /// fields are not locked.
    /// </summary>
    private static readonly object m_lock = new object();

    public static ClientDataManager Instance
    {
        get
        {
            // The outer check skips the lock once the instance exists. The inner check, inside the
            // lock, stops a thread that waited on the lock from building a second copy after
            // another thread already built one.
            if (m_instance == null)
            {
                lock (m_lock)
                {
                    if (m_instance == null)
                    {
                        m_instance = new ClientDataManager();
                    }
                }
            }

            return m_instance;
        }
    }

    // 地图标记可用的字母键
    public static Dictionary<KeyCode, string> Alphabet = new Dictionary<KeyCode, string>();

    /// <summary>
    /// Runs once before the class is first used. It maps KeyCode.A through KeyCode.Z to their enum
    /// names, so KeyCode.Q maps to "Q". The loop relies on Unity's letter key codes being
    /// consecutive.
    /// </summary>
    static ClientDataManager()
    {
        for (KeyCode key = KeyCode.A; key <= KeyCode.Z; key++)
        {
            Alphabet[key] = key.ToString();
        }
    }

    // 机器人 id 最大 255（Login.bin 为一个字节）
    private const int ROBOT_DATA_COUNT = 256;

    // 登录
    public bool isRMClient;
    public int IsRecordVideo;
    /// <summary>
    /// Holds a GameMode member name such as "STANDARD_MODE", not its number.
    /// </summary>
    public string gamemode;
    public int LoginStatus;                 // LoginStatusEnum
    public bool isLogouting;
    public byte ClientTeamID;               // 0 红方 1 蓝方
    public byte ClientUserID;
    public int gunType;                     // GameEvent.GunType
    public int studentLoginStatus;          // 学生机连接：0 断开 1 已连接 2 监听出错

    // 机器人数据，下标为机器人 id；rdata 为本机器人，登录前为 0 号
    public RobotUIData[] robotsData;
    /// <summary>
    /// Refers to one of the robotsData elements, not a copy. While it points at slot 0, writing
    /// rdata.curHP also changes robotsData[0].curHP.
    /// </summary>
    public RobotUIData rdata;

    // 比赛进程
    public int GameProgressStatus;
    public bool isPaused;
    public float GamePassTime;
    public float GameLeftTime;
    public int GameCountDownTime;
    public int PrepareCountDownTime;
    public float MapYawOffset;
    /// <summary>
    /// Stored as a float even though the unit is milliseconds.
    /// </summary>
    public float 中心增益点冷却时间;           // 毫秒

    // 比赛结果
    public ResultDataInfo ResultInfo;
    public int WinTeamID;                   // 1 红方胜 2 蓝方胜 3 平局
    public int GameOverReason;              // GameResultType
    public int result_total_round;
    public int result_game_id;
    public int currentRound;
    public int totalRound;

    // 队伍与场地
    public TeamUIData[] teamInfos;
    public AirplaneStatusNotify redAirplaneStatus;      // 收到前为 null
    public AirplaneStatusNotify blueAirplaneStatus;
    public RuneSync redRune;
    public RuneSync blueRune;
    public AirportSync redAirport;
    public AirportSync blueAirport;
    public AttackRuneStatus[] attackRuneStatus;
    public IslandEnergyData islandInfo;
    public SHIELDDATA baseShield;
    public SiloDevStatusSyncData siloData;
    public RFIDSync rfidSync;
    public SupplySync[] supplyStatus;       // 下标为补给站 id 1~4
    public SundryInfo sundryInfo;
    public ExchangeDataPro[] exchange_pro_data;         // 0 红方 1 蓝方
    public byte performance_hero;
    public byte performance_infantry;
    public bool islocal;
    public Sprite redSchoolIcon;
    public Sprite blueSchoolIcon;

    // 上电状态，0 为未上电
    public int ChassisPower;
    public int ShooterPower;
    public int PanPower;

    // 图传
    public int tx_connect;                  // TxConnectState
    public int current_freq;
    public int current_speed_rate;
    public int current_tx_temperature;
    /// <summary>
    /// A new instance starts as 255 (not activated) rather than 0.
    /// </summary>
    public int current_country_code = 255;  // 255 未激活
    public bool oldVideoIsPlaying;

    // 客户端版本
    public int[] Version = new int[4] { 1, 0, 0, 0 };

    // 自定义 UI 数据
    public float data1;
    public float data2;
    public float data3;
    public byte mask;

    // 设置
    public bool setGunSight;
    public bool setControlType;

    /// <summary>
    /// Private, so the only instance comes from Instance. It runs inside the lock on first access.
    /// </summary>
    private ClientDataManager()
    {
        // 256 slots let any byte id index directly; for example, robotsData[107] is the blue id
        // RobotStatusManager.RobotID.Guard_BLUE. Slot i is built with id i, so its robotType comes
        // from that id.
        robotsData = new RobotUIData[ROBOT_DATA_COUNT];
        for (int i = 0; i < ROBOT_DATA_COUNT; i++)
        {
            robotsData[i] = new RobotUIData((byte)i);
        }
        rdata = robotsData[0];

        teamInfos = new TeamUIData[2];
        for (int i = 0; i < teamInfos.Length; i++)
        {
            teamInfos[i] = new TeamUIData();
        }

        // Five slots let supply ids 1~4 index directly. Slot 0 also holds an empty SupplySync, so
        // iterating the whole array visits one extra entry.
        supplyStatus = new SupplySync[5];
        for (int i = 0; i < supplyStatus.Length; i++)
        {
            supplyStatus[i] = new SupplySync();
        }

        // Index 0 is red and 1 is blue, the same coding as ClientTeamID.
        exchange_pro_data = new ExchangeDataPro[2];
        for (int i = 0; i < exchange_pro_data.Length; i++)
        {
            exchange_pro_data[i] = new ExchangeDataPro();
        }

        // Only the array is created here. Its two elements keep their default value, unlike the
        // arrays filled above.
        attackRuneStatus = new AttackRuneStatus[2];
    }

    // 场上的机器人：红方 1~11，蓝方 101~111（与同步包的 22 个下标一一对应）
    public IEnumerable<RobotUIData> GetRobotDataIterator()
    {
        for (int id = 1; id <= 11; id++)
        {
            // Yields in order, so item k pairs with sync index k. For example, k = 0..10 gives red
            // ids 1..11 and k = 11 gives id 101. The iterator is lazy, so each enumeration reads
            // robotsData as it is at that moment.
            yield return robotsData[id];
        }
        for (int id = 101; id <= 111; id++)
        {
            yield return robotsData[id];
        }
    }
}

// 队伍信息（界面用）
public class TeamUIData
{
    public string team_name;
    public string college_name;
    public int score;
    public int totalHP;
    public int totalHurt;
    public int coinNum;
    public int bloodPackNum;
    public int gainPointData;
    public int BigBulletAvailableNum;
    public int BigBulletQuotaNum;
    public int BigBulletCanBuyNum;
    public int SmallBulletAvailableNum;
    public int SmallBulletQuotaNum;
    public int SmallBulletCanBuyNum;
}

// 单个机器人的数据
public class RobotUIData
{
    public byte robotID;
    public byte robotType;

    /// <summary>
    /// Created together with the object, so reads never see null. ClearData replaces it with a new
    /// instance.
    /// </summary>
    public RobotDynamicStatus robotStatus = new RobotDynamicStatus();
    public RobotModuleData robotModule = new RobotModuleData();
    /// <summary>
    /// ClearData clears both lists in place, so a caller holding a list sees it empty. robotStatus
    /// and robotModule are instead replaced with new objects.
    /// </summary>
    public List<BuffData> buffSlots = new List<BuffData>();
    public List<RFIDData> rfidSlots = new List<RFIDData>();
    public S2C_性能体系_Notify_数据 performance;

    // 血量、等级
    public int curHP;
    public int fixHP;
    public int level;
    public float exp;
    public float levelUpExp;
    public float expOffer;
    public float curRebornCD;
    public int warningCredit;
    public int current_performance_point;
    public int hpLevel;
    public int chassisPowerLevel;
    public int shootSpeedLevel;
    public hp_change_detail_val RTSHpChangeVal;
    public int byAttackTotal;
    public int murderId;

    // 位置：x y z，w 为朝向
    public Vector4 position;

    // 底盘功率
    public float curPower;
    public float fixPower;
    public float cachePower;
    public float fixCachePowerRecoverableThreshold;
    public float fixCachePowerUnrecoverableThreshold;

    // 发射机构：small 为 17mm（1、2 号），big 为 42mm
    public float smallSpeed;
    public float smallFixSpeed;
    public float smallCurHeat;
    public float smallFixHeat;
    public float smallFrequence;
    public float smallSpeed2;
    public float smallFixSpeed2;
    public float smallCurHeat2;
    public float smallFixHeat2;
    public float smallFrequence2;
    public float bigSpeed;
    public float bigFixSpeed;
    public float bigCurHeat;
    public float bigFixHeat;
    public float bigFrequence;

    // 发弹量与剩余弹量
    public int bulletSum;
    public int golfSum;
    public int golf_left_sum;
    public int small_shooter1_sum;
    public int small_shooter1_left_sum;
    public int small_shooter2_sum;
    public int small_shooter2_left_sum;

    // 选手自定义数据
    public float customData1;
    public float customData2;
    public float customData3;
    public byte mask;

    public RobotUIData(byte id)
    {
        robotID = id;
        // robotType is derived once from the id; ClearData leaves it unchanged.
        robotType = (byte)Utility.GetRobottypeByRobotID(id);
    }

    // 清空同步来的数据，保留 id 与类型
    public void ClearData()
    {
        // The old object is replaced, not reset, so code that cached the previous
        // RobotDynamicStatus keeps seeing its old values.
        robotStatus = new RobotDynamicStatus();
        robotModule = new RobotModuleData();
        buffSlots.Clear();
        rfidSlots.Clear();
        // default sets clientid to 0 and leaves the data array null, so readers must check data
        // before indexing it.
        performance = default(S2C_性能体系_Notify_数据);

        curHP = 0;
        fixHP = 0;
        level = 0;
        exp = 0;
        levelUpExp = 0;
        expOffer = 0;
        curRebornCD = 0;
        warningCredit = 0;
        current_performance_point = 0;
        hpLevel = 0;
        chassisPowerLevel = 0;
        shootSpeedLevel = 0;
        RTSHpChangeVal = default(hp_change_detail_val);
        byAttackTotal = 0;
        murderId = 0;
        // Resets all four components to zero, including the heading in w.
        position = default(Vector4);

        curPower = 0;
        fixPower = 0;
        cachePower = 0;
        fixCachePowerRecoverableThreshold = 0;
        fixCachePowerUnrecoverableThreshold = 0;

        smallSpeed = 0;
        smallFixSpeed = 0;
        smallCurHeat = 0;
        smallFixHeat = 0;
        smallFrequence = 0;
        smallSpeed2 = 0;
        smallFixSpeed2 = 0;
        smallCurHeat2 = 0;
        smallFixHeat2 = 0;
        smallFrequence2 = 0;
        bigSpeed = 0;
        bigFixSpeed = 0;
        bigCurHeat = 0;
        bigFixHeat = 0;
        bigFrequence = 0;

        bulletSum = 0;
        golfSum = 0;
        golf_left_sum = 0;
        small_shooter1_sum = 0;
        small_shooter1_left_sum = 0;
        small_shooter2_sum = 0;
        small_shooter2_left_sum = 0;

        customData1 = 0;
        customData2 = 0;
        customData3 = 0;
        mask = 0;
    }
}

// 机器人状态（RobotStatusNotify）
public class RobotStatus
{
    public bool connState;
    public bool joinState;
    public bool survivalState;
    public uint deathSubState;              // 10 罚下
    public bool moduleOnline;
    public bool batteryLow;
    public bool wifiWeak;
    public bool idConflict;
}

// 同一份状态的另一个名字
public class RobotDynamicStatus : RobotStatus
{
}

// 机器人模块在线状态（RobotModuleErrorInfo）
public class RobotModuleData
{
    public bool powerModule;
    public bool pm;
    public int rfidNum;
    /// <summary>
    /// rfid, blood, smallShooterDetect and strike have fixed lengths 2, 3, 2 and 10. The matching
    /// *Num counts are separate fields, and nothing here keeps them within those lengths.
    /// </summary>
    public bool[] rfid = new bool[2];
    public int bloodNum;
    public bool[] blood = new bool[3];
    public int smallShooterDetectNum;
    public bool[] smallShooterDetect = new bool[2];
    public int bigShooterDetectNum;
    public bool bigShooterDetect;
    public bool hasExShooter;
    public int uwbNum;
    public bool uwb;
    public int strikeNum;
    public bool[] strike = new bool[10];
    public int cameraNum;
    public bool camera;
    public int capNum;
    public bool cap;
}

// buff（BuffDataSync），列表中的元素原地修改
public class BuffData
{
    public ulong role_uid;
    public ulong buff_uid;
    public uint buff_tid;
    public uint buff_level;
    public byte buff_visible;
    public float buff_max_time;             // -1 永久
    public float buff_left_time;
    public string msg_params;               // 逗号分隔的参数
}

// 机器人所在的 RFID 卡（RFIDNotify）
public class RFIDData
{
    // 补血点卡的类型
    private const byte HP_POINT_TYPE = 1;

    /// <summary>
    /// Type 1 marks an HP point for CheckLeagueHPPoint. Other values are stored but not interpreted
    /// here.
    /// </summary>
    public byte type;
    public byte area;                       // 所属方：1 红 2 蓝
    public byte data0;
    public byte data1;
    public byte data2;
    public byte data3;
    public byte data4;
    public byte data5;

    /// <summary>
    /// Compares all eight fields by value. Two nulls are equal, and one null is not. For example,
    /// two distinct objects with type 1, area 2 and equal data0..data5 compare true.
    /// </summary>
    public static bool RFIDDataCompare(RFIDData a, RFIDData b)
    {
        if (a == null || b == null)
        {
            return a == b;
        }
        return a.type == b.type && a.area == b.area
            && a.data0 == b.data0 && a.data1 == b.data1 && a.data2 == b.data2
            && a.data3 == b.data3 && a.data4 == b.data4 && a.data5 == b.data5;
    }

    // 是否在己方补血点上，team：1 红 2 蓝
    public static bool CheckLeagueHPPoint(List<RFIDData> slots, int team)
    {
        // A null list means no cards, so the result is false.
        if (slots == null)
        {
            return false;
        }
        // Returns on the first match, and an empty list gives false. Elements must be non-null
        // because slots[i].type is read without a check. team uses area's 1/2 coding, so a 0/1
        // team id such as ClientTeamID needs 1 added first; for example, blue 1 becomes 2.
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].type == HP_POINT_TYPE && slots[i].area == team)
            {
                return true;
            }
        }
        return false;
    }
}
