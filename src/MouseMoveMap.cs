/*
 * Handles pointer and keyboard input over the middle map itself, so a player can drop a point mark
 * and send it to teammates. While the pointer is over the map, OnGUI records its position and
 * draws a label with converted map coordinates, and letter keys pick the mark mode and cursor as
 * in MouseMove. A right click replaces the single local mark item with a new one at the pointer
 * and broadcasts a RightClieckMapEvent with robot id 0. It also sends a MapClickInfo of type
 * MAP_SHOW_FLAG with screen and map coordinates, to all teammates or to those selected in
 * MapMarkData. Update destroys the item ten seconds later.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MouseMoveMap : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler,IPointerClickHandler
{
    /// <summary>
    /// 光标类型
    /// </summary>
    CursorMode cursorMode = CursorMode.Auto;
    //光标热点
    Vector2 hotSpot = Vector2.zero;
    /// <summary>
    /// True while the pointer is over the shown map; it gates key handling, the coordinate label
    /// and right clicks.
    /// </summary>
    private bool isOnMap = false;
    GUIStyle guiStyleFore;
    public UnityEvent rightClick;
    public Texture2D Cursor_Clump;
    public Texture2D Cursor_A;
    public Texture2D Cursor_B;
    public Texture2D Cursor_C;
    public Texture2D Cursor_Other;
    public GameObject MapMarkItem;
    public GameObject markitem;
    /// <summary>
    /// Mark type chosen by keys; set back to Flag after each sent mark.
    /// </summary>
    MarkMapMode mode = MarkMapMode.Flag;
    string curText = "";
    /// <summary>
    /// Coordinate text last built by OnGUI; copied into the mark item on a right click.
    /// </summary>
    string curPosition = "";
    /// <summary>
    /// The one mark item this component keeps; replaced on each right click and destroyed when its
    /// time runs out.
    /// </summary>
    GameObject lastClickItem = null;
    public Texture2D[] cursorArray;
    INotifier notifier;

    private ClientDataManager m_data;

    /// <summary>
    /// Pointer position in GUI coordinates recorded by OnGUI; 0 while the pointer is off the map.
    /// </summary>
    private int cur_position_x = 0;
    private int cur_position_y = 0;

    private float lasttime = 0.0f;//界面停留时间
    private bool showmarker = false;

    void Start()
    {
        isOnMap = false;
        cursorMode = CursorMode.Auto;
        hotSpot = new Vector2(24f, 24f);
        m_data = ClientDataManager.Instance;
        notifier = new Notifier(ThreadPool.MainLoop);
        guiStyleFore = new GUIStyle();
        guiStyleFore.normal.textColor = Color.green;
        guiStyleFore.alignment = TextAnchor.UpperCenter;
        guiStyleFore.wordWrap = true;
        curText = "";
        curPosition = "";
        lastClickItem = null;
        mode = MarkMapMode.Flag;
        cur_position_x = 0;
        cur_position_y = 0;
        rightClick.AddListener(ButtonRightClick);
    }
    /// <summary>
    /// 事件触发
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)// 鼠标右键
        {
            rightClick.Invoke();
        }
    }
    /// <summary>
    /// 点击右键（准备发送信息）
    /// </summary>
    private void ButtonRightClick()
    {
        // Only the open map and the hover flag gate the mark; no robot-type check is made here.
        if (!DataManager.Instance.isMiddleMapShow) return;
        if (isOnMap)
        {
            //销毁上一个Item
            if(lastClickItem != null)
            {
                // Destroying the previous item first keeps at most one local mark on the map.
                GameObject.Destroy(lastClickItem);
                lastClickItem = null;
            }
            // Placement uses Input.mousePosition, whose origin is bottom-left, while the sent
            // coordinates come from OnGUI's top-left-origin values.
            Vector3 pos1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos1.z = 0;
            lastClickItem = GameObject.Instantiate(MapMarkItem, pos1, Quaternion.identity, markitem.transform);
            lastClickItem.GetComponent<MarkerMapItem>().SetIcon(mode);
            if(MarkMapMode.Other == mode)
            {
                lastClickItem.GetComponent<MarkerMapItem>().SetIconText(curText);
               
            }
            lastClickItem.GetComponent<MarkerMapItem>().SetPositionText(curPosition);
            RightClieckMapEvent notify = new RightClieckMapEvent();
            // Id 0 matches no assigned robot marker, so every MouseMove marker that receives it
            // clears its own highlight and icon.
            notify.robotid = 0;
            notifier.SendEvent(notify);
            //向服务器发送信息
            MapClickInfoNotify protobufData;
            protobufData = new MapClickInfoNotify();
            // teamid is the client's own team here, since the mark is a map point rather than an
            // enemy robot.
            protobufData.teamid = m_data.ClientTeamID;
            if (MapMarkData.Instance.GetOwnSideCount() == 0)//没有选中己方时，全员发送
            {
                protobufData.isSendAll = (byte)AirplaneMarkerType.ALL;
            }
            else
            {
                protobufData.isSendAll = 0;
                // Six fixed slots as in MouseMove; zeros mark unused slots.
                protobufData.robotid = new byte[6];
                for(int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                {
                    protobufData.robotid[i] =(byte)MapMarkData.Instance.GetIndex(i);
                }
            }
            protobufData.type = (byte)CommandType.MAP_SHOW_FLAG;
            protobufData.mode = (byte)mode;
            if(mode == MarkMapMode.Other)
            {
                byte[] byteText = Encoding.ASCII.GetBytes(curText);
                // An empty curText sends 0; Flag mode leaves ascii at its default.
                protobufData.ascii = byteText.Length > 0 ? byteText[0] : (byte)0;
            }
            else if(mode== MarkMapMode.A)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("A");
                protobufData.ascii = byteText[0];
            }
            else if (mode == MarkMapMode.B)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("B");
                protobufData.ascii = byteText[0];
            }
            else if(mode == MarkMapMode.I)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("I");
                protobufData.ascii = byteText[0];
            }
            // The ushort cast wraps negative values; the position is 0 if the pointer has left the
            // map.
            protobufData.screen_x = (ushort)cur_position_x;
            protobufData.screen_y = (ushort)cur_position_y;
            protobufData.map_x = ChangeXToMap(cur_position_x);
            protobufData.map_y = ChangeYToMap(cur_position_y);
            //提示信息
            if(protobufData.isSendAll == (int)AirplaneMarkerType.ALL)//全员提示
            {
                if (m_data.ClientTeamID == 0)
                {
                    MessageCenter.ShowMiddleRed(string.Format("成功向全队发送地图标记点"));
                }
                else
                {
                    MessageCenter.ShowMiddleBlue(string.Format("成功向全队发送地图标记点"));
                }
            }
            else
            {
                if(m_data.ClientTeamID == 0)
                {
                    string text = "";
                    for (int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                    {
                        text += string.Format("R{0}", MapMarkData.Instance.GetIndex(i));
                        text += " ";
                    }
                    MessageCenter.ShowMiddleRed(string.Format("成功向{0}发送地图标记点", text));
                }else
                {
                    string text = "";
                    for (int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                    {
                        text += string.Format("B{0}", MapMarkData.Instance.GetIndex(i)-100);
                        text += " ";
                    }
                    MessageCenter.ShowMiddleBlue(string.Format("成功向{0}发送地图标记点", text));
                }
            }
            byte[] bytedata = ProtoManager.StructToBytes(protobufData);
            UINetManager.Instance.SendProto(ProtoDef.MapClickInfo, bytedata);
            // Starts the ten-second lifetime of the new item; mode and cursor go back to Flag and
            // the clump cursor, so the next mark starts fresh.
            lasttime = 10f;
            showmarker = true;
            MapMarkData.Instance.ClearOwnSide();//清空选中项
            mode = MarkMapMode.Flag;
            Cursor.SetCursor(Cursor_Clump, hotSpot, cursorMode);
        }
    }
    void Update()
    {
        if(!DataManager.Instance.isMiddleMapShow)
        {
            // Closing the map ends hovering even without a pointer-exit event, which stops key
            // handling and right-click marks.
            isOnMap = false;
        }
        //指针处在小地图内时
        if (isOnMap)
        {
            //主键盘检测
            if (Input.GetKeyDown(KeyCode.A))
            {
                curText = "";
                mode = MarkMapMode.A;
                Cursor.SetCursor(Cursor_A, hotSpot, cursorMode);
            }else if (Input.GetKeyDown(KeyCode.B))
            {
                curText = "";
                mode = MarkMapMode.B;
                Cursor.SetCursor(Cursor_B, hotSpot, cursorMode);
            }else if (Input.GetKeyDown(KeyCode.I))
            {
                curText = "";
                mode = MarkMapMode.I;
                Cursor.SetCursor(Cursor_C, hotSpot, cursorMode);
            }
            else if (Input.anyKeyDown)
            {
                // Same key mapping as MouseMove: the cursor index is the key minus KeyCode.A, and
                // the letter comes from ClientDataManager.Alphabet.
                foreach (KeyCode key in ClientDataManager.Alphabet.Keys)
                {
                    if (Input.GetKeyDown(key))
                    {
                        Cursor.SetCursor(cursorArray[key - KeyCode.A], hotSpot, cursorMode);
                        curText = ClientDataManager.Alphabet[key];
                        mode = MarkMapMode.Other;
                    }
                }
            }
        }
        //图标显示时间
        if (showmarker && lasttime > 0)
        {
            lasttime -= Time.deltaTime;
            if (lasttime <= 0)
            {
                showmarker = false;
                lasttime = 0f;
                // After ten seconds only the local item is removed.
                if (lastClickItem != null)
                {
                    GameObject.Destroy(lastClickItem);
                    lastClickItem = null;
                }
            }
        }
    }
    /// <summary>
    /// 当光标进去时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!DataManager.Instance.isMiddleMapShow) return;
        isOnMap = true;
        Cursor.SetCursor(Cursor_Clump, hotSpot, cursorMode);
    }
    /// <summary>
    /// 当光标移出时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!DataManager.Instance.isMiddleMapShow) return;
        isOnMap = false;
        // Restores the system cursor and clears the recorded text and position, so the next hover
        // starts from zero.
        Cursor.SetCursor(null, hotSpot, cursorMode);
        curText = "";
        curPosition = "";
        cur_position_x = 0;
        cur_position_y = 0;
    }
    public void OnGUI()
    {
        if (!DataManager.Instance.isMiddleMapShow) return;
        // Recreated if missing, so the label is never drawn with a null style.
        if (guiStyleFore == null)
        {
            guiStyleFore = new GUIStyle();
            guiStyleFore.normal.textColor = Color.green;
            guiStyleFore.alignment = TextAnchor.UpperCenter;
            guiStyleFore.wordWrap = true;
        }
        // Event.current.mousePosition is in GUI space, with the origin at the top-left and y
        // growing downward; these are the values stored and converted.
        float x = Event.current.mousePosition.x;
        float y = Event.current.mousePosition.y;
        if (isOnMap)
        {
            cur_position_x = (int)x;
            cur_position_y = (int)y;
            curPosition = string.Format("({0:F2},{1:F2})", ChangeXToMap(x), ChangeYToMap(y));
            // The label box is 300 wide, starts 130 left of the cursor and sits 40 below it.
            GUI.Label(new Rect(x-130, y + 40, 300, 60), curPosition, guiStyleFore);
        }else
        {
            // After the pointer leaves, clears the stored position once; the label drawn with the
            // empty text shows nothing.
            if(curPosition != "")
            {
                curPosition = "";
                cur_position_x = 0;
                cur_position_y = 0;
                GUI.Label(new Rect(x - 130, y + 40, 300, 60), curPosition, guiStyleFore);
            }
        }
    }
    /// <summary>
    /// Linear map from GUI y to map y, flipped because GUI y grows downward: y 282.5 gives 15, and
    /// y 848.5 gives about 0.
    /// </summary>
    private float ChangeYToMap(float y)
    {
        return 15f - (y - 282.5f) * 0.0265f;
    }
    /// <summary>
    /// x 479 gives 0 and x 1445 gives about 28; together with ChangeYToMap this spans 28 by 15, the
    /// same extents as groundSize in MapEnemyRobot.
    /// </summary>
    private float ChangeXToMap(float x)
    {
        return (x - 479f) * 0.029f;
    }
}
