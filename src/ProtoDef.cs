/*
 * Builds a table from numeric message ids to the types that describe each message body, and
 * exposes each id as a static int field. Every field initializer calls DefType, which creates the
 * shared typeArr on first use, stores the type at the id's index and returns the id. So a field
 * such as RobotLoginReq both equals 1 and registers its body type as a side effect. GetType then
 * looks types up by id. Ids are scattered across ranges rather than listed in order: the number
 * alone picks the slot, and for a reused number the later registration in textual order would win.
 */
using System;


/// <summary>
/// 命令类型定义
/// </summary>
public static class ProtoDef
{
    /// <summary>
    /// 最多支持的协议类型定义 
    /// </summary>
    public const int MAX_PROTOID = 1000;

    //机器人ID：6/106为空中机器人，10/110为基地（见 Utility.GetRobottypeByRobotID）
    public enum RobotID
    {
        ROBOT_ID_AIRPLANE = 6,
        ROBOT_ID_BASE = 10,
        /// <summary>
        /// The blue ids are the red ones plus 100 (6 → 106, 10 → 110), the same offset StuComUserID
        /// uses between red and blue robots.
        /// </summary>
        ROBOT_ID_BLUE_AIRPLANE = 106,
        ROBOT_ID_BLUE_BASE = 110,
    }


    //中心发送消息到裁判系统
    public static int ServerToExt  = DefType(32,typeof(CommunicationByteData));

    //裁判系统发送消息到中心 
    public static int ExtToServer = DefType(33,typeof(CommunicationByteData));


    //	中心发送消息到客户端
    public static int ServerToClient = DefType(111, typeof(CommunicationByteData));

    //	客户端发送消息到中心
    public static int ClientToServer = DefType(112, typeof(CommunicationByteData));

    //学生PC发送消息到中心
    public static int StudentPCToClient = DefType(113, typeof(CommunicationByteData));



    /// <summary>
    /// Each field holds exactly the number passed to DefType, because DefType returns its id. These
    /// are plain static ints, not const, so they cannot be used as switch case labels.
    /// </summary>
    public static int LoginClientReq = DefType(101, typeof(ClientLoginReq));
    public static int LoginClientAck = DefType(102, typeof(ClientLoginAck));

    public static int GMCommand = DefType(103, typeof(GameMangerCommand));
    public static int CurGameProgressAck = DefType(104, typeof(CurrentProgress));

    public static int FirstSyncAck = DefType(105, typeof(FirstSync));
    public static int RobotStatusNotifiy = DefType(106, typeof(RobotStatusNotify));
    public static int TeamNameAndLogoAck = DefType(107, typeof(S1ProtoTeamInfoNotify));
    public static int MapOffsetAck = DefType(108, typeof(MapAngleOffset));

    /// <summary>
    /// Query and ack use different ids but the same body type, so GetType alone cannot tell which
    /// direction a ClientVersion body came from. The id has to be kept alongside the body.
    /// </summary>
    public static int ClientVersionQuery = DefType(109, typeof(ClientVersion));
    public static int ClientVersionAck = DefType(110, typeof(ClientVersion));

    /// <summary>
    /// Registration jumps from 113 to 119 here. Slots 114–118 stay empty, and GetType returns null
    /// for them.
    /// </summary>
    public static int ClientHeartBeat = DefType(119, typeof(ClientHeartBeatData));
    public static int ClientHeartBeatAck = DefType(120, typeof(ClientHeartBeatDataAck));
    public static int ServerSyncAck = DefType(121, typeof(ServerSync));
    public static int ChatAck = DefType(122, typeof(chat_message));
    //比赛中事件通知
    public static int HitNotify = DefType(123, typeof(HitNotify));
    public static int FirstBlood = DefType(124, typeof(first_blood));
    public static int WarningAck = DefType(125, typeof(WarningNotify));
    public static int OverLimit = DefType(126, typeof(OverLimitNotify));
    public static int WeaponFire = DefType(127, typeof(WeaponFireNotify));
    /// <summary>
    /// The field and the type share the name BuffNotify, but typeof only resolves type names. So
    /// this registers the BuffNotify type, not the int field being declared.
    /// </summary>
    public static int BuffNotify = DefType(128, typeof(BuffNotify));
    public static int RobotDeathNotify = DefType(129, typeof(RobotDeathNotify));
    public static int ResultDataAck = DefType(130, typeof(ResultDataInfo));
    public static int JudgeMessage = DefType(131, typeof(JudgeMessage));
    public static int GameFinish = DefType(132, typeof(GameFinish));

    public static int AddBulletNotify = DefType(133, typeof(AddBulletNotify));
    public static int RobotUpgradeNotify = DefType(134, typeof(RobotUpgradeNotify));
    public static int RobotResurgenceNotify = DefType(135, typeof(RobotResurgenceNotify));
    public static int BaseDefenceNotify = DefType(136, typeof(BaseDefenceNotify));

    public static int AirplaneStatusInfo = DefType(137, typeof(AirplaneStatusNotify));
    public static int AirplaneCtrlReq = DefType(138, typeof(AirplaneCtrlReq));
    public static int KillAchievement = DefType(139, typeof(KillAchievementData));
    public static int ShowMessage = DefType(140, typeof(ShowMessage));
    public static int TuchuanSpeed = DefType(141, typeof(vtm_speed_sync));

    //2018----
    //比赛中事件通知
    public static int ServerBaseSyncAck = DefType(142, typeof(ServerBaseSync));
    public static int RuneSyncAck = DefType(143, typeof(AttackRuneStatusSyncData));
    public static int MagazineSyncAck = DefType(144, typeof(MagazineStatusSyncData));
    public static int FirePointSyncAck = DefType(145, typeof(FirePointStatusSyncData));
    public static int GameModeAck = DefType(146, typeof(GameModeSync));
    public static int RobotConnectStatus = DefType(147, typeof(RobotConnectStatusSync));
    public static int ClientStatus = DefType(148, typeof(ClientStatusSync));
    public static int AllClientStatus = DefType(149, typeof(AllClientStatusSync));
    public static int ServerVersionAck = DefType(150, typeof(ServerVersion));
    public static int ICRAResultAck = DefType(151, typeof(ICRAResultSync));
    public static int ServerLogNotify = DefType(152, typeof(ServerLogNotify));
    public static int BaseRobotDevSyncAck = DefType(153, typeof(BaseRobotDevStatusSyncData));
    public static int ServerMapSync = DefType(154, typeof(ServerMapSync));
    public static int AmorLifeNotify = DefType(155, typeof(AmorLifeNotify));

    public static int GroundLightNotify = DefType(156, typeof(GroundLightStatusSyncData));
    public static int GameSysUploadResultNotify = DefType(157, typeof(GameResultUploadToGameSys));
    public static int UpdateSupplyDataSync = DefType(158, typeof(SupplySync));
    public static int SchoolNameToLog = DefType(159, typeof(SchoolNameTolog));
    public static int IslandEnergyDataSync = DefType(160, typeof(IslandEnergyData));

    //ai接口协议 2018.10.3
    public static int AILoginReq = DefType(161, typeof(AILoginReq));
    public static int AILogoutReq = DefType(162, typeof(AILogoutReq));
    public static int AICtrlReq = DefType(163, typeof(AICtrlReq));
    public static int AIDataSync = DefType(164, typeof(AIDataSync));
    public static int AIRoboEmer = DefType(165, typeof(AIRoboEmer));

    //技术体系
    public static int TechRoboCtrlReq = DefType(166, typeof(TechRoboCtrlReq));
    public static int TechRoboEmer = DefType(167, typeof(TechRoboEmer));
    public static int TechStudentDataSync = DefType(168, typeof(TechStudentDataSyncToClient));

    //服务器控制端
    public static int MessageToServerUI = DefType(169, typeof(ServerUIMessage));

    public static int ConfirmResendOrder = DefType(170, typeof(ConfirmResendOrder));




    //中期赛 编号：200-399-----
    public static int RuneSync = DefType(205, typeof(RuneSync));
    public static int RuneControl = DefType(206, typeof(RuneControl));
    public static int RuneNotify = DefType(207, typeof(RuneNotify));

    public static int ElevatorSync = DefType(208, typeof(ElevatorSync));
    /// <summary>
    /// Ids in this group are not contiguous (208, then 211, 212, 215). Unused slots such as 209
    /// stay null, which GetType reports the same way as an id registered with a null type.
    /// </summary>
    public static int ElevatorNotify = DefType(211, typeof(ElevatorNotify));
    public static int AirportSync = DefType(212, typeof(AirportSync));

    public static int SafetySync = DefType(215, typeof(SafetySync));

    public static int SyncRobotModuleErrorInfo = DefType(217, typeof(RobotModuleErrorInfo));

    //2019.7.23 场地灯效
    public static int StieLightEffect = DefType(218, typeof(SiteLight_Ack_Report));

    //2019.9.17 机器人灯效
    public static int LightStatusNotify = DefType(219, typeof(Device_LightEffect_Commond));

    // 图传时延测试消息号
    public static int TestTimeDelayClientData = DefType(220, typeof(TestTimeDelayClientData));
    public static int TestTimeDelayClientComplete = DefType(221, typeof(TestTimeDelayClientComplete));
    /// <summary>
    /// Data and its ack (220 and 222) share TestTimeDelayClientData, so the direction is carried
    /// only by the id.
    /// </summary>
    public static int TestTimeDelayClientDataAck = DefType(222, typeof(TestTimeDelayClientData));
    public static int TestTimeDelayClientRecord = DefType(223, typeof(TestTimeDelayClientRecord));
    public static int CustomControlData = DefType(224, typeof(ClientCustomControlData));
    public static int SundryInfoSync = DefType( 225, typeof( SundryInfo ) );

    public static int RFIDEffect = DefType(226, typeof(RFIDEffectSync));

    public static int RobotHurtValue = DefType(227, typeof(RobotHurtData));

    public static int ScreenHeartTick = DefType(228, typeof(Screen_Heart_Tick));
    public static int SchoolName = DefType(229, typeof(SchoolNameToScreenCap));
    public static int PerformanceSync = DefType(230, typeof(PerformanceSync));
    public static int ShieldData = DefType(231, typeof(SHIELDDATA));//高级护盾
    //基地发射机构
    public static int SiloSyncAck = DefType(232, typeof(SiloDevStatusSyncData));
    public static int TestModeAck = DefType(233, typeof(TestModeAckData));//测试模式
    public static int IslandNotify = DefType(234, typeof(IslandNotify));

    public static int RFIDSync = DefType(235, typeof(RFIDSync));
    public static int SiloCtrlReq = DefType(236, typeof(SiloCtrlReq));

    public static int RobotEXPNotify = DefType(237, typeof(RobotExpAddData));
    public static int MotoDoorSyncAck = DefType(238, typeof(MotoDoorDevStatusSyncData));

    public static int CapException=DefType(239,typeof(ExceptionCapData));
    public static int RecoverCardException = DefType(240, typeof(ExceptionRecoverCardData));

    public static int RecoverCardStatus = DefType(241, typeof(RecoverCardStatus));

    public static int FeipoDataSync = DefType(242,typeof(FeipoData));

    /// <summary>
    /// Identifiers with Chinese characters are valid C#. Only the number 243 and the type go into
    /// the table, so the field name plays no part in lookup.
    /// </summary>
    public static int S2C_性能体系_Notify_数据 = DefType(243, typeof(S2C_性能体系_Notify_数据));
    public static int C2S_性能体系_Req_设置底盘类型 = DefType(244, typeof(C2S_性能体系_Req_设置性能类型));
    public static int S2C_性能体系_Ack_设置底盘类型 = DefType(245, typeof(S2C_性能体系_Ack_设置性能类型));
    public static int S2C_中心增益点_Notify_添加血包 = DefType(246, typeof(S2C_中心增益点_Notify_添加血包));
    public static int LineupWarning = DefType(247, typeof(LineupWarning));
    public static int TeamLogoNotify = DefType(248, typeof(S1ProtoTeamLogoNotify));
    public static int KickOffRobotNotify = DefType(249, typeof(KickOffRobotNotify));
    public static int S2C_中心增益点_Notify_状态切换 = DefType(250, typeof(S2C_中心增益点_Notify_状态切换));

    //新加标题和标语 2021.3.17
    public static int SendEventTileZone = DefType(421, typeof(EventTitleAndZoneNotify));




    //2020年国赛添加
    public static int ExchangeStateNotify = DefType(440, typeof(ExchangeStateNotify));

    public static int GripperStateNotify = DefType(441, typeof(GripperStateNotify));
    public static int GripperReleasePreNotify = DefType(442, typeof(GripperReleasePreNotify));
    public static int RaderInfoToClient = DefType( 443, typeof( RaderInfoToClient ) );
    public static int MissleInfoNotify = DefType( 444, typeof( MissleInfoNotify ) );
    public static int MapClickInfo = DefType( 445, typeof( MapClickInfoNotify ) );
    public static int MissleOverSpeedNotify = DefType(446, typeof(MissleOverSpeedNotify));
    public static int MineralExchangeNotify = DefType(447, typeof(MineralExchangeNotify));
    public static int MineralInfoSync = DefType(448, typeof(MineralInfoSync));



    //经济系统-----
    public static int C2S_经济系统_Req_兑换子弹 = DefType(474, typeof(C2S_经济系统_Req_兑换子弹));
    public static int S2C_经济系统_Ack_兑换子弹 = DefType(475, typeof(S2C_经济系统_Ack_兑换子弹));
    public static int S2C_经济系统_Notify_数据 = DefType(476, typeof(S2C_经济系统_Notify_数据));
    public static int S2C_设备上电状态_Notify = DefType(477, typeof(S2C_设备上电状态_Notify));


    public static int MissileHitNotify = DefType(478, typeof(MissileHitNotify));

    public static int SiloEnvDoorOpenCloseNotify = DefType(482, typeof(SiloEnvDoorOpenCloseNotify));

    public static int CheckInTimeStampNotify = DefType(483, typeof(CheckInTimeStampNotifyData));

    public static int BuffDataSync = DefType(484, typeof(BuffDataSync));

    //比赛数据
    public static int ReLoginDataSync =DefType(485, typeof(ReLoginDataSync));

    public static int RFIDNotify=DefType(486, typeof(RFIDNotify));
    //前哨战添加
    public static int OutpostDeviceNotify = DefType(487, typeof(OutpostDeviceStatusSync));
    //科技能源赛
    public static int ExchangeProStateNotify = DefType(488, typeof(ExchangeProState));

    #region  增加大能量机关相关协议 2020.7.4


    //技术体系20200720修改 大能量机关
    public static int MagazineReq = DefType( 51,typeof( tMagazineUpLinkData ) );
    /// <summary>
    /// This group runs from 51 to 66, and the groups below continue through 97. Like every other
    /// group it writes into the same typeArr, so these numbers must stay clear of 1–36 and of
    /// everything from 101 upward.
    /// </summary>
    public static int MagazineAck = DefType( 52,typeof( tMagazineDownLinkData ) );
    public static int MagazineStatusReq = DefType( 53,typeof( tMagazineUpStatus ) );

    public static int RobotOnBigAttackBuffRFIDReq = DefType( 54,typeof( tRobotOnAttackRuneRFID ) );

    public static int BigAttackBuffReq = DefType( 55,typeof( tMainBuffUpLinkData ) );

    public static int BigAttackBuffAck = DefType( 56,typeof( tMainBuffDownLinkData ) );

    public static int TimeCountAck = DefType( 57,typeof( tTimeCounterLinkData ) );

    public static int BaseRobotDevReq = DefType( 58, typeof( baseShellStatus ) );
    public static int BaseRobotDevAck = DefType( 59, typeof( baseShellControl ) );

    public static int BigAttackBuffHitReq = DefType(60, typeof(AttackRuneHitReq));
    public static int BigAttackHeartBeat = DefType(61, typeof(HeartBeat));

    public static int GroundLightEffectBlockHouse = DefType( 62, typeof( LightEffectBlockHouse ) );

    public static int BigAttackErrorCode = DefType(63, typeof(ErrorInfo));

    public static int GroundLightEffectRecoverPoint = DefType( 64, typeof( LightEffectRecoverPoint ) );
    public static int GroundLightEffectBaseDevice = DefType(65, typeof(LightEffectBaseDevice));

    public static int GroundLightEffectHeartBeat = DefType(66, typeof(LightEffectHeartBeat));
    #endregion

    #region 增加补给站相关协议 2020.8.2
    /// <summary>
    /// The supply messages continue at 67, right after the group above ended at 66. From 69 on,
    /// each request takes an odd id and its ack the following even one (69/70, 71/72, 73/74,
    /// 75/76).
    /// </summary>
    public static int SetSupplyStateReq = DefType(67, typeof(SetSupplyStateReq));
    public static int SupplyStateReport = DefType(68, typeof(SupplyReport));
    public static int SupplyReloadReq = DefType(69, typeof(SupplyReloadReq));
    public static int SupplyReloadAck = DefType(70, typeof(SupplyReloadAck));
    public static int SupplyFreedReq = DefType(71, typeof(SupplyFreedReq));
    public static int SupplyFreedAck = DefType(72, typeof(SupplyFreedAck));
    public static int SupplyExportReq = DefType(73, typeof(SupplyExportReq));
    public static int SupplyExportAck = DefType(74, typeof(SupplyExportAck));
    public static int SupplyClearScaleReq = DefType(75, typeof(SupplyClearScaleReq));
    public static int SupplyClearScaleAck = DefType(76, typeof(SupplyClearScaleAck));
    #endregion
    
    #region 增加飞机自动泊车相关协议 2020.9.11
    /// <summary>
    /// Ids 77–79 are left unregistered between the supply group and this one, which uses 80–84.
    /// </summary>
    public static int AirPlaneParkingCtrlReq = DefType(80, typeof(AirPlaneParkingControl));
    
    public static int AirplaneParkingReq = DefType(81, typeof(AirplaneParkingStatus));
    public static int AirplaneParkingSet = DefType(82, typeof(AirplaneParkingAck));
    public static int AirplaneParkingInit = DefType(83, typeof(AirplaneParkingCalib));
    
    public static int AirplaneParkLedControl = DefType(84, typeof(AirPlaneParkLed));
    #endregion

    #region 增加2019能量机关相关协议 2020.9.18
    public static int Energy2019StateReport = DefType(85,typeof(energy_state_upload_t));
    public static int Energy2019SetArmLight = DefType(86,typeof(energy_set_arm_light));
    public static int Energy2019SetArmRotate = DefType(87,typeof(energy_set_arm_rotate));
    public static int Energy2019ArmorHitUpload = DefType(88,typeof(energy_armor_hit_upload_t));
    #endregion

    #region 增加电梯相关协议 2020.9.18
    public static int ElevatorReport = DefType(89,typeof(ElevatorReport));
    public static int ElevatorControl_All = DefType(90,typeof(ElevatorReq_ControlAll));
    public static int ElevatorControl_Single = DefType(91,typeof(ElevatorReq_ControlSingle));
    #endregion



    #region 增加安全系统相关协议 2020.10.30
   // 阻拦机构
   public static int Safety_LiftControl = DefType(92 , typeof(LiftControlReq));
   public static int Safety_LiftReport = DefType(93 , typeof(LiftReport));

   //抓拿机构
   public static int Safety_FlycatControl = DefType(94 , typeof(FlycatControlReq));
   public static int Safety_FlycatReport = DefType(95 , typeof(FlycatReport));
   //反馈收添加的消息-激光
   public static int Safety_LiftAck = DefType(96 , typeof(LiftAck));
   public static int Safety_FlycatAck = DefType(97 , typeof(FlycatAck));
    #endregion



    //以下的消息 为学生端通讯消息
    // Robot Req
    //机器人登陆
    public static int RobotLoginReq = DefType(1, typeof(RobotLoginReq));
    public static int RobotLoginAck = DefType(2, typeof(RobotLoginAck));
    //机器人发送状态信息
    public static int RobotStatusReq = DefType(3, typeof(pkg_robot_status_t));
    public static int CustomDataReq = DefType(4, typeof(student_custom));
    //机器人开火
    public static int WeaponFireReq = DefType(6, typeof(weapon_fire_event_t));
    public static int RobotDataSyncAck = DefType(7, typeof(robots_data_sync));
    public static int RobotControlAck = DefType(8, typeof(CONTROL_CMD_T));
    //机器人被击打
    public static int OnHitReq = DefType(9, typeof(on_hit_event_t));
    public static int OrderServerReq = DefType(10, typeof(order_server_event_t));
    public static int RfidReq = DefType(11, typeof(RobotRfidData));
    //2018.12.01 添加配置表相关
    public static int ConfigTabAck = DefType(12, typeof(RobotInitCfgTab));
    /// <summary>
    /// A null type registers an id with no body type. GetType(13) returns null, the same result as
    /// for an id never registered, so null does not by itself mean an unknown id.
    /// </summary>
    public static int ConfigTabReq = DefType(13, null);
    //2019.09.09 查询机器人信息
    public static int QueryInfoResult = DefType(14, typeof(QueryRobotInfoResult));
    public static int QueryInfo = DefType(15, null);

    
    //技术体系链路
    public static int TechRobotDeviceCtrlAck = DefType(16, typeof(TechSeverToDevice_t));
    public static int TechRobotDeviceUploadReq = DefType(17, typeof(TechDeviceToServer_t));

    #region 图传时延测试
    // 图传时延测试（触发阶段）下行链路协议
    public static int TestTimeDelayDownData = DefType(20, typeof(TestTimeDelayDownData));
    /// <summary>
    /// Ids 20, 21 and 22 all map to TestTimeDelayDownData, so the phase of the test is carried only
    /// by the id.
    /// </summary>
    public static int TestTimeDelayDownComplete = DefType(21, typeof(TestTimeDelayDownData));
    public static int TestTimeDelayDownDataAck = DefType(22, typeof(TestTimeDelayDownData));
    public static int TestTimeDelayDownRecord = DefType(23, typeof(TestTimeDelayDownRecord));

    // 图传时延测试（触发阶段）上行链路协议
    public static int TestTimeDelayUpStart = DefType(24, typeof(TestTimeDelayUpStartAck));
    public static int TestTimeDelayUpData = DefType(25, typeof(TestTimeDelayUpData));
    public static int TestTimeDelayUpRecord = DefType(26, typeof(TestTimeDelayUpRecord));
    /// <summary>
    /// The up-link ids 25 and 27 share TestTimeDelayUpData in the same way.
    /// </summary>
    public static int TestTimeDelayUpDataAck = DefType(27, typeof(TestTimeDelayUpData));

    #endregion


    public static int RobotResultAck = DefType(28, typeof(RobotResultAck));
    public static int RobotBuffAck = DefType(29, typeof(RobotBuffAck));

    //2018 英雄机器人模块生命值相关
    public static int AmorLifeReq = DefType(30, typeof(AmorLife));
    /// <summary>
    /// Ids 31 and 34 below are also registered with null and resolve to no type.
    /// </summary>
    public static int BaseAmorRestart = DefType(31, null);

    public static int CMD_SYCN_TIME_REQUEST = DefType(34, null);
    public static int CMD_SYCN_TIME_INFO = DefType(35, typeof(syncTimeInfo));
    public static int CMD_MoudleLifeReq = DefType(36, typeof(RobotMoudleLife));
    #region 图传
    /// <summary>
    /// Of the eight ids 401–408, five register null. Only 401, 403 and 405 have a body type to look
    /// up.
    /// </summary>
    public static int CMD_ID_QUERY_COUNTRY_CODE = DefType(401, typeof(COUNTRY_CODE_ACK));
    public static int CMD_ID_SET_COUNTRY_CODE = DefType(402, null);
    public static int CMD_ID_SET_FREQ_ID = DefType(403,typeof( DUSS_MB_CMD_HDVT_SET_CONFIG__INFO ));
    public static int CMD_ID_QUERY_FREQ_ID = DefType(404, null);
    public static int CMD_ID_HEART_BEAT = DefType(405,typeof( VideoHeartBeat ));
    public static int CMD_ID_RESTART = DefType(406, null);
    public static int CMD_ID_RECV_CUSTOM_DATA = DefType(407, null);
    public static int CMD_ID_SEND_CUSTOM_DATA = DefType(408, null);
    #endregion


    /// <summary>
    /// Returns the body type stored for id, or null when id is negative, 1000 or more, never
    /// registered, or registered with null. Example: GetType(128) gives typeof(BuffNotify), while
    /// GetType(-1) and GetType(1000) give null without touching the array. Reading typeArr forces
    /// the static field initializers to have run, so the table is complete by the first call.
    /// </summary>
    public static System.Type GetType(int id)
    {
        // The bounds match the array length MAX_PROTOID, so the indexing below cannot throw.
        if (id >= 0 && id < MAX_PROTOID)
        {
            return typeArr[id];
        }
        else
        {
            return null;
        }
    }



    /// <summary>
    /// This field must stay without an initializer. Field initializers run in textual order, and
    /// this declaration comes after every DefType call. An initializer here would replace the
    /// filled array with a fresh one (or null) once registration had finished.
    /// </summary>
    static Type[] typeArr ;
    /// <summary>
    /// Stores type at slot id and hands id back, so the calling field gets that number. The array
    /// is created on the first call, because the fields above are initialized before this class's
    /// own declarations are reached.
    /// </summary>
    static int DefType(int id , Type type)
    {
        // The null check means the allocation happens once. Every later call reuses the same
        // array.
        if( typeArr == null )
        {
            typeArr = new Type[ MAX_PROTOID ];
        }

        try
        {
            // A duplicate id overwrites silently, so the later registration wins. An id outside
            // 0–999 throws IndexOutOfRangeException here.
            typeArr[id] = type;
        }
        catch ( Exception e )
        {
            // The exception is only logged with its stack trace, and registration carries on with
            // the next field. The out-of-range id is still returned below, so its field holds a
            // number that GetType maps to null.
            Debuger.Log( DebugLogEnum.GAMESERVICE , e.StackTrace );
        }
        return id;
    }
};
