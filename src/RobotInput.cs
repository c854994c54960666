/*
 * Samples the pilot's mouse and keyboard and sends the same snapshot to two outgoing loops at a
 * fixed interval (the video-port loop exists, and is sent to, only when video_version is 1 or 2).
 * Awake publishes the component as Instance, and Start caches ClientDataManager, which Update
 * reads on its first check. Update decides whether to send based on the game state
 * and the performance data. GetInputStatus packs the input into an Input_Device_Status_TC, which
 * is then copied field by field into the RC form.
 */
using DG.Tweening;
using UnityEngine;

public class RobotInput : MonoBehaviour
{
    float sendMoveTime;

    private static RobotInput m_instance;
    public static RobotInput Instance
    {
        get { return m_instance; }
    }
    ClientDataManager m_data;
    public short seqnum;

    void Awake()
    {
        m_instance = this;
    }
    void Start()
    {
        m_data = ClientDataManager.Instance;
    }

    /// <summary>
    /// Mouse motion inside ±0.001 counts as zero. Larger motion is scaled by MouseSensitive as a
    /// percentage and truncated to short, so an axis value of 0.5 at sensitivity 50 gives 15 on X
    /// and -15 on Y, whose sign is flipped.
    /// </summary>
    Input_Device_Status_TC GetInputStatus()
    {
        Input_Device_Status_TC key_status = new Input_Device_Status_TC();
        float mxf = Input.GetAxis("Mouse X");
        float myf = Input.GetAxis("Mouse Y");
        if (-0.001f < mxf && mxf < 0.001f)
        {
            key_status.mouse_x = 0;
        }
        else
        {
            key_status.mouse_x = (short)(mxf * 60 * DataManager.Instance.MouseSensitive / 100);
        }
        if (-0.001f < myf && myf < 0.001f)
        {
            key_status.mouse_y = 0;
        }
        else
        {
            key_status.mouse_y = (short)(myf * (-60 * DataManager.Instance.MouseSensitive / 100));
        }
        key_status.mouse_z = (short)(100 * Input.GetAxis("Mouse ScrollWheel"));

        if (Input.GetKey(KeyCode.Mouse0))
        { key_status.left_button_down = 1; }
        if (Input.GetKey(KeyCode.Mouse1))
        { key_status.right_button_down = 1; }

        // Each key sets one bit of the 16-bit mask, from W in bit 0 to B in bit 15. Left and right
        // Shift share a bit, as do left and right Control, and holding W and D gives 0x0009.
        ushort key_value = 0x00;
        if (Input.GetKey(KeyCode.W))
            key_value |= 0x0001;
        if (Input.GetKey(KeyCode.S))
            key_value |= 0x0002;
        if (Input.GetKey(KeyCode.A))
            key_value |= 0x0004;
        if (Input.GetKey(KeyCode.D))
            key_value |= 0x0008;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            key_value |= 0x0010;
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            key_value |= 0x0020;
        if (Input.GetKey(KeyCode.Q))
            key_value |= 0x0040;
        if (Input.GetKey(KeyCode.E))
            key_value |= 0x0080;
        if (Input.GetKey(KeyCode.R))
            key_value |= 0x0100;
        if (Input.GetKey(KeyCode.F))
            key_value |= 0x0200;
        if (Input.GetKey(KeyCode.G))
            key_value |= 0x0400;
        if (Input.GetKey(KeyCode.Z))
            key_value |= 0x0800;
        if (Input.GetKey(KeyCode.X))
            key_value |= 0x1000;
        if (Input.GetKey(KeyCode.C))
            key_value |= 0x2000;
        if (Input.GetKey(KeyCode.V))
            key_value |= 0x4000;
        if (Input.GetKey(KeyCode.B))
            key_value |= 0x8000;
        key_status.keyboard_value = key_value;
        key_status.reserved = 0;
        return key_status;
    }

    void Update()
    {
        if (m_data.GameProgressStatus == GameProgressStatus.GameFinished)
        {
            return;
        }
        if (!GameManager.Instance.bReadUserInput)
        {
            return;
        }
        // Nothing is sent while the first performance entry's decoded type equals the literal
        // below.
        if (m_data.rdata.performance.data != null)
        {
            string strTmp = UserIDConvertor.GetGB2312FromBase64(m_data.rdata.performance.data[0].性能类型);
            if (strTmp == "自动底盘")
            {
                return;
            }
        }

        // Subtracting the interval instead of resetting the timer keeps the remainder, so a 0.05 s
        // frame sends once and carries 0.017 s. At most one send happens per frame, and a long
        // frame's backlog drains over later frames.
        sendMoveTime += Time.deltaTime;
        if (sendMoveTime > 0.033f)
        {
            sendMoveTime -= 0.033f;
            Input_Device_Status_TC key_status = GetInputStatus();
            // seqnum goes up once per send and wraps to -32768 after 32767 in C#'s default
            // unchecked context.
            seqnum ++;

            if (VideoConfig.Instance.video_version == 1 || VideoConfig.Instance.video_version == 2)
                ThreadPool.VideoPortLoop.PostEvent(new SendTCInputStatusEvent(key_status));

            Input_Device_Status_RC key_status_rc = new Input_Device_Status_RC();
            key_status_rc.mouse_x = key_status.mouse_x;
            key_status_rc.mouse_y = key_status.mouse_y;
            key_status_rc.mouse_z = key_status.mouse_z;
            key_status_rc.left_button_down = key_status.left_button_down;
            key_status_rc.right_button_down = key_status.right_button_down;
            key_status_rc.keyboard_value = key_status.keyboard_value;
            key_status_rc.reserved = key_status.reserved;
            ThreadPool.PortLoop.PostEvent(new SendRCInputStatusEvent(key_status_rc));
        }
    }
}
