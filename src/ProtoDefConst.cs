#pragma warning disable 0414
#pragma warning disable 0169

public class ProtoDefConst
{
    public const string MULTICAST_GROUP_ADDRESS = "239.255.43.22";
    public const int MULTICAST_GROUP_PORT = 53628;
    public const int PERIPHERAL_REMOTE_PORT = 6000;
    public const int PERIPHERAL_LOCAL_PORT = 6000;

    public const int WARNING_THRESHOLD = 2;  // 警告判位填充 现阶段设置为2
    public const int ROBOT_OFFLINE_LIMIT = 5; // 机器人掉线判位填充 现阶段设置为5

    public const float GROUND_MAX_X = 2800.0f;
    public const float GROUND_MAX_Y = 1500.0f;

    public const float CLIENT_MAP_RANGE_X = 335.0f;
    public const float CLIENT_MAP_RANGE_Y = 179.0f;

    public const int TIME_LIMIT_ERR_HANDLE = 120; // (s)
    public const int TIME_LIMIT_PREPARE = 180; // (s)
    public const int TIME_LIMIT_MAX_RACE = 420; // (s)

    public const int SERVER_ID = 128;
    public const int ALL_RECEIVER = 255;
}
