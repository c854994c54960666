/*
 * Turns custom-UI records received from the server into Vectrosity shapes and text on a canvas,
 * and keeps a registry of what is drawn. OnCommunicationByServer, registered in Start, reads a
 * Communication header and passes client-bound messages to OnCommunication, which unpacks one or
 * more CustomUIRawData records by dataid and hands each to DrawCustomUI. DrawCustomUI applies the
 * operation (add, modify, delete, clear one layer, clear all) to the per-layer dictionaries and
 * the running count. It calls Add_UI to build a line object and Del_UI to remove one by name. The
 * registry key and the GameObject name are the same string, which is how Del_UI finds a shape
 * again.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class CustomUICtl : MonoBehaviour
{
    //颜色配置
    Color UI_color_red = new Color(255 / 255.0f, 69 / 255.0f, 69 / 255.0f);
    Color UI_color_blue = new Color(46 / 255.0f, 168 / 255.0f, 223 / 255.0f);
    Color UI_color_yellow = new Color(255 / 255.0f, 238 / 255.0f, 69 / 255.0f);
    Color UI_color_green = new Color(168 / 255.0f, 253 / 255.0f, 45 / 255.0f);
    Color UI_color_orange = new Color(255 / 255.0f, 163 / 255.0f, 8 / 255.0f);
    Color UI_color_purple = new Color(240 / 255.0f, 41 / 255.0f, 247 / 255.0f);
    Color UI_color_pink = new Color(255 / 255.0f, 100 / 255.0f, 142 / 255.0f);
    Color UI_color_cyan = new Color(69 / 255.0f, 255 / 255.0f, 243 / 255.0f);
    Color UI_color_black = new Color(0 / 255.0f, 0 / 255.0f, 0 / 255.0f);
    Color UI_color_white = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f);
    /// <summary>
    /// Palette indexed by a record's color value. Index 0 holds the team colour and is rewritten on
    /// every DrawCustomUI call; it is followed by yellow, green, orange, purple, pink, cyan, black
    /// and white, nine entries in all.
    /// </summary>
    List<Color> UI_Color;
    Color UI_color_main;
    int screen_width;
    int screen_height;

    /// <summary>
    /// Layers are numbered 0 to 9; DrawCustomUI drops records whose layer falls outside that range.
    /// </summary>
    int MAX_CustomUI_Layer = 10;
    /// <summary>
    /// Cap on shapes registered across all layers together. Adds beyond it are ignored until a
    /// delete or clear lowers m_customUINum.
    /// </summary>
    int Max_CustomUINum = 200;
    /// <summary>
    /// Parent whose direct children are the drawn shapes. Del_UI and the clear-all path search and
    /// destroy through it, while Add_UI attaches lines via VectorLine_Canvas_ins.
    /// </summary>
    public GameObject VectorLine_Canvas;
    public Canvas VectorLine_Canvas_ins;
    private UnityEngine.UI.Mask Custom_UI_Mask;
    private UnityEngine.UI.Image Custom_UI_Image;
    public Sprite CustomUISprite;
    /// <summary>
    /// Ratios of the current screen to a 1920x1080 reference; Add_UI multiplies incoming widths and
    /// coordinates by them.
    /// </summary>
    float width_scale;
    float height_scale;

    // 0 初始化 1 绘图，覆盖 2 绘图，修改 3 绘图，删除 4 清除 5：全清
    private List<Dictionary<string, CustomUIRawData>> Custom_UI;

    // 当前UI数量
    int m_customUINum;

    ClientDataManager m_data;
    private INotifier notifier;

    // Use this for initialization
    void Start()
    {
        UI_Color = new List<Color>();
        UI_Color.Add(UI_color_main);
        UI_Color.Add(UI_color_yellow);
        UI_Color.Add(UI_color_green);
        UI_Color.Add(UI_color_orange);
        UI_Color.Add(UI_color_purple);
        UI_Color.Add(UI_color_pink);
        UI_Color.Add(UI_color_cyan);
        UI_Color.Add(UI_color_black);
        UI_Color.Add(UI_color_white);

        Custom_UI = new List< Dictionary<string, CustomUIRawData> >();
        for (int i = 0; i < MAX_CustomUI_Layer; i++)
        {
            Custom_UI.Add(new Dictionary<string, CustomUIRawData>());
        }

        // m_data has to be set before InitDrawCustomUICanvas, because DrawCustomUI reads the team
        // from it; the palette and layer dictionaries above are needed by the same call.
        m_data = ClientDataManager.Instance;
        screen_width = Screen.width;
        screen_height = Screen.height;
        width_scale = screen_width / 1920.0f;
        height_scale = screen_height / 1080.0f;
        InitDrawCustomUICanvas();

        notifier = new Notifier(ThreadPool.MainLoop);

        // From here on, ServerToClient messages are routed to OnCommunicationByServer.
        notifier.AddEvent(ProtoDef.ServerToClient, OnCommunicationByServer);
    }

    // Update is called once per frame
    void Update()
    {
      
    }

    /// <summary>
    /// Draws one throwaway rectangle on layer 1 (width 20 before scaling, palette index from the
    /// record) and then cleans. The draw goes through Add_UI, which needs only
    /// VectorLine_Canvas_ins, while the clean removes objects through VectorLine_Canvas. For that
    /// reason the lookup of "VectorCanvas" has to sit between the two calls.
    /// </summary>
    private void InitDrawCustomUICanvas()
    {
        CustomUIRawData tmpData = new CustomUIRawData();
        tmpData.operate_type = 1;
        tmpData.graphic_type = 1;
        tmpData.layer = 1;
        tmpData.start_x = 0;
        tmpData.start_y = 0;
        tmpData.width = 20;
        tmpData.end_x = 1;
        tmpData.end_y = 1;
        tmpData.graphic_name = new byte[3];
        DrawCustomUI(tmpData);

        if(VectorLine_Canvas == null)
        {
            VectorLine_Canvas = GameObject.Find("VectorCanvas");
        }

        // 画完之后再清空
        tmpData.operate_type = (byte)UIOperateTypeE.CLEAN;
        DrawCustomUI(tmpData);
    }

    /// <summary>
    /// Applies one record to the registry and the canvas. Operations 1 to 3 work on the key built
    /// below, 4 empties the record's layer, and 5 empties every layer and destroys every child of
    /// VectorLine_Canvas, including objects that are not in the registry. Operation 0 and unknown
    /// values do nothing. The optional text is used only when an added or modified record has
    /// graphic type 7.
    /// </summary>
    public void DrawCustomUI(CustomUIRawData UI_data, byte[] text = null)
    {
        int operate_type = Convert.ToInt32(UI_data.operate_type);
        // Refreshed on each call so that colour 0 follows the current team: red for TEAM.RED, blue
        // for any other team.
        UI_Color[0] = m_data.ClientTeamID == TEAM.RED ? UI_color_red : UI_color_blue;

        // 超出图层数量
        int layer = 0;
        // CLEAN is not range-checked and keeps layer 0, so it never returns early here.
        if (operate_type != (int)UIOperateTypeE.CLEAN)
        {
            layer = Convert.ToInt32(UI_data.layer);
            if (layer >= MAX_CustomUI_Layer || layer < 0)
            {
                return;
            }
        }
        
        // 默认 0 初始化 1 绘图，覆盖 2 绘图，修改 3 绘图，删除 4 清除 5：全清

        string name = "";
        // Only operations 0 to 3 need a key; for 4 and 5 name stays empty. Example: layer 2 with
        // graphic_name bytes 01 AB 00 gives "2_01AB00".
        if (operate_type < 4)
        {
            // 图层号加字节流本体，转换为字符串，不同图层的同名图形在画布上不会互相覆盖
            name = layer + "_" + System.BitConverter.ToString(UI_data.graphic_name).Replace("-", string.Empty);
        }
        switch (operate_type)
        {
            case 0:
                break;
            case 1:
                // A duplicate key or a full registry turns the add into a silent no-op, and the
                // existing shape is left as it was.
                if (Custom_UI[layer].ContainsKey(name) || m_customUINum >= Max_CustomUINum)
                {
                    // 已存在相同名称UI
                    break;
                }
                Custom_UI[layer].Add(name, UI_data);
                Add_UI(name, UI_data, text);
                // 标记画了一个UI元素
                m_customUINum++;
                Debuger.Log(DebugLogEnum.GAMESERVICE, "UI增加: " + m_customUINum);
                break;
            case 2:
                // Modify acts only on an existing key. The old object is removed by name and
                // redrawn from the new record, and the count stays the same.
                if (!Custom_UI[layer].ContainsKey(name))
                {
                    break;
                }
                Del_UI(name);
                Custom_UI[layer][name] = UI_data;
                Add_UI(name, UI_data, text);
                break;
            case 3:          
                // A delete for an unknown key is ignored, so the count drops only when an entry
                // was actually removed.
                if (!Custom_UI[layer].ContainsKey(name))
                {
                    break;
                }
                Custom_UI[layer].Remove(name);
                Del_UI(name);
                // 标记删除了一个UI元素
                m_customUINum--;
                break;
            case 4:
                // The count is taken before clearing so that exactly that many are subtracted.
                // Del_UI only destroys GameObjects, so the dictionary is not changed while it is
                // enumerated.
                int count = Custom_UI[layer].Count;
                foreach (var item in Custom_UI[layer])
                {
                    Del_UI(item.Key);
                }
                Custom_UI[layer].Clear();
                m_customUINum = m_customUINum - count;
                break;
            case 5:
                for (int i = 0; i < MAX_CustomUI_Layer; i++)
                {
                    Custom_UI[i].Clear();
                }
                // These children are destroyed with Destroy, so they remain in the hierarchy until
                // the end of the frame.
                foreach (Transform child in VectorLine_Canvas.transform)
                {
                    GameObject.Destroy(child.gameObject);
                }
                // 标记画了0个UI元素
                m_customUINum = 0;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds one Vectrosity line named after the registry key, in the record's colour. Values
    /// arrive in 1920x1080 space and are scaled to the screen, with coordinates truncated to
    /// ushort. Example: on a 1280x720 screen width_scale is about 0.667, so start_x 960 becomes
    /// 640, and a width of 1 becomes 0, which skips drawing.
    /// </summary>
    private void Add_UI(string name, CustomUIRawData tmpUIData, byte[] text = null)
    {
        int wid = (int)(Convert.ToInt32(tmpUIData.width) * width_scale);
        // 坐标按屏幕分辨率缩放
        tmpUIData.start_x = (ushort)(tmpUIData.start_x * width_scale);
        tmpUIData.start_y = (ushort)(tmpUIData.start_y * height_scale);
        // 终点和半径只属于 0~4 的图形，数字图形的数值同样存在 innerData3 中
        if (tmpUIData.graphic_type < 5)
        {
            tmpUIData.end_x = (ushort)(tmpUIData.end_x * width_scale);
            tmpUIData.end_y = (ushort)(tmpUIData.end_y * height_scale);
            // The radius is scaled by width_scale alone, so circles keep their shape when the
            // aspect ratio differs from the reference.
            tmpUIData.radius = (ushort)(tmpUIData.radius * width_scale);
        }

        int graphic_type = Convert.ToInt32(tmpUIData.graphic_type);
        int color_type = Convert.ToInt32(tmpUIData.color);

        if (wid == 0)
        {
            return;
        }
        // Colour indices outside the nine-entry palette are dropped without drawing, but the
        // registry entry made by DrawCustomUI stays.
        if (color_type < 0 || color_type >= UI_Color.Count)
        {
            return;
        }
        // 按照指令发来的图形类型绘画，0：直线，1：矩形，2：整圆，3：椭圆，4：圆弧，5：浮点型数据，6：整型数据，7：字符型数据。
        switch (graphic_type)
        {
            case 0:
                {
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(tmpUIData.start_x, tmpUIData.start_y));
                    points.Add(new Vector2(tmpUIData.end_x, tmpUIData.end_y));
                    // Every case follows the same steps: create the line with its point list, set
                    // colour and canvas, draw, then put the RectTransform at the canvas origin
                    // with unit scale.
                    VectorLine line = new VectorLine(name, points, wid, LineType.Discrete, Joins.Weld);
                    line.SetColor(UI_Color[color_type]);
                    line.SetCanvas(VectorLine_Canvas_ins);
                    line.Draw();
                    line.rectTransform.anchoredPosition3D = Vector3.zero;
                    line.rectTransform.localScale = Vector3.one;
                }
                break;
            case 1:
                {
                    // Eight points give the four discrete segments of a rectangle between the
                    // start and end corners.
                    VectorLine rectangle = new VectorLine(name, new List<Vector2>(8), wid, LineType.Discrete, Joins.Weld);
                    rectangle.MakeRect(new Vector2(tmpUIData.start_x, tmpUIData.start_y), new Vector2(tmpUIData.end_x, tmpUIData.end_y));
                    rectangle.SetColor(UI_Color[color_type]);
                    rectangle.SetCanvas(VectorLine_Canvas_ins);
                    rectangle.Draw();
                    rectangle.rectTransform.anchoredPosition3D = Vector3.zero;
                    rectangle.rectTransform.localScale = Vector3.one;
                }
                break;
            case 2:
                {
                    // 200 points around the start point; unlike the other shapes, this one is
                    // built without Joins.Weld.
                    VectorLine circle = new VectorLine(name, new List<Vector2>(200), wid, LineType.Discrete);
                    circle.MakeCircle(new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.radius);
                    circle.SetColor(UI_Color[color_type]);
                    circle.SetCanvas(VectorLine_Canvas_ins);
                    circle.Draw();
                    circle.rectTransform.anchoredPosition3D = Vector3.zero;
                    circle.rectTransform.localScale = Vector3.one;
                }
                break;
            case 3:
                {
                    VectorLine ellipse = new VectorLine(name, new List<Vector2>(200), wid, LineType.Discrete, Joins.Weld);
                    // For ellipse and arc, end_x and end_y are passed as the two radii, not as an
                    // end point; the arc also passes start_angle and end_angle.
                    ellipse.MakeEllipse(new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.end_x, tmpUIData.end_y);
                    ellipse.SetColor(UI_Color[color_type]);
                    ellipse.SetCanvas(VectorLine_Canvas_ins);
                    ellipse.Draw();
                    ellipse.rectTransform.anchoredPosition3D = Vector3.zero;
                    ellipse.rectTransform.localScale = Vector3.one;
                }
                break;
            case 4:
                {
                    VectorLine arc = new VectorLine(name, new List<Vector2>(200), wid, LineType.Discrete, Joins.Weld);
                    arc.MakeArc(new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.end_x, tmpUIData.end_y, tmpUIData.start_angle, tmpUIData.end_angle);
                    arc.SetColor(UI_Color[color_type]);
                    arc.SetCanvas(VectorLine_Canvas_ins);
                    arc.Draw();
                    arc.rectTransform.anchoredPosition3D = Vector3.zero;
                    arc.rectTransform.localScale = Vector3.one;
                }
                break;
            case 5:
                {
                    VectorLine floatNum = new VectorLine(name, new List<Vector2>(3), wid, LineType.Discrete, Joins.Weld);
                    // innerData3 is read as thousandths, so 12345 is shown as 12.345. In the text
                    // cases start_angle is passed to MakeText as the character size.
                    string str = ((int)tmpUIData.innerData3 / 1000.0f).ToString();
                    floatNum.MakeText(str, new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.start_angle);
                    floatNum.SetColor(UI_Color[color_type]);
                    floatNum.SetCanvas(VectorLine_Canvas_ins);
                    floatNum.Draw();
                    floatNum.rectTransform.anchoredPosition3D = Vector3.zero;
                    floatNum.rectTransform.localScale = Vector3.one;
                }
                break;
            case 6:
                {
                    VectorLine number = new VectorLine(name, new List<Vector2>(3), wid, LineType.Discrete, Joins.Weld);
                    string str = ((int)tmpUIData.innerData3).ToString();
                    number.MakeText(str, new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.start_angle);
                    number.SetColor(UI_Color[color_type]);
                    number.SetCanvas(VectorLine_Canvas_ins);
                    number.Draw();
                    number.rectTransform.anchoredPosition3D = Vector3.zero;
                    number.rectTransform.localScale = Vector3.one;
                }
                break;
            case 7:
                {
                    // Without a text argument nothing is drawn for type 7, and only the 272
                    // message supplies one.
                    if(text != null)
                    {
                        VectorLine text1 = new VectorLine(name, new List<Vector2>(3), wid, LineType.Discrete, Joins.Weld);
                        // At most 30 bytes are decoded as ASCII. A 40-byte buffer shows only its
                        // first 30 characters, and any byte above 127 appears as '?'.
                        int length = (text.Length > 30) ? 30 : text.Length;
                        byte[] content_tmp = new byte[length];
                        Array.Copy(text, content_tmp, length);
                        String account = System.Text.Encoding.ASCII.GetString(content_tmp);
                        text1.MakeText(account, new Vector2(tmpUIData.start_x, tmpUIData.start_y), tmpUIData.start_angle);
                        text1.SetColor(UI_Color[color_type]);
                        text1.SetCanvas(VectorLine_Canvas_ins);
                        text1.Draw();
                        text1.rectTransform.anchoredPosition3D = Vector3.zero;
                        text1.rectTransform.localScale = Vector3.one;
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the direct child of VectorLine_Canvas with the given name. A missing name is
    /// ignored, so modify and clear can call it for shapes that Add_UI skipped.
    /// </summary>
    private void Del_UI(string name)
    {
        Transform transform = VectorLine_Canvas.transform.Find(name);
        if (transform != null)
        {
            // 使用Destroy，后续添加相同名称的UI不会立即销毁，会发生命名冲突，故使用DestroyImmediate
            GameObject.DestroyImmediate(transform.gameObject);
        }
    }

    /// <summary>
    /// Decodes an IEEE 754 single-precision bit pattern by hand, with the sign in bit 31, the
    /// exponent in bits 23–30 and the fraction in bits 0–22. The value is the mantissa times
    /// 2^(exponent − 127 − 23), applied through repeated halving or doubling. Example: 0x3F800000
    /// has exponent 127 and mantissa 8388608, which is halved 23 times to give 1.0.
    /// </summary>
    public float HexToFloat(uint hex)
    {
        byte sign;
        byte exp_binary;
        ushort exp_decimal;
        float mantissa;
        float result = 0;

        sign = (byte)(hex >> 31);
        exp_binary = (byte)((hex & 0b_01111111100000000000000000000000) >> 23); //23-30
        // 阶码为 0 时（零和非规格化数）没有隐含的 1，指数按 1 计
        mantissa = (hex & 0b_00000000011111111111111111111111) + (exp_binary == 0 ? 0 : 0b_00000000100000000000000000000000);// 0-22
        exp_decimal = exp_binary == 0 ? (ushort)1 : exp_binary;
        // Exponents below 150 halve and the others double. For example, 0x41200000 (exponent 130,
        // mantissa 10485760) is halved 20 times to give 10.0.
        if (exp_decimal - 127 < 23)
        {
            for (int i = 0; i < (23 - exp_decimal + 127); ++i)
            {
                mantissa = mantissa / 2;
            }
        }
        else
        {
            for (int i = 0; i < (exp_decimal - 127 - 23); ++i)
            {
                mantissa = mantissa * 2;
            }
        }

        if (sign == 1)
        {
            mantissa = -mantissa;
        }

        result = mantissa;
        return result;
    }

    /// <summary>
    /// Reads the Communication header from the start of the payload and passes the message on only
    /// when receiverid resolves to a client receiver.
    /// </summary>
    private void OnCommunicationByServer(RecvProtoEvent recv)
    {
        CommunicationByteData proto = (CommunicationByteData)recv.proto;

        Communication comm = (Communication)ProtoManager.BytesToStruct(proto.data, 0, typeof(Communication));

        if (CommunicationUtility.GetReceiverType(comm.receiverid) == CommunicationType.Client)
        {
            OnCommunication(proto, comm);
        }
    } 

    /// <summary>
    /// Every payload struct sits directly after the header, at Marshal.SizeOf(Communication) bytes.
    /// Messages 258, 259 and 260 carry 2, 5 and 7 records, which are applied in order. When the
    /// 200-shape cap is reached, the later records in a batch are the ones dropped.
    /// </summary>
    private void OnCommunication(CommunicationByteData proto, Communication comm)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "get customUI data");
        switch (comm.dataid)
        {
            // 是否自定义UI的指示位 8 A0
            case 53632:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    ClientCustomData data =
                        (ClientCustomData)ProtoManager.BytesToStruct(proto.data, offset, typeof(ClientCustomData));
                    // Overwrites these fields on the shared ClientDataManager instance.
                    m_data.data1 = data.data1;
                    m_data.data2 = data.data2;
                    m_data.data3 = data.data3;
                    m_data.mask = data.mask;
                }
                break;

            // 自定义UI删除 9 0
            case 256:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDel data = (CustomUIDel)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDel));
                    CustomUIRawData tmpUIData = new CustomUIRawData();
                    // Delete codes 0, 1 and 2 are mapped to operation types. Any other code leaves
                    // operate_type at its default, and only layer is copied.
                    if (data.operate_type == 0)
                        tmpUIData.operate_type = (byte)UIOperateTypeE.NO_ADD;
                    else if (data.operate_type == 1)
                        tmpUIData.operate_type = (byte)UIOperateTypeE.CLEAR;
                    else if (data.operate_type == 2)
                        tmpUIData.operate_type = (byte)UIOperateTypeE.CLEAN;
                    tmpUIData.layer = data.layer;
                    DrawCustomUI(tmpUIData);
                }
                break;

            // 绘制一个图形 9 1
            case 257:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDrawOne data =
                        (CustomUIDrawOne)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDrawOne));
                    DrawCustomUI(data.uiRawData1);
                }
                break;
            case 258:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDrawTwo data =
                        (CustomUIDrawTwo)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDrawTwo));
                    DrawCustomUI(data.uiRawData1);
                    DrawCustomUI(data.uiRawData2);
                }
                break;
            case 259:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDrawFive data =
                        (CustomUIDrawFive)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDrawFive));
                    DrawCustomUI(data.uiRawData1);
                    DrawCustomUI(data.uiRawData2);
                    DrawCustomUI(data.uiRawData3);
                    DrawCustomUI(data.uiRawData4);
                    DrawCustomUI(data.uiRawData5);
                }
                break;
            case 260:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDrawSeven data =
                        (CustomUIDrawSeven)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDrawSeven));
                    DrawCustomUI(data.uiRawData1);
                    DrawCustomUI(data.uiRawData2);
                    DrawCustomUI(data.uiRawData3);
                    DrawCustomUI(data.uiRawData4);
                    DrawCustomUI(data.uiRawData5);
                    DrawCustomUI(data.uiRawData6);
                    DrawCustomUI(data.uiRawData7);
                }
                break;
            case 272:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    CustomUIDrawText data =
                        (CustomUIDrawText)ProtoManager.BytesToStruct(proto.data, offset, typeof(CustomUIDrawText));
                    // The only message that passes text, so graphic type 7 is drawn only from
                    // here.
                    DrawCustomUI(data.uiRawData1, data.text);
                }
                break;

            // Any other dataid decodes the bytes after the header as UTF-8 and changes no state.
            default:
                {
                    int offset = Marshal.SizeOf(typeof(Communication));
                    string str = Encoding.UTF8.GetString(proto.data, offset, proto.data.Length - offset);
                    // 内容只看找到的第一处终止符
                    int endIndex = str.IndexOf('\0');
                    if (endIndex != -1)
                    {
                        str = str.Substring(0, endIndex);
                    }
                }
                break;
    
        }
    }
}
