/*
 * Shows the own team's aerial, guard and outpost status about every 0.1 seconds from
 * ClientDataManager. Each icon is transparent when its robot is disconnected, 30% alpha when it is
 * not surviving, and white otherwise. The whole item moves to the own team's aerial robot
 * position, mapped from field coordinates to the 424 by 240 panel and held inside its borders.
 * When login is not successful, the three icons are cleared. A team id other than 0 or 1 leaves
 * them unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapTeamItem : MonoBehaviour
{
    public Image airplane;        //空地机器人
    public Image guard;        //哨兵
    public Image outpost;        //前哨

    public Vector2 airplaneOnPortPos;        //空地机器人在起飞口的位置
    public Vector2 airplaneOutPortPos;        //空地机器人起飞后的位置

    /// <summary>
    /// Time accumulated since the last DoUpdate; DoUpdate resets it.
    /// </summary>
    private float updateTimeSpan = 0;       //刷新间隔
    private ClientDataManager data;         //数据管理器	
    /// <summary>
    /// World x and y are divided by this to get field fractions before scaling to the panel.
    /// </summary>
    private readonly Vector2 groundSize = new Vector2(28, 15);


    // Use this for initialization
    void Start()
    {
        data = ClientDataManager.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        // Because DoUpdate resets the accumulator, the refresh runs about every 0.1 seconds and at
        // most once per frame.
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }
    }

    private void DoUpdate()
    {
        updateTimeSpan = 0f;

        // The accumulator is reset before this check, so each poll while login is not successful
        // clears the icons again.
        if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            ClearUI();
            return;
        }
 

        if (data.ClientTeamID == 0)
        {
            UpdateRedInfo();
        }

        if (data.ClientTeamID == 1)
        {
            UpdateBlueInfo();
        }
    }

    //默认透明
    private void ClearUI()
    {
        // Only colours are cleared; the item keeps its last position.
        guard.color = Color.clear;
        outpost.color = Color.clear;
        airplane.color = Color.clear;
    }


    //红方状态
    private void UpdateRedInfo()
    {
        // The position is updated before the colours, whether or not the aerial robot is
        // connected.
        UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_RED);

        if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.connState)
        {
            airplane.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_RED].robotStatus.survivalState)
            {
                airplane.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                airplane.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.connState)
        {
            guard.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_RED].robotStatus.survivalState)
            {
                guard.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                guard.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.connState)
        {
            outpost.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_RED].robotStatus.survivalState)
            {
                outpost.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                outpost.color = Color.white;
            }
        }
    }

    //蓝方状态
    private void UpdateBlueInfo()
    {

        // Mirrors UpdateRedInfo for the blue robot ids.
        UpdateRobotPos((int)RobotStatusManager.RobotID.HeroAerial_BLUE); ;

        if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.connState)
        {
            airplane.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.HeroAerial_BLUE].robotStatus.survivalState)
            {
                airplane.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                airplane.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.connState)
        {
            guard.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Guard_BLUE].robotStatus.survivalState)
            {
                guard.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                guard.color = Color.white;
            }
        }

        if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.connState)
        {
            outpost.color = Color.clear;
        }
        else
        {
            if (!data.robotsData[(int)RobotStatusManager.RobotID.Outpost_BLUE].robotStatus.survivalState)
            {
                outpost.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                outpost.color = Color.white;
            }
        }
    }

    private void UpdateRobotPos(int robot_id)
    {
        Vector4 value = data.robotsData[robot_id].position;
        Vector2 mapSize = new Vector2(424, 240);
        Vector2 postion = new Vector2(value.x / groundSize.x, value.y / groundSize.y);
        postion.x = Mathf.Clamp01(postion.x);
        postion.y = Mathf.Clamp01(postion.y);
        // For example, world position (14, 7.5) maps to (0, 0), the panel centre, and (0, 0) maps
        // to (-212, -120), which LimitPos clamps to (-200, -106).
        Vector2 point = new Vector2(value.x / groundSize.x * mapSize.x - 212, value.y / groundSize.y * mapSize.y - 120);
        point = LimitPos(point);
        // Moves this item's own transform rather than a single image, so all three icons move
        // together.
        transform.localPosition = point;
    }

    /// <summary>
    /// 设置对象在边界的值
    /// </summary>
    /// <param name="postion"></param>
    /// <returns></returns>
    private Vector2 LimitPos(Vector2 postion)
    {
        // Clamps x to the range -200 to 200 and y to the range -106 to 107.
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

}
