/*
 * Drives the RmRecorder singleton from match-progress messages: both the first-sync snapshot and
 * later progress acks map a status to starting, delayed-stopping or stopping a recording. The last
 * handled progress value is kept so that repeated acks with the same value are ignored. Update
 * stops recording and clears that value when login is lost, so the next ack is acted on again.
 * Every start here goes through a coroutine that first stops any active recording and waits for
 * the recorder to report idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RMVideoRecoder : MonoBehaviour {
    private ClientDataManager mBattleData;
    private INotifier notifier;
    /// <summary>
    /// -1 matches no status, so the first progress ack after Start or after a logout is always
    /// handled.
    /// </summary>
    private int progress = -1;
    // Use this for initialization
    void Start () {
        mBattleData = ClientDataManager.Instance;
        this.notifier = new Notifier(ThreadPool.MainLoop);
        progress = -1;
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
        notifier.AddEvent(ProtoDef.FirstSyncAck, OnFirstSync);
        RmRecorder.Instance.SetStartRecoredEvent(StartRecordingCallBack);
        RmRecorder.Instance.SetStopRecoredEvent(StopRecordingCallBack);
    }
    void OnFirstSync(RecvProtoEvent ev)
    {
        FirstSync proto = (FirstSync)ev.proto;
        mBattleData.isPaused = proto.battleFirstData.isPaused == 1 ? true : false;
        mBattleData.GameProgressStatus = proto.battleFirstData.progress;
        // Stored so that a following CurrentProgress ack with the same value is skipped.
        progress = proto.battleFirstData.progress;
        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("*************OnFirstSync progress:{0} *************", progress));
        if (mBattleData.GameProgressStatus == (int)eGameStatus.GAMING)                                 //游戏开始
        {
            StartCoroutine(StartRecording());
        } else if (mBattleData.GameProgressStatus == (int)EGameProgressStatus.GameEnd)
        {
            StartCoroutine(StopRecordingDelay());
        } else if (mBattleData.GameProgressStatus == (int)eGameStatus.READY || mBattleData.GameProgressStatus == (int)eGameStatus.CHECK_PAUSE) {
            StartCoroutine(StartRecording());
        } else if (mBattleData.GameProgressStatus == (int)EGameProgressStatus.GameBegin) {
            StopRecording();
        }
       
    }
    void OnCurGameProgress(RecvProtoEvent ev)
    {
        CurrentProgress proto = (CurrentProgress)ev.proto;
        if (progress == proto.curProgress) {
            return;
        }
        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("*************OnCurGameProgress progress:{0} *************", progress));
        progress = proto.curProgress;
        if (proto.curProgress == (int)eGameStatus.GAMING)                                //游戏开始
        {
            StartCoroutine(StartRecording());
        } else if (proto.curProgress == (int)EGameProgressStatus.GameEnd) {
            StartCoroutine(StopRecordingDelay());
        } else if (proto.curProgress == (int)eGameStatus.READY) {
            StartCoroutine(StartRecording());
        } else if (proto.curProgress == (int)EGameProgressStatus.GameBegin) {
            StopRecording();
        }
    }
    void StartRecordingCallBack()
    {
        Debug.Log("RmRecorder  callback开始录制视频");
    }
    void StopRecordingCallBack()
    {
        Debug.Log("RmRecorder  callback结束录制视频");
    }
    // Update is called once per frame
    void Update () {
        // Logging out mid-recording stops it and resets progress, so the same status arriving
        // after re-login starts recording again.
        if (RmRecorder.Instance.IsRecording() == 1 && mBattleData.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS) {
            progress = -1;
            StopRecording();
        }
    }

    public IEnumerator StartRecording()
    {
        if (RmRecorder.Instance.IsRecording() == 1) {
            RmRecorder.Instance.StopRecord();
        }
        // Yields frame by frame until the recorder reports 0, so a new recording never begins
        // while the previous one is still marked active.
        while (RmRecorder.Instance.IsRecording() != 0) {
            yield return 0;
        }
        if (CanRecording()) {
            RmRecorder.Instance.StartRecord();
        }
        
    }
    public IEnumerator StopRecordingDelay()
    {
        float t = 0;
        // Accumulates Time.deltaTime, so the delay is five seconds of scaled game time and
        // stretches if timeScale is below 1.
        while (t < 5) {
            t = t + Time.deltaTime;
            yield return 0;
        }
        if (RmRecorder.Instance.IsRecording() == 1) {
            RmRecorder.Instance.StopRecord();
        }
    }
    public void StopRecording()
    {
        if (RmRecorder.Instance.IsRecording() == 1) {
            RmRecorder.Instance.StopRecord();
        }
    }

    void OnDestroy()
    {
        if (notifier != null)
        {
            notifier.Clear();
        }
        StopRecording();
    }
    public bool CanRecording()
    {
        if (mBattleData.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
            return false;
        return true;
    }
}
