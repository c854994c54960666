// 机器人类型，与 Utility.GetRobottypeByRobotID 的取值一致
// SENTINEL / BLUE_SENTINEL 用来和机器人 id 比较，取哨兵的 id
public enum RobotType
{
    /// <summary>
    /// Several names share a value (HERO and Robot_HERO are 2, ENGINEER and Robot_ENGINEER are 3),
    /// so ToString on such a value may print either name.
    /// </summary>
    INFANTRY = 1,
    HERO = 2,
    ENGINEER = 3,
    AERIAL = 5,
    DART = 6,
    SENTINEL = 7,
    /// <summary>
    /// 107 is SENTINEL plus 100, the offset between red ids 1~11 and blue ids 101~111.
    /// </summary>
    BLUE_SENTINEL = 107,

    Robot_HERO = 2,
    Robot_ENGINEER = 3,
    /// <summary>
    /// Has the same value 4 as eRobotType.WINGMAN.
    /// </summary>
    Robot_SENTRY = 4,
    Robot_UAV = 5,
    Robot_HIELD_TREBUCHET = 6,  // 飞镖发射架
    Robot_OUTPOST = 8,
}

// 机器人类型（哨兵、前哨站）
public enum eRobotType
{
    WINGMAN = 4,
    OUTPOST = 8,
}

// 实体类型
public enum ENTITYTYPE
{
    /// <summary>
    /// 0x80 is 128, above every robot type code listed here.
    /// </summary>
    Base = 0x80,
}

// 机器人类型常量，直接与 byte 比较
public class ROBOT_TYPE
{
    /// <summary>
    /// Plain int constants, so a byte robotType compares without a cast, e.g. rdata.robotType ==
    /// ROBOT_TYPE.HERO.
    /// </summary>
    public const int INFANTRY = 1;
    public const int HERO = 2;
    public const int ENGINEER = 3;
}

// 基地、前哨站的机器人 id
public enum RobotID
{
    /// <summary>
    /// Blue ids are the red ones plus 100: 10 becomes 110 and 11 becomes 111.
    /// </summary>
    R_ID_BASE = 10,
    R_ID_OUTPOST = 11,
    B_ID_BASE = 110,
    B_ID_OUTPOST = 111,
}

public class RobotStatusManager
{
    // robotsData 的下标
    public enum RobotID
    {
        /// <summary>
        /// Guard_RED 7 equals RobotType.SENTINEL, and Outpost_RED 11 equals RobotID.R_ID_OUTPOST,
        /// so these values index robotsData directly.
        /// </summary>
        HeroAerial_RED = 6,
        Guard_RED = 7,
        Outpost_RED = 11,
        HeroAerial_BLUE = 106,
        Guard_BLUE = 107,
        Outpost_BLUE = 111,
    }
}

// 阵营：0 红方，1 蓝方
public enum TeamID
{
    RED = 0,
    BLUE = 1,
    /// <summary>
    /// Left and Right alias RED and BLUE, so a side index and a team index have the same values.
    /// </summary>
    Left = 0,
    Right = 1,
}

public enum TeamSide
{
    Team_Red = 0,
    Team_Blue = 1,
}

public enum ERobotTeamID
{
    TEAM_1 = 0,
    TEAM_2 = 1,
}

// 阵营常量，直接与 byte 比较
public class TEAM
{
    public const int RED = 0;
    public const int BLUE = 1;
}

// 登录状态
public enum LoginStatusEnum
{
    /// <summary>
    /// Every success constant in the login enums below is 1, as is ClientData.HasLogin, so
    /// comparing LoginStatus against any of them gives the same result.
    /// </summary>
    LOGSTATUS_INIT = 0,
    LOGSTATUS_SUCCESS = 1,
}

public enum LoginStatus
{
    LOGIN_SUCCESS = 1,
    Login = 1,
}

public enum CLIENT_LOGIN_STATUS
{
    LOGINED = 1,
}

public enum eLoginStatus
{
    LOGIN = 1,
}

// 登录状态常量，直接与 int 比较
public class ClientData
{
    public const int HasLogin = 1;
}

// 登录结果，与 ClientLoginResult 相同
public enum LoginResult
{
    /// <summary>
    /// Here 0 means success, unlike the login-status enums above, where success is 1.
    /// </summary>
    RESULT_SUCCEED = 0,
    RESULT_FAILED_WITH_ALREADY_EXISTS = 1,
    RESULT_FAILED_WITH_SERVER_DENIED = 2,
}

// 用户 id 起点：红方 n 号为 40 + n，蓝方 10n 号为 50 + n
public enum UserSourceEnum
{
    /// <summary>
    /// Following the rule above, red robot 3 has user id 43 and blue robot 103 has user id 53.
    /// </summary>
    SIMULATORUSERID_S1_RED = 40,
}

public class RobotCommProtocol
{
    public enum RobotCampEnum
    {
        ROBOT_RED = 0,
        ROBOT_BLUE = 1,
    }

    public enum RobotTypeEnum
    {
        ROBOT_INVALID = 0,
        ROBOT_HERO = 2,
    }
}

public class GameEvent
{
    // 英雄枪管类型：登录时英雄为 AI，按 1/2 切换为 0/1
    public enum GunType
    {
        AI = 0,
        StdMount = 1,
    }
}

// 比赛阶段（CurrentProgress.curProgress）：
// 1 过渡 2 准备 3 自检 4 倒计时 5 比赛中 6 结束
public enum eGameStatus
{
    /// <summary>
    /// GAMING 5 equals GAME_PROCESS_FLAG.SCHEDULE_AT_COMPETITING and GameProgress.STARTSTARTED, so
    /// checks written against any of them agree.
    /// </summary>
    READY = 2,
    CHECK_PAUSE = 3,
    GAMING = 5,
}

public enum EGameProgressStatus
{
    GameBegin = 1,
    WaitStart = 2,
    DownCount = 3,
    GameStart = 4,
    GameEnd = 6,
}

public enum GAME_PROCESS_FLAG
{
    SCHEDULE_AT_COMPETITING = 5,
}

public enum GameStatus
{
    过渡环节 = 1,
}

// 比赛阶段常量，直接与 int 比较
public class GameProgress
{
    public const int STARTSTARTED = 5;
}

public class GameProgressStatus
{
    /// <summary>
    /// 6 matches EGameProgressStatus.GameEnd and Assets.Script.Game.GameState.GameEnd.
    /// </summary>
    public const int GameFinished = 6;
}

// 比赛模式，gamemode 存其名字
public enum GameMode
{
    /// <summary>
    /// Members get 0 and 1 implicitly. Because gamemode stores the name, Enum.Parse with
    /// "STANDARD_MODE" recovers the member.
    /// </summary>
    STANDARD_MODE,
    Individual_MODE,
}

// 比赛结束原因（ResultDataInfo.gameOverReasonID），16~19 对应 Message_WinReason16~19
public enum GameResultType
{
    /// <summary>
    /// The codes run from 1 to 19 with no gaps.
    /// </summary>
    GameType_DestoryBase = 1,
    GameType_LifeResult = 2,
    GameType_BaseBlood = 3,
    GameType_AllBlood = 4,
    GameType_BaseBloodTime = 5,
    GameType_Manual1 = 6,
    GameType_Manual2 = 7,
    GameType_Manual3 = 8,
    GameType_ALLATKHP = 9,
    GameType_BaseOffline = 10,
    GameType_AllHPRatio = 11,
    GameType_GuardHP = 12,
    GameType_OutpostHP = 13,
    GameType_ALLATK_ROSTER = 14,
    GameType_ALLHPRatio_ROSTER = 15,
    GameType_SMALL_BUFF = 16,
    GameType_BIG_BUFF = 17,
    GameType_MINE_NUM = 18,
    GameType_OWNED_ORE_BUFF = 19,
}

// 扣血类型（HitNotify.hit_type）：1 17mm 2 42mm 4 飞镖 5 超射速 6 超热量 7 超功率 100 导弹
public enum HitType
{
    SHOOT_HIT = 1,
    COLLISION_HIT = 3,
    DART_HIT = 4,
    SPEED_EXCEED_SHOOTER = 5,
    HEAT_EXCEED = 6,
    BULLET_OUT_OF_RANGE = 8,
    SPEED_EXCEED_CHASSIS = 9,
    BOMB_HIT = 100,
}

// 装甲受击提示只处理小于 MAX 的扣血类型
public enum DamageType
{
    /// <summary>
    /// Hit types 1 to 4 pass the less-than-5 test. SPEED_EXCEED_SHOOTER 5 and larger codes such as
    /// BOMB_HIT 100 do not.
    /// </summary>
    MAX = 5,
}

// 死亡原因（RobotDeathNotify.deathReason），顺序同 hp_change_detail_val
public enum RobotDeathReason
{
    Death_OVER_SPEED = 4,
    Death_OVER_POWER = 6,
    Death_OVER_HEAT = 7,
    Death_MODULE_OFFLINE = 8,
    Death_SERVER_KILL = 10,
    Death_HIT_CRASH = 11,
    Death_WIFI_OFFLINE = 12,
}

// 死亡子状态：10 罚下
public enum DeathSubState
{
    SERVER_KILL = 10,
}

public enum eDeathSubState
{
    SENDOFF = 10,
}

// 离场原因（KickOffRobotNotify.reason）
public enum KickOffGameReason
{
    SERVER = 1,
    JUDGER = 2,
    ID_ERROR = 3,
    ID_CONFLICT = 4,
}

public enum KickOffReason
{
    /// <summary>
    /// 5 follows KickOffGameReason's 1~4 in the same reason byte.
    /// </summary>
    CHANGE_ROLE = 5,
}

// buff tid：10006 圣盾复活，10009 无敌，1001021 符文激活
public enum BuffType
{
    RobotResurgenceBuff = 10006,
}

public enum ExistFlag
{
    /// <summary>
    /// 10009 to 10013 are consecutive buff tids, and eBuffBit continues with 10014.
    /// </summary>
    Exist_invincible_buff = 10009,
    Obtain_non_invincible_buff = 10010,
    Lose_UAV_base_shield = 10011,
    Lose_heavy_base_shield = 10012,
    Exist_opponent_vehicles_alone_team_resource = 10013,
}

public enum eBuffBit
{
    BUFF_IMMUNITYSTATUS_GOLF_BIT = 10014,
}

public enum BuffScript
{
    OFFICIAL_BUFF_ACTIVE_SMALL = 1001021,
    OFFICIAL_BUFF_ACTIVE_BIG = 1001022,
}

// buff 变化操作：-1 清空
public enum PropertyStatusOperateType
{
    OP_CLEAR = -1,
}

// 图传连接状态
public enum TxConnectState
{
    Connected = 4,
}

// 自定义 UI 操作：0 空操作 4 清除一个图层 5 全部清除
public enum UIOperateTypeE
{
    NO_ADD = 0,
    CLEAR = 4,
    CLEAN = 5,
}

// 小地图标记
public enum CommandType
{
    MAP_SHOW_FLAG = 1,
}

public enum AirplaneMarkerType
{
    ALL = 1,
}

// 地图标记模式，自定义字母 (Other) 与 PROMPT 同为 5
public enum MarkMapMode
{
    /// <summary>
    /// Other and PROMPT share 5, so a switch over MarkMapMode cannot have separate cases for both;
    /// duplicate case labels do not compile.
    /// </summary>
    Flag = 1,
    A = 2,
    B = 3,
    I = 4,
    Other = 5,
    PROMPT = 5,
}

namespace PowerRune
{
    // 能量机关状态（RuneSync.state）
    public enum PowerRuneStatus
    {
        ACTIVEL_START = 2,
        ACTIVEL_PRE_END = 3,
        ACTIVEL = 4,
        BUFF_SELECT = 7,
        RESULT = 8,
        ACTIVED = 9,
    }
}

namespace GameDataDef
{
    // 飞镖闸门动画
    public enum SiloAnimation
    {
        /// <summary>
        /// Spread and Shrink take 1 and 2 implicitly.
        /// </summary>
        None = 0,
        Spread,
        Shrink,
    }
}

namespace Assets.Script.Game
{
    // 比赛阶段（清空消息用）
    public enum GameState
    {
        BattleBegin_2 = 2,
        BattleBegin_3 = 3,
        GameEnd = 6,
    }

    // 跑马灯消息类型（ShowMessage.msg_enum）
    public enum MarqueeType
    {
        /// <summary>
        /// Numbered from 1 to 19 with no gaps.
        /// </summary>
        AddGoldAuto = 1,
        ExchangeBullet = 2,
        beHitedByMissile = 3,
        S0_ReleaseOre = 4,
        S0_AddTeamGoldByReason = 5,
        S0_OpenSilo = 6,
        S0_WarningCretNofty = 7,
        S0_RobotUpgrade = 8,
        S0_BaseGet42mmDenfenceBuff = 9,
        S0_RuneRoundNofitfy = 10,
        S0_GuardBulletExhausted = 11,
        S0_AutoRobotUseBullets = 12,
        S0_UavOverSpeed = 13,
        S0_GuardChassisPowerOff = 14,
        S0_GuardDuCengClient = 15,
        S0_LostVirtualShield = 16,
        S0_WarningCount = 17,
        S0_GuardGainPoint = 18,
        S0_GainPointState = 19,
    }
}
