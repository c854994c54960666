/*
 * Drives match music on its own AudioSource and fires one-shot event sounds through the shared
 * AudioManager, reacting to server messages registered in Start. Progress messages go through
 * CheckGameProgress, which picks the music clip by progress value. Update keeps the volume in step
 * with DataManager and switches to the looping game track once the countdown clip ends while
 * progress status is 5. The hit, shot, death and rune handlers only choose a clip name from the
 * message fields, and several ignore robots other than the local one.
 */
using UnityEngine;


public class AudioPlayer : MonoBehaviour
{
    private ClientDataManager m_data;
    bool isleft5 = false;

    private Notifier notifier = null;

    public AudioClip Music_3min;
    public AudioClip Music_Game;
    public AudioClip Music_Validate;
    public AudioClip Music_CountDown;

    public AudioSource source;
    
    /// <summary>
    /// Last applied background volume on a 0 to 100 scale; it starts at 50, so if DataManager also
    /// reports 50 the source volume is left untouched.
    /// </summary>
    int BGVolume;

    // Use this for initialization
    void Start()
    {
        m_data = ClientDataManager.Instance;
        isleft5 = false;
        BGVolume = 50;

        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.FirstSyncAck, OnFirstSync);
        notifier.AddEvent(ProtoDef.RobotDeathNotify, OnRobotDeathNotify);
        notifier.AddEvent(ProtoDef.RuneNotify, OnRuneNotify);
        notifier.AddEvent(ProtoDef.HitNotify, OnHitNotify);
        notifier.AddEvent(ProtoDef.CurGameProgressAck, OnCurGameProgress);
        notifier.AddEvent(ProtoDef.WeaponFire, OnWeaponFireNotify);
        notifier.AddEvent(ProtoDef.KillAchievement, OnKillAchievement);
    }

    void OnFirstSync(RecvProtoEvent ev)
    {
        FirstSync ack = (FirstSync)ev.proto;
        CheckGameProgress(ack.battleFirstData.progress);
    }

    void OnKillAchievement(RecvProtoEvent ev)
    {
    }

    void Update(){


        // Converts the 0 to 100 setting to the AudioSource 0 to 1 range only when it changes, for
        // example 80 becomes 0.8.
        if (BGVolume != DataManager.Instance.currentBGVolume)
        {
            BGVolume = DataManager.Instance.currentBGVolume;
            source.volume = BGVolume/100.0f;
        }

        if (m_data.GameLeftTime > 0 && m_data.GameLeftTime < 6 && (!isleft5) && m_data.GameProgressStatus == (int)eGameStatus.GAMING)
        {
            isleft5 = true;
            AudioManager.GetInstance().PlayByName("2自检", false);
        }

        // Any login status other than 1 silences the music and skips all later music logic for
        // this frame.
        if (m_data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
        {
            if (source.isPlaying)
                source.Stop();
            return;
        }

        if(m_data.GameProgressStatus == (int)eGameStatus.GAMING )
        {
            // While the non-looping countdown clip is still playing, the game track waits; once it
            // finishes, the check below restarts the source with Music_Game on loop.
            if(source.clip == Music_CountDown && source.isPlaying)
            {
                return;
            }

            if(source.clip != Music_Game || !source.isPlaying)
            {
                source.Stop();
                source.clip = Music_Game;
                source.loop = true;
                source.Play();
            }
        }     
    }

    void OnRobotDeathNotify(RecvProtoEvent ev){


        // Death sounds play only while progress status is 5, and only for robot ids 10 and 110.
        if (m_data.GameProgressStatus != (int)eGameStatus.GAMING)
            return;

        RobotDeathNotify notify = (RobotDeathNotify)ev.proto;



        if (notify.robotid_death == (int)RobotID.R_ID_BASE || notify.robotid_death == (int)RobotID.B_ID_BASE)
        {
            AudioManager.GetInstance().PlayByName("7-2基地被打爆", false);
            return;
        }
    }

    void OnRuneNotify(RecvProtoEvent ev){

        RuneNotify notify = (RuneNotify)ev.proto;

        if (notify.state ==4 || notify.state==9)
        {
            AudioManager.GetInstance().PlayByName("8激活能量机关", false);
        }
    }

    void OnHitNotify(RecvProtoEvent ev){

        HitNotify notify = (HitNotify)ev.proto;

        if (notify.hit_type == (int)HitType.DART_HIT)//飞镖
        {
            AudioManager.GetInstance().PlayByName("5飞镖命中", false);
            return;
        }

        // The 42mm and 17mm hit clips play only when the hit robot is the local robot. A dart hit
        // plays for any robot, and any other hit type is silent.
        if (notify.hit_type == 2)//42MM
        {
            if (m_data.rdata.robotID != notify.robot_id){

                return;
            }
            

            AudioManager.GetInstance().PlayByName("16-1被42mm弹丸打中", false);
            return;
        }

        if (notify.hit_type == 1)//17MM
        {
            if (m_data.rdata.robotID != notify.robot_id)
                return;

            AudioManager.GetInstance().PlayByName("16-2被17mm弹丸打中", false);
            return;
        }
    }

    void OnCurGameProgress(RecvProtoEvent ev){

        CurrentProgress Prog = (CurrentProgress)ev.proto;

        CheckGameProgress(Prog.curProgress);
    }

    void CheckGameProgress(int curProgress){

        if (curProgress == (int)EGameProgressStatus.GameStart)
        {
            source.Stop();
            source.clip = Music_CountDown;
            source.loop = false;
            source.Play();
        }
        else if (curProgress == (int)EGameProgressStatus.DownCount
            || curProgress==(int)EGameProgressStatus.WaitStart)
        {
            // Entering either waiting phase keeps an already running Music_3min going instead of
            // restarting it.
            if (source.isPlaying && source.clip == Music_3min)
                return;

            source.clip = Music_3min;
            source.loop = true;
            source.Play();
        }
        else if(curProgress == (int)EGameProgressStatus.GameEnd)
        {
            source.Stop();
            source.clip = Music_Validate;
            source.loop = false;
            source.Play();

        }else if (curProgress==(int)EGameProgressStatus.GameBegin)
        {
            // GameBegin stops playback and starts no clip; a progress value with no branch leaves
            // the source as it is.
            source.Stop();
        }
    }


    void OnWeaponFireNotify(RecvProtoEvent ev){

        WeaponFireNotify noti = (WeaponFireNotify)ev.proto;
        // Shot sounds are limited to the local robot; bullet types 2 and 1 pick different clips,
        // and other types play nothing.
        if (m_data.rdata.robotID != noti.robotid)
        {
            return;
        }

        if (noti.bullet_type == 2)
        {
            AudioManager.GetInstance().PlayByName("17-1 42mm弹丸", false);
            return;
        }
        if (noti.bullet_type == 1)
        {
            AudioManager.GetInstance().PlayByName("17-2小弹丸", false);
            return;
        }

    }

    /// <summary>
    /// Sums curHP over robotsData slots 1 to 7 for team 0, or 101 to 107 for team 1, skipping base
    /// entries and robots whose joinState is false. Any other team value returns 0.
    /// </summary>
    public int TeamTotalCurHPWithoutBase(int team){

        int sum = 0;
                
        if(team ==0)
        {
            for (int i = 1; i <= 7;i++ )
            {
                if (m_data.robotsData[i].robotType != (int)ENTITYTYPE.Base && m_data.robotsData[i].robotStatus.joinState)
                {
                    sum += m_data.robotsData[i].curHP;
                }
                    
            }
        }else if (team ==1)
        {
            for (int i = 101; i <= 107; i++)
            {
                if (m_data.robotsData[i].robotType != (int)ENTITYTYPE.Base && m_data.robotsData[i].robotStatus.joinState)
                {
                    sum += m_data.robotsData[i].curHP;
                }
            } 
        }
        
        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("team {0} 总血量{1}",team,sum));

        return sum;
    }

    /// <summary>
    /// Ids 1 to 11 map to TEAM_1 and 101 to 111 map to TEAM_2; any other id falls back to TEAM_1.
    /// </summary>
    int GetTeamID(int robotid){

        if (robotid>=1 && robotid<=11)
        {
            return (int)ERobotTeamID.TEAM_1;
        }
        if (robotid>=101 && robotid<=111)
        {
            return (int)ERobotTeamID.TEAM_2;
        }
        return (int)ERobotTeamID.TEAM_1;
    }
}
