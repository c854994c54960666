/*
 * Every five seconds while login has succeeded, compares the current frequency with the channel
 * configured for this client's robot. When they differ, it queues a set-frequency proto on the
 * video port's event loop. Awake exposes the component as a static Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using System.Net.Sockets;

public class VideoPanel2019 : MonoBehaviour
{
    private static VideoPanel2019 m_instance;
    public static VideoPanel2019 Instance
    {
        get { return m_instance; }
    }

    private float CheckTimer;

    // Use this for initialization
    void Start()
    {
        CheckTimer = 0;
    }

    void Awake()
    {
        m_instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            CheckTimer += Time.deltaTime;
            if (CheckTimer >= 5)
            {
                // Subtracting 5 instead of zeroing keeps the overshoot, so 5.02 seconds leaves
                // 0.02 and the period does not drift.
                CheckTimer -= 5;
                SetVideoChannel(ClientDataManager.Instance.rdata.robotID);
            }
        }
    }

    public void SetVideoChannel(int _robot_id)
    {
        // current_channel is indexed by robot id, so _robot_id must fall within its bounds.
        if (VideoConfig.Instance.current_channel != null && ClientDataManager.Instance.current_freq != VideoConfig.Instance.current_channel[_robot_id])
        {
            // The configured channel is looked up in videoFreq. The resulting value goes into both
            // freq_id and freq.
            ushort _current_freq = (ushort)VideoRobotIDChannel.videoFreq[VideoConfig.Instance.current_channel[_robot_id]];
            DUSS_MB_CMD_HDVT_SET_CONFIG__INFO proto = new DUSS_MB_CMD_HDVT_SET_CONFIG__INFO();
            proto.configuration_id = 15;
            proto.freq_id = _current_freq;
            proto.camp_freq = 17;
            proto.freq = _current_freq;
            VideoSendSerialProtoEvent ev = new VideoSendSerialProtoEvent(ProtoDef.CMD_ID_SET_FREQ_ID);
            ev.proto = proto;
            // The proto is posted as an event to the video port loop rather than sent from this
            // frame.
            ThreadPool.VideoPortLoop.PostEvent(ev);
        }
    }


}
