/*
 * Places and tints one robot marker each frame from ClientDataManager's record for the id passed
 * to Init. The position maps field coordinates to panel pixels, the w component rotates the arrow,
 * and a robot that is not surviving is drawn at 30% alpha. Init sets the id and the sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapRobot : MonoBehaviour
{
    private readonly Vector2 groundSize = new Vector2(28,15);//场地大小

    public Image id;            //机身id图标
    public Image arrowIcon;     //箭头图表
    public Image background;    //机身背景图表
    public GameObject arrow;    //用于旋转
    private int m_id;           //id值
    private ClientDataManager data;//数据管理器
    private Color deathColor = new Color(1, 1, 1, 0.3f);//死亡的颜色


    // Start is called before the first frame update
    void Start()
    {
        // Init also fetches the data manager, because CreateRobot calls Init right after
        // Instantiate, before Start has run.
        data = ClientDataManager.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateRobotPos();
        UpdateRobotState();
    }

    /// <summary>
    /// 初始化传入id
    /// </summary>
    /// <param name="_id"></param>
    public void Init(int _id)
    {
        m_id = _id;
        data = ClientDataManager.Instance;
        // Ids 1 to 11 get red sprites and ids 101 to 111 get blue sprites; any other id keeps the
        // prefab's sprites.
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

        // This runs after the team check, so the local robot's sprites override its team colour.
        if (m_id == data.rdata.robotID)
        {
            arrowIcon.sprite = SpriteManager.Get("self_map_arrow");
            background.sprite = SpriteManager.Get("self_map_robot");
        }

        // Number sprites are set only for ids 1 to 5 and 101 to 105.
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
    }

    //死亡则改变状态
    private void UpdateRobotState() {
        // Tints all three images together: white when surviving, otherwise the 30% alpha
        // deathColor.
        if (data.robotsData[m_id].robotStatus.survivalState)
        {
            id.color = Color.white;
            arrowIcon.color = Color.white;
            background.color = Color.white;
        }
        else {
            id.color = deathColor;
            arrowIcon.color = deathColor;
            background.color = deathColor;
        }
    }

    //更新位置
    private void UpdateRobotPos(){
        Vector4 value = data.robotsData[m_id].position;
        Vector2 mapSize = new Vector2(424,240);
        Vector2 postion = new Vector2(value.x/groundSize.x,value.y/groundSize.y);
        postion.x = Mathf.Clamp01(postion.x);
        postion.y = Mathf.Clamp01(postion.y);
        // Rotates the arrow by w minus 90 degrees about z. For example, w of 90 gives a rotation
        // of 0.
        arrow.transform.eulerAngles = new Vector3(0,0,value.w - 90);

        // Maps world x from 0 to 28 onto -212 to 212 and y from 0 to 15 onto -120 to 120. For
        // example, (28, 15) becomes (212, 120), which LimitPos then clamps to (200, 107).
        Vector2 point = new Vector2(value.x / groundSize.x * mapSize.x - 212, value.y / groundSize.y * mapSize.y - 120);
        point = LimitPos(point);
        transform.localPosition = point;
    }

    /// <summary>
    /// 设置对象在边界的值
    /// </summary>
    /// <param name="postion"></param>
    /// <returns></returns>
    private Vector2 LimitPos(Vector2 postion) {
        // Clamps x to the range -200 to 200 and y to the range -106 to 107.
        int limitX = 200;
        int limitY = 106;
        if (postion.x < -limitX) {
            postion.x = -limitX;
        }
        if (postion.x > limitX) {
            postion.x = limitX;
        }

        if (postion.y < -limitY) {
            postion.y = -limitY;
        }
        if (postion.y > limitY + 1)
        {
            postion.y = limitY + 1;
        }
        return postion;
    }

}
