/*
 * Handles mouse and keyboard input on one robot marker of the middle map for an aerial robot, and
 * shows marks received from the server on it. Hovering a marker on the other team highlights it
 * and resets the mark mode to Flag; letter keys then choose the mode. A right click sends a
 * MapClickInfo mark for that robot, either to all teammates or to those picked earlier by
 * left-clicking own-team markers into MapMarkData. Each right click also sends a
 * RightClieckMapEvent that makes the other markers clear their highlight and icon. Received marks
 * show on the marker whose id matches, and Update clears the icon after ten seconds.
 */
using DG.Tweening;
using Klak.Ndi;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;
public class MouseMove : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// 光标类型
    /// </summary>
    CursorMode cursorMode = CursorMode.Auto;
    /// <summary>
    /// Start sets this to (24, 24); it is the point of each cursor texture that lines up with the
    /// pointer.
    /// </summary>
    Vector2 hotSpot = Vector2.zero;
    public Image markerItemBG;
    private ClientDataManager data;
    /// <summary>
    /// Robot id of this marker, set through SetRobotId; it is 0 until then, which GetTeamID counts
    /// as team 0.
    /// </summary>
    private int m_id = 0;
    private string curText;
    /// <summary>
    /// Mark type chosen by keys; reset to Flag whenever the pointer enters an enemy marker or
    /// leaves any marker.
    /// </summary>
    MarkMapMode mode = MarkMapMode.Flag;
    INotifier notifier;
    public Texture2D Cursor_A;
    public Texture2D Cursor_B;
    public Texture2D Cursor_C;
    public Texture2D Cursor_Other;
    public Texture2D cursorTexture;
    public Texture2D cursorEnemyTexture;
    private GUIStyle guiStyleFore;
    public UnityEvent rightClick;
    public UnityEvent leftClick;
    public Image mapSecletBG;
    /// <summary>
    /// True while this own-team marker is in MapMarkData's recipient list; toggled by left clicks.
    /// </summary>
    public bool isSelected = false;
    public Text CustomText;
    /// <summary>
    /// One cursor per letter, indexed by the key's offset from KeyCode.A.
    /// </summary>
    public Texture2D[] cursorArray;
    /// <summary>
    /// Seconds left to show a sent or received mark; set to 10 and counted down in Update while
    /// showmarker is true.
    /// </summary>
    private float lasttime = 0.0f;
    private bool showmarker = false;
    void Start()
    {
        data = ClientDataManager.Instance;
        cursorMode = CursorMode.Auto;
        hotSpot = Vector2.zero;
        cursorMode = CursorMode.Auto;
        hotSpot = new Vector2(24f, 24f);
        lasttime = 0;
        showmarker = false;
        guiStyleFore = new GUIStyle();
        guiStyleFore.normal.textColor = Color.green;
        guiStyleFore.alignment = TextAnchor.UpperCenter;
        guiStyleFore.wordWrap = true;
        curText = "";
        mode = MarkMapMode.Flag;
        rightClick.AddListener(ButtonRightClick);
        leftClick.AddListener(ButtonLeftClick);
        isSelected = false;
        notifier = new Notifier(ThreadPool.MainLoop);
        // Event 325 carries a RightClieckMapEvent; OnDestroy removes both handlers with the same
        // ids.
        notifier.AddEvent(325, OnRightClieckMap);
        notifier.AddEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
    }
    private void OnMapClickInfo(RecvProtoEvent ev)
    {
        MapClickInfoNotify protobuf = (MapClickInfoNotify)ev.proto;
        // Ids 6 and 106, which MapEnemyRobot gives the airplane sprites, never take marks or tips.
        if(m_id == 6 || m_id == 106)
        {
            return;
        }
        // When not sent to all, robotid holds six recipient slots with 0 for unused ones; the mark
        // and tip then apply only if the local robot is listed.
        if(protobuf.isSendAll == (int)AirplaneMarkerType.ALL)
        {
            SetMarkFromAirplane(protobuf);
            DisplayTip(protobuf);
        }
        else
        {
            List<int> robotList = new List<int>();
            for (int i = 0; i < 6; i++)
            {
                if (protobuf.robotid[i] == 0) continue;
                robotList.Add(protobuf.robotid[i]);
            }
            if (robotList.Contains(data.rdata.robotID)) 
            {
                SetMarkFromAirplane(protobuf);
                DisplayTip(protobuf);
            }
        }
    }
    public void DisplayTip(MapClickInfoNotify info)
    {
        // Every marker receives the message, so only the marker whose id is the local robot shows
        // the tip.
        if (m_id != data.rdata.robotID) return;//标记信息为本机时才显示
        if(info.type == (byte)CommandType.MAP_SHOW_FLAG) 
        {
            if (GetTeamID(m_id) == 0)
            {
                MessageCenter.ShowMiddleRed(string.Format("请注意地图标记点"));
            }
            else
            {
                MessageCenter.ShowMiddleBlue(string.Format("请注意地图标记点"));
            }
        }
        else
        {
            // An enemy mark names the robot by side letter and number: a red viewer told about
            // enemy_id 103 sees B3, while a blue viewer sees R followed by the id unchanged.
            if (GetTeamID(m_id) == 0)
            {
                MessageCenter.ShowMiddleRed(string.Format(" 敌方B{0}机器人已被标记", info.enemy_id-100));
            }
            else
            {
                MessageCenter.ShowMiddleBlue(string.Format(" 敌方R{0}机器人已被标记", info.enemy_id));
            }
        }
    }
    /// <summary>
    /// Applies only on the marker of the marked robot. The sender sets teamid to the side opposite
    /// the marked robot, so markers on the sender's side are skipped, and type 2 is the robot-mark
    /// type ButtonRightClick sends. Setting the ten-second timer lets Update clear the icon later.
    /// </summary>
    public void SetMarkFromAirplane(MapClickInfoNotify info) 
    {
        if (info.teamid == GetTeamID(m_id)) return;//同队伍识别，直接退出
        if (info.enemy_id != m_id) return; //敌方target_id与机器人自身不一样，直接退出
        if (info.type != 2) return; //该回调是地图标记用，类型不一致直接退出
        SetIconFromAirplane((MarkMapMode)info.mode, info.ascii);
        mapSecletBG.sprite = SpriteManager.Get("Transparent");
        lasttime = 10f;
        showmarker = true;
    }
    private void OnRightClieckMap(RightClieckMapEvent ev)
    {
        // A RightClieckMapEvent naming another robot (a map right click names 0) clears this
        // marker's highlight, letter and icon, so only the latest mark stays visible locally.
        if(ev.robotid != m_id)
        {
            mapSecletBG.sprite = SpriteManager.Get("Transparent");
            curText = "";
            markerItemBG.sprite = SpriteManager.Get("Transparent");
        }
       
    }
    private void ButtonLeftClick()
    {
        // Only an aerial robot with the middle map open can select or mark; right clicks and
        // hovering use the same two checks.
        if (data.rdata.robotType != (int)RobotType.AERIAL) return;
        if (!DataManager.Instance.isMiddleMapShow) return;
        // Left clicks on enemy markers do nothing; own-team markers toggle their membership in the
        // recipient list used by the next right click.
        if (GetTeamID(m_id) == data.ClientTeamID)
        {
            //己方被选中
            if (!isSelected)
            {
                isSelected = true;
                if (GetTeamID(m_id) == 0)
                {
                    mapSecletBG.sprite = SpriteManager.Get("RedOwn");
                }
                else
                {
                    mapSecletBG.sprite = SpriteManager.Get("BlueOwn");
                }
                MapMarkData.Instance.AddOwnSide(m_id);
            }
            else
            {
                isSelected = false;
                mapSecletBG.sprite = SpriteManager.Get("Transparent"); ;
                MapMarkData.Instance.RemoveOwnSide(m_id);
            }
        }
    }
    /// <summary>
    /// 点击右键（准备发送信息）
    /// </summary>
    private void ButtonRightClick()
   {
        if (data.rdata.robotType != (int)RobotType.AERIAL) return;
        if (!DataManager.Instance.isMiddleMapShow) return;
        // Only markers on the other team can be marked.
        if (GetTeamID(m_id) != data.ClientTeamID)
        {
            // Shows the chosen icon locally at once, without waiting for the server message.
            SetIcon(mode);
            int curTeamID = GetTeamID(m_id);
            mapSecletBG.sprite = SpriteManager.Get("Transparent");
            RightClieckMapEvent notify = new RightClieckMapEvent();
            notify.robotid = m_id;
            // Carries this marker's id, so its own OnRightClieckMap ignores the event while the
            // other markers clear.
            notifier.SendEvent(notify);
            //向服务器发送信息
            MapClickInfoNotify protobufData;
            protobufData = new MapClickInfoNotify();
            protobufData.enemy_id = (byte)m_id;
            // teamid is the side opposite the marked robot; receivers compare it in
            // SetMarkFromAirplane.
            protobufData.teamid = (curTeamID == 0) ? (byte)1 : (byte)0;//发送给敌对双方的信息
            if (MapMarkData.Instance.GetOwnSideCount() == 0)//没有选中己方时，全员发送
            {
                protobufData.isSendAll = (byte)AirplaneMarkerType.ALL;
            }
            else
            {
                protobufData.isSendAll = 0;
                // Six fixed slots; unused ones stay 0, which OnMapClickInfo skips on receipt.
                protobufData.robotid = new byte[6];
                for (int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                {
                    protobufData.robotid[i] = (byte)MapMarkData.Instance.GetIndex(i);
                }
            }
            // Type 2 marks a robot; SetMarkFromAirplane accepts no other type.
            protobufData.type = 2;
            protobufData.mode = (byte)mode;
            if (mode == MarkMapMode.Other)
            {
                // Only the first ASCII byte of the chosen letter is sent, and an empty curText
                // sends 0. Flag mode leaves ascii at its default.
                byte[] byteText = Encoding.ASCII.GetBytes(curText);
                protobufData.ascii = byteText.Length > 0 ? byteText[0] : (byte)0;
            }
            else if (mode == MarkMapMode.A)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("A");
                protobufData.ascii = byteText[0];
            }
            else if (mode == MarkMapMode.B)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("B");
                protobufData.ascii = byteText[0];
            }
            else if (mode == MarkMapMode.I)
            {
                byte[] byteText = Encoding.ASCII.GetBytes("I");
                protobufData.ascii = byteText[0];
            }
            // A robot mark carries no map point, so both the screen and map coordinates are zero.
            protobufData.screen_x = 0;
            protobufData.screen_y = 0;
            protobufData.map_x = 0.0f;
            protobufData.map_y = 0.0f;
            //提示信息
            if (protobufData.isSendAll == (int)AirplaneMarkerType.ALL)//全员提示
            {
                if (data.ClientTeamID == 0)
                {
                    MessageCenter.ShowMiddleRed(string.Format("成功向全队发送机器人标记信息"));
                }
                else
                {
                    MessageCenter.ShowMiddleBlue(string.Format("成功向全队发送机器人标记信息"));
                }
            }
            else
            {
                // The recipient text lists red ids as R1 R2; blue subtracts 100, so 101 and 103
                // become B1 B3.
                if (data.ClientTeamID == 0)
                {
                    string text = "";
                    for (int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                    {
                        text += string.Format("R{0}", MapMarkData.Instance.GetIndex(i));
                        text += " ";
                    }
                    MessageCenter.ShowMiddleRed(string.Format("成功向{0}发送机器人标记信息", text));
                }
                else
                {
                    string text = "";
                    for (int i = 0; i < MapMarkData.Instance.GetOwnSideCount(); i++)
                    {
                        text += string.Format("B{0}", MapMarkData.Instance.GetIndex(i) - 100);
                        text += " ";
                    }
                    MessageCenter.ShowMiddleBlue(string.Format("成功向{0}发送机器人标记信息", text));
                }
            }
            byte[] bytedata = ProtoManager.StructToBytes(protobufData);
            UINetManager.Instance.SendProto(ProtoDef.MapClickInfo, bytedata);
            // Starts the ten-second display of the icon set above. Clearing the selection makes
            // the next mark go to everyone unless teammates are picked again.
            lasttime = 10f;
            showmarker = true;
            MapMarkData.Instance.ClearOwnSide();//清空选中项
        }
   }
    /// <summary>
    /// 当光标进去时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (data.rdata.robotType != (int)RobotType.AERIAL) return;
        if (!DataManager.Instance.isMiddleMapShow) return;
        // Own-team markers only change the cursor. Enemy markers also reset the mode, so a letter
        // key must be pressed after entering to get a non-flag mark.
        if (GetTeamID(m_id) == data.ClientTeamID)
        {
            Cursor.SetCursor(cursorTexture, hotSpot, cursorMode);
        }
        else
        {
            mode = MarkMapMode.Flag;
            Cursor.SetCursor(cursorEnemyTexture, hotSpot, cursorMode);
            if (GetTeamID(m_id) == 0)
            {
                mapSecletBG.sprite = SpriteManager.Get("RedEnemy");
            }
            else
            {
                mapSecletBG.sprite = SpriteManager.Get("BlueEnemy");
            }
        }  
    }
    /// <summary>
    /// 当光标移出时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!DataManager.Instance.isMiddleMapShow) return;
        if (data.rdata.robotType != (int)RobotType.AERIAL) return;
        // The mode resets for every marker, and a null texture restores the system cursor.
        // Own-team highlights stay because they show the selection.
        mode = MarkMapMode.Flag;
        Cursor.SetCursor(null, hotSpot, cursorMode);
        if (GetTeamID(m_id) != data.ClientTeamID)
        {
            mapSecletBG.sprite = SpriteManager.Get("Transparent");
        }
    }
    /// <summary>
    /// 设置机器人编号
    /// </summary>
    /// <param name="_id"></param>
    public void SetRobotId(int _id)
    {
        m_id = _id;
    }
    void Update()
    {
        //地图关闭时，清空小地图，清空选中信息
        if (!DataManager.Instance.isMiddleMapShow)
        {
            // Runs every frame while the map is closed, wiping the highlight and the selection
            // list so neither carries over to the next opening.
            mapSecletBG.sprite = SpriteManager.Get("Transparent");
            if(MapMarkData.Instance.GetOwnSideCount() != 0)
            {
                MapMarkData.Instance.ClearOwnSide();
            }
        }
        // Not limited to hovering: while the map is open, every enemy marker reads the keys, so
        // all of them share the chosen mode and cursor.
        if (GetTeamID(m_id) != data.ClientTeamID && DataManager.Instance.isMiddleMapShow)
        {
            //主键盘检测
            if (Input.GetKeyDown(KeyCode.A))
            {
                curText = "";
                mode = MarkMapMode.A;
                Cursor.SetCursor(Cursor_A, hotSpot, cursorMode);
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                curText = "";
                mode = MarkMapMode.B;
                Cursor.SetCursor(Cursor_B, hotSpot, cursorMode);
            }
            else if (Input.GetKeyDown(KeyCode.I))
            {
                curText = "";
                mode = MarkMapMode.I;
                Cursor.SetCursor(Cursor_C, hotSpot, cursorMode);
            }
            else if (Input.anyKeyDown)
            {
                foreach (KeyCode key in ClientDataManager.Alphabet.Keys)
                {
                    if (Input.GetKeyDown(key))
                    {
                        Cursor.SetCursor(cursorArray[key- KeyCode.A], hotSpot, cursorMode);
                        curText = ClientDataManager.Alphabet[key];
                        mode = MarkMapMode.Other;
                    }
                }
            }
        }
        //图标显示时间
        if (showmarker && lasttime > 0)
        {
            // Ten seconds after a mark is sent or received, the letter and icon are cleared.
            lasttime -= Time.deltaTime;
            if(lasttime <= 0)
            {
                showmarker = false;
                lasttime = 0f;
                curText = "";
                markerItemBG.sprite = SpriteManager.Get("Transparent");
            }
        }
    }
    /// <summary>
    /// 判断该机器人id所属的队伍（0-红方，1-蓝方）
    /// </summary>
    /// <param name="robotid"></param>
    /// <returns></returns>
    private int GetTeamID(int robotid)
    {
        // Ids 1–11 are red (0) and 101–111 are blue (1); any other id, including an unset 0, also
        // counts as red.
        if (robotid >= 1 && robotid <= 11)
        {
            return 0;
        }
        if (robotid >= 101 && robotid <= 111)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// 事件触发
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Middle and other buttons invoke nothing.
        if (eventData.button == PointerEventData.InputButton.Right)// 鼠标右键
        {
            rightClick.Invoke();
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            leftClick.Invoke();
        }
    }
    /// <summary>
    /// Icon for a locally made mark; the Other mode shows the letter held in curText.
    /// </summary>
    public void SetIcon(MarkMapMode mode)
    {
        if (MarkMapMode.Flag == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_select");
            CustomText.text = "";
        }
        else if (MarkMapMode.A == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_attack");
            CustomText.text = "";
        }
        else if (MarkMapMode.B == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_defense");
            CustomText.text = "";
        }
        else if (MarkMapMode.I == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_warning");
            CustomText.text = "";
        }
        else if (MarkMapMode.Other == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_map_cursor_custom");
            CustomText.text = curText;
        }
    }
    /// <summary>
    /// Same icons as SetIcon, but for a received mark the Other letter is rebuilt from its single
    /// ASCII byte; a byte of 0 yields a one-character string, not an empty one.
    /// </summary>
    public void SetIconFromAirplane(MarkMapMode mode, byte ascii)
    {
        if (MarkMapMode.Flag == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_select");
            CustomText.text = "";
        }
        else if (MarkMapMode.A == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_attack");
            CustomText.text = "";
        }
        else if (MarkMapMode.B == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_defense");
            CustomText.text = "";
        }
        else if (MarkMapMode.I == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_signal_warning");
            CustomText.text = "";
        }
        else if (MarkMapMode.Other == mode)
        {
            markerItemBG.sprite = SpriteManager.Get("ic_fpv_map_cursor_custom");
           
            byte[] byteText = new byte[1];
            byteText[0] = ascii;
            string stringText = Encoding.ASCII.GetString(byteText);
            CustomText.text = stringText;
        }
    }
    /// <summary>
    /// Removes both handlers registered in Start.
    /// </summary>
    private void OnDestroy()
    {
        notifier.RemoveEvent(325, OnRightClieckMap);
        notifier.RemoveEvent(ProtoDef.MapClickInfo, OnMapClickInfo);
    }
}
