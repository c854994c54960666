/*
 * Shows and removes the full-screen overlays for the local robot: hit and low-HP flashes, the
 * shooter power tip, death, revival countdown and server-kill notices, a kick-off tip, and team
 * warnings. Start registers network handlers that either create overlays through UIWidgetFactory
 * or queue own-team warnings. Update accumulates time, calls DoUpdate about every half second, and
 * pulls one queued warning whenever no yellow or both-team warning is on screen. DoUpdate checks
 * login, game progress and survival state, and adds or removes overlays to match. Each overlay's
 * GameObject field is null while that overlay is not shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MaskManager : MonoBehaviour
{
    /// <summary>
    /// Shown while the robot is dead, unless it is aerial. Hidden whenever it is alive, logged out
    /// or not in the gaming state.
    /// </summary>
    public Image grayShader;
    /// <summary>
    /// Unity reports a destroyed object as equal to null. So every null check below lets an overlay
    /// be created again after this class or its own timer destroyed it.
    /// </summary>
    private GameObject death;
    private GameObject reborn;
    private GameObject serverkill;//服务器斩杀提示
    private GameObject warning_1;//两方警告
    private GameObject warning_2;//红警
    private GameObject warning_yellow;//黄警呢
    private GameObject kickoff;//被强退提示
    private GameObject shooter_power_off;//发弹机构断电提示
    private Notifier notifier;
    /// <summary>
    /// Seconds since the last DoUpdate. Update calls DoUpdate once this passes 0.5, and DoUpdate
    /// sets it back to zero.
    /// </summary>
    private float updateTimeSpan;
    private ClientDataManager data;
    /// <summary>
    /// Warnings for the client's own team wait here so that only one yellow or both-team warning
    /// mask is shown at a time.
    /// </summary>
    private Queue<WarningNotify> warning_queue;
    private GameObject missle;//飞镖命中提示
    private GameObject reduceHPEffect;//扣血
    private GameObject hitEffect;//角度扣血

    /// <summary>
    /// Latch for low HP. CheckLowBlood sets it on the first tick HP is at or under the threshold
    /// and clears it on the first tick above, so each crossing changes the mask timer once.
    /// </summary>
    public bool is_low_blood;
    /// <summary>
    /// Stays true while the shooter power tip should be visible. DestroyAliveMask leaves it set, so
    /// CheckShooterTip can rebuild the tip after a revival.
    /// </summary>
    public bool is_shootertip;
    /// <summary>
    /// Seconds since Start or since the last revival countdown ended. The plain death notice waits
    /// until this passes 2.
    /// </summary>
    private float death_timer;
    /// <summary>
    /// The handlers run on ThreadPool.MainLoop through the notifier. The queue built here is read
    /// by Update, which Unity calls only after Start.
    /// </summary>
    private void Start()
    {
        updateTimeSpan = 0f;
        data = ClientDataManager.Instance;
        notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.WarningAck, OnWarningEvent);
        notifier.AddEvent(ProtoDef.HitNotify, OnHitNotify);
        notifier.AddEvent(326, OnGameProgressNotify);
        notifier.AddEvent(ProtoDef.RobotResurgenceNotify, OnShowShooterTip);
        notifier.AddEvent(ProtoDef.KickOffRobotNotify, OnKickOffRobotNotify);
        warning_queue = new Queue<WarningNotify>();
        is_low_blood = false;
        death_timer = 0f;
    }
    /// <summary>
    /// Clearing the latch when progress reports GAMING makes CheckLowBlood start the long low-HP
    /// timer again if HP is still low.
    /// </summary>
    void OnGameProgressNotify(GameProgressNotifyEvent ev)
    {
        if (ev.curProgress == (int)eGameStatus.GAMING)
        {
            is_low_blood = false;
        }
    }
    /// <summary>
    /// Reacts only to the local robot, and only while it is connected and logged in. An infantry
    /// robot with an extra shooter needs both shooter and chassis power non-zero; any other robot
    /// needs only shooter power non-zero. An existing tip is never duplicated.
    /// </summary>
    void OnShowShooterTip(RecvProtoEvent ev)
    {
        RobotResurgenceNotify p = (RobotResurgenceNotify)ev.proto;
        if (p.robotId == data.rdata.robotID)             //只提示自身
            if (data.rdata.robotStatus.connState && data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
                if (data.rdata.robotType == (int)RobotType.INFANTRY)
                {
                    if (data.ShooterPower == 0) return;
                    if (data.robotsData[data.rdata.robotID].robotModule.hasExShooter && data.PanPower == 0) return;//有副枪的情况下，底盘功率没开也不用提示
                    if (shooter_power_off == null)
                    {
                        shooter_power_off = UIWidgetFactory.Instance.ShooterPowerOffTip();
                        is_shootertip = true;
                    }
                }
                else
                {
                    if (data.ShooterPower == 0) return;
                    if (shooter_power_off == null)
                    {
                        shooter_power_off = UIWidgetFactory.Instance.ShooterPowerOffTip();
                        is_shootertip = true;
                    }
                }
    }

    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        // Stops adding once it reaches 100, which keeps the float bounded. Any value above 2 has
        // the same effect on the death check.
        if (death_timer < 100f)
        {
            death_timer += Time.deltaTime;
        }
        //更新血条
        if (updateTimeSpan > 0.5f)
        {
            DoUpdate();
        }

        //更新警告信息
        if (warning_queue.Count > 0 && warning_yellow == null && warning_1 == null)
        {
            var p = warning_queue.Dequeue();
            WarningAtSelfTeam2021(p.type, p.robotID, p);
        }
    }
    private void DoUpdate()
    {
        updateTimeSpan = 0f;
        // The kick-off tip is removed when the client is not logged in or the progress status
        // check fails.
        if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || data.GameProgressStatus != 3)
        {
            if (kickoff != null)
            {
                Destroy(kickoff);
            }
        }

        // Removes the tip as soon as the power it depends on reads zero, using the same power
        // rules OnShowShooterTip uses to create it. Clearing is_shootertip stops CheckShooterTip
        // from rebuilding it.
        if (shooter_power_off != null)
        {
            if (data.rdata.robotType == (int)RobotType.INFANTRY)
            {
                if(data.robotsData[data.rdata.robotID].robotModule.hasExShooter)
                {
                    if (data.ShooterPower == 0 || data.PanPower == 0)
                    {
                        Destroy(shooter_power_off);
                        is_shootertip = false;
                    }
    
                }
                else
                {
                    if (data.ShooterPower == 0)
                    {
                        Destroy(shooter_power_off);
                        is_shootertip = false;
                    }
                }
            }
            else
            {
                if (data.ShooterPower == 0)
                {
                    Destroy(shooter_power_off);
                    is_shootertip = false;
                }
            }
        }
        // Outside a logged-in game, every death and alive overlay is removed and gray is hidden.
        // Nothing else is evaluated this tick.
        if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || data.GameProgressStatus != (int)eGameStatus.GAMING)
        {
            DestroyAllMask();
            if (grayShader.IsActive() == true)
            {
                grayShader.gameObject.SetActive(false);
            }
            return;
        }

        // Alive: death-related overlays and gray are removed, then low HP and the shooter tip are
        // evaluated.
        if (data.rdata.robotStatus.survivalState)
        {
            DestroyDeathMask();
            if (grayShader.IsActive() == true)
            {
                grayShader.gameObject.SetActive(false);
            }
            CheckLowBlood();
            CheckShooterTip();
            return;
        }
        //死亡
        DestroyAliveMask();
        if(data.rdata.robotType != (int)RobotType.AERIAL)
        {
            if (grayShader.IsActive() == false)
            {
                grayShader.gameObject.SetActive(true);
            }
        }
        // An active warning mask takes priority, and no death overlay is added while one is up.
        if (warning_1 != null || warning_2 != null || warning_yellow != null)//系统警告
        {
            return;
        }
        // Priority order is server kill, then revival countdown, then the plain death notice. Each
        // check returns early once its overlay exists.
        CheckServerKill();//服务器斩杀机制提示
        if (serverkill != null)
        {
            return;
        }
        CheckReborn();//复活计时
        if (reborn != null)
        {
            return;
        }

        // The plain notice appears only if the robot has joined and at least 2 seconds have passed
        // since start or since the last countdown ended.
        if (death == null && data.rdata.robotStatus.joinState && death_timer > 2f)//机器人死亡提示
        {
            death = UIWidgetFactory.Instance.CreateDeath();
        }
    }
    /// <summary>
    /// While the death sub-state is SERVER_KILL for a joined robot, the server-kill notice replaces
    /// both the death notice and the revival countdown. Otherwise any leftover server-kill notice
    /// is removed.
    /// </summary>
    void CheckServerKill()
    {
        if (data.rdata.robotStatus.deathSubState == (int)DeathSubState.SERVER_KILL && data.rdata.robotStatus.joinState)   //服务器斩杀机制
        {
            if (serverkill == null)
            {
                serverkill = UIWidgetFactory.Instance.CreateServerKill();
            }
            if (death != null)                                                                                                           //有服务器斩杀时，关闭死亡提示
            {
                Destroy(death);
            }
            if (reborn != null)                                                                                                        //如果存在复活倒计时，则关闭倒计时
            {
                Destroy(reborn);
            }
        }
        else if (serverkill != null)
        {
            Destroy(serverkill);
        }
    }
    void CheckReborn()
    {
        // Having a revival buff means a countdown is running. The countdown replaces the plain
        // death notice.
        if (Utility.GetBuffByRobotID(data.rdata.robotID, (int)BuffType.RobotResurgenceBuff) != null)
        {
            if (reborn == null)
            {
                reborn = UIWidgetFactory.Instance.CreateReborn();
            }
            if (death != null)                                                                                                           //死亡复活倒计时存在 则关闭死亡提示
            {
                Destroy(death);
            }
            var resurgence_buff = Utility.GetBuffByRobotID(data.rdata.robotID, (int)BuffType.RobotResurgenceBuff);
            // Passes 1 minus the ratio of the buff's left time to its max time, so the bar fills
            // as the time runs out. A max time of 0 passes 0 and avoids dividing by zero.
            reborn.GetComponent<Reborn>().SetScale(resurgence_buff.buff_max_time == 0 ? 0 : 1 - resurgence_buff.buff_left_time / resurgence_buff.buff_max_time);
        }
        else if (reborn != null)                                                                                                      //如果存在复活倒计时，则关闭倒计时
        {
            Destroy(reborn);
            death_timer = 0f;
        }
    }
    /// <summary>
    /// Hit types are split into two groups. Shooting, range, speed and heat penalties use the
    /// HP-reduce flash; dart, bomb and collision hits use the hit-effect mask.
    /// </summary>
    void OnHitNotify(RecvProtoEvent ev)
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "收到扣血信息");
        HitNotify p = (HitNotify)ev.proto;
        if (data.rdata.robotID != p.robot_id) return;
        if (p.hit_type == (int)HitType.SHOOT_HIT || p.hit_type == (int)HitType.BULLET_OUT_OF_RANGE || p.hit_type == (int)HitType.SPEED_EXCEED_CHASSIS ||
                p.hit_type == (int)HitType.SPEED_EXCEED_SHOOTER || p.hit_type == (int)HitType.HEAT_EXCEED)
        {
            if (reduceHPEffect == null)
            {
                reduceHPEffect = UIWidgetFactory.Instance.CreateHPReduceMask(gameObject.transform);
                reduceHPEffect.GetComponent<HittedTransAlpha>().SetRemainTime(2f);
            }
            else
            {
                // While HP is low, the flash is running the 420 second time set by CheckLowBlood.
                // Skipping the 2 second reset keeps a hit from cutting it short.
                if (!IsLowBlood())
                {
                    reduceHPEffect.GetComponent<HittedTransAlpha>().SetRemainTime(2f);
                }
            }
        }
        else if (p.hit_type == (int)HitType.DART_HIT || p.hit_type == (int)HitType.BOMB_HIT || p.hit_type == (int)HitType.COLLISION_HIT)
        {
            if (hitEffect == null)
            {
                hitEffect = UIWidgetFactory.Instance.CreateHitEffectMask(gameObject.transform);
            }
            else
            {
                // A hit effect that is already shown gets its timer restarted instead of a second
                // copy being created.
                hitEffect.GetComponent<AttackedMask>().ResetTime();
            }
        }
    }
    void OnKickOffRobotNotify(RecvProtoEvent ev)
    {
        KickOffRobotNotify p = (KickOffRobotNotify)ev.proto;
        // Only a kick-off for CHANGE_ROLE shows the tip. DoUpdate removes it once the login or
        // progress check fails.
        if (p.reason == (int)KickOffReason.CHANGE_ROLE)  //改变角色离场
        {
            if (kickoff == null)
            {
                kickoff = UIWidgetFactory.Instance.CreateKickOff();
            }
        }
    }
    /// <summary>
    /// Aerial robots never get the low-HP flash. The threshold is 20% of fixHP.
    /// </summary>
    void CheckLowBlood()
    {
        if (data.rdata.robotType == (int)RobotType.AERIAL)
        {
            return;
        }
        // Example: with fixHP 600 the threshold is 120. At curHP 120 the flash starts, or is
        // extended, to last 420 seconds.
        if (data.rdata.curHP <= data.rdata.fixHP * 0.2f && !is_low_blood)
        {
            is_low_blood = true;
            if (reduceHPEffect == null)
            {
                reduceHPEffect = UIWidgetFactory.Instance.CreateHPReduceMask(gameObject.transform);
                reduceHPEffect.GetComponent<HittedTransAlpha>().SetRemainTime(420f);
            }
            else
            {
                reduceHPEffect.GetComponent<HittedTransAlpha>().SetRemainTime(420f);
            }
        }

        // Once HP climbs above the threshold, the flash is shortened to 2 seconds so it fades out.
        if (data.rdata.curHP > data.rdata.fixHP * 0.2f && is_low_blood)
        {
            is_low_blood = false;
            if (reduceHPEffect != null)
            {
                reduceHPEffect.GetComponent<HittedTransAlpha>().SetRemainTime(2f);
            }
        }
    }
    /// <summary>
    /// Uses the same 20% threshold as CheckLowBlood, but reads current HP directly without the
    /// latch.
    /// </summary>
    bool IsLowBlood()
    {
        return data.rdata.curHP <= data.rdata.fixHP * 0.2f;
    }

    /// <summary>
    /// Rebuilds the tip while is_shootertip is still set, for example after DestroyAliveMask
    /// removed it on death.
    /// </summary>
    void CheckShooterTip()
    {
        if (is_shootertip && shooter_power_off == null)
        {
            shooter_power_off = UIWidgetFactory.Instance.ShooterPowerOffTip();
        }
    }
    bool IsModuleOffline()
    {
        bool onechek = false;
        for (int i = 0; i < data.rdata.robotModule.strikeNum; i++)
        {
            onechek = data.rdata.robotModule.strike[i];
            if (onechek == false)
            {
                return true;
            }
        }
        if (data.rdata.robotType == (int)RobotType.INFANTRY)
        {
            onechek = data.rdata.robotModule.bigShooterDetect;
            if (onechek == false)
            {
                return true;
            }
            if (data.rdata.robotModule.hasExShooter)
            {
                onechek = data.rdata.robotModule.smallShooterDetect[0];
                if (onechek == false)
                {
                    return true;
                }
            }
        }
        else
        {
            if (data.rdata.robotModule.smallShooterDetectNum >= 1)
            {
                onechek = data.rdata.robotModule.smallShooterDetect[0];
                if (onechek == false)
                {
                    return true;
                }
            }
            if (data.rdata.robotModule.smallShooterDetectNum == 2)
            {
                onechek = data.rdata.robotModule.smallShooterDetect[1];
                if (onechek == false)
                {
                    return true;
                }
            }
        }

        if (data.rdata.robotType == (int)RobotType.INFANTRY || data.rdata.robotType == (int)RobotType.HERO)
        {
            onechek = data.rdata.robotModule.cap;
        }

        return !onechek;
    }
    bool IsOverHeat()
    {
        if (data.rdata.robotType == (int)RobotType.ENGINEER)
        {
            if (data.rdata.robotModule.smallShooterDetectNum == 0)
            {
                return false;
            }
            return data.rdata.smallCurHeat2 > data.rdata.smallFixHeat2;
        }
        if (data.rdata.robotType == (int)RobotType.HERO)
        {
            if (data.rdata.robotModule.smallShooterDetectNum == 1)
            {
                return data.rdata.smallCurHeat > data.rdata.smallFixHeat;
            }
            else if (data.rdata.robotModule.hasExShooter)
            {
                return data.rdata.smallCurHeat > data.rdata.smallFixHeat || data.rdata.smallCurHeat2 > data.rdata.smallFixHeat2;
            }
        }
        if (data.rdata.robotType == (int)RobotType.INFANTRY)
        {
            if (data.rdata.robotModule.smallShooterDetectNum == 1)
            {
                return data.rdata.bigCurHeat > data.rdata.bigFixHeat;
            }
            else if (data.rdata.robotModule.hasExShooter)
            {
                return data.rdata.bigCurHeat > data.rdata.bigFixHeat || data.rdata.smallCurHeat2 > data.rdata.smallFixHeat2;
            }
        }

        return false;
    }
    bool IsOverPower()
    {
        if (data.rdata.robotType == (int)RobotType.ENGINEER)
        {
            return false;
        }
        return data.rdata.curPower > data.rdata.fixPower && data.rdata.cachePower <= 0;
    }
    bool IsOverSpeed()
    {
        int num = data.rdata.robotModule.smallShooterDetectNum + data.rdata.robotModule.bigShooterDetectNum;
        if (num == 1)
        {
            return CheckSingleShooter();
        }
        else if (num == 2)
        {
            return CheckDoubleShooter();
        }

        return false;
    }
    bool CheckSingleShooter()
    {
        float cur = 0;
        float fix = 0;
        if (data.rdata.robotType == (int)RobotType.INFANTRY)
        {
            cur = data.rdata.bigSpeed;
            fix = data.rdata.bigFixSpeed;
        }
        else
        {
            cur = data.rdata.smallSpeed;
            fix = data.rdata.smallFixSpeed;
        }
        if (cur > fix)
        {
            return true;
        }

        return false;
    }
    bool CheckDoubleShooter()
    {
        float cur1 = 0, cur2 = 0;
        float fix1 = 0, fix2 = 0;
        if (data.rdata.robotType == (int)RobotType.INFANTRY)
        {
            cur1 = data.rdata.bigSpeed;
            fix1 = data.rdata.bigFixSpeed;
            cur2 = data.rdata.smallSpeed2;
            fix2 = data.rdata.smallFixSpeed2;
        }
        if (data.rdata.robotType == (int)RobotType.HERO)
        {
            cur1 = data.rdata.smallSpeed;
            fix1 = data.rdata.smallFixSpeed;
            cur2 = data.rdata.smallSpeed2;
            fix2 = data.rdata.smallFixSpeed2;
        }
        if (cur1 > fix1 || cur2 > fix2)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Removes both the death and the alive overlay groups. Warning masks and the kick-off tip are
    /// left alone.
    /// </summary>
    void DestroyAllMask()
    {
        DestroyDeathMask();
        DestroyAliveMask();
    }
    /// <summary>
    /// is_shootertip is left unchanged here, so the tip can return once the robot is alive again.
    /// </summary>
    void DestroyAliveMask()
    {
        if (reduceHPEffect != null)
        {
            Destroy(reduceHPEffect);
        }
        if (shooter_power_off != null)
        {
            Destroy(shooter_power_off);
        }
    }
    void DestroyDeathMask()
    {
        if (death != null)
        {
            Destroy(death);
        }
        if (reborn != null)
        {
            Destroy(reborn);                                                                                                          //如果存在复活倒计时，则关闭倒计时
        }
        if (serverkill != null)
        {
            Destroy(serverkill);
        }
    }
    /// <summary>
    /// Warnings for the client's own team are queued for Update. Warnings for other teams go to
    /// WarningAtEnemyTeam and are not queued.
    /// </summary>
    void OnWarningEvent(RecvProtoEvent ev)                                        //显示全屏警报
    {
        WarningNotify p = (WarningNotify)ev.proto;
        if (p.team == data.ClientTeamID)                                        //操作手所属团队与警报团队相同
        {
            warning_queue.Enqueue(p);
        }
        else                                                                    //操作手所属团队与警报团队不同
        {
            WarningAtEnemyTeam(p.type);
        }
    }
    void WarningAtSelfTeam(int level, int robotid)
    {
        DestroyAllMask();
        if (level == 1)
        {
            if (warning_1 == null)
            {
                warning_1 = UIWidgetFactory.Instance.CreateWarningMask(1);
            }
            else
            {
                warning_1.GetComponent<MaskWaring>().ResetTime();
            }
        }

        if (level == 2)
        {
            if (warning_2 == null)
            {
                warning_2 = UIWidgetFactory.Instance.CreateWarningMask(2);
            }
            else
            {
                warning_2.GetComponent<MaskWaring>().ResetTime();
            }
            if (robotid != data.rdata.robotID)
            {
                warning_2.GetComponent<MaskWaring>().SetTime(2f);
            }
        }

        if (level == 3)
        {
            if (warning_yellow == null)
            {
                warning_yellow = UIWidgetFactory.Instance.CreateWarningMask(3);
            }
            else
            {
                warning_yellow.GetComponent<MaskWaring>().ResetTime();
            }
            if (robotid != data.rdata.robotID)
            {
                warning_yellow.GetComponent<MaskWaring>().SetTime(3f);
            }

        }
        if (robotid == data.rdata.robotID)                                          //警报对象是自己
        {
            if (data.rdata.warningCredit <= 2)                                         //违规击打方 2次警告提示红警将被罚下场
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_RedCard"));    //"一旦出现一次红色警告或两次黄色警告，你将被罚下场！",
            }
            else if (data.rdata.warningCredit <= 5)                                    //违规击打方 5次警告提示黄警将被罚下场
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_YellowCard"));   //"一旦出现两次黄色警告，你将被罚下场！",
            }
        }
    }
    /// <summary>
    /// Clears the death and alive overlays first so the warning is the only mask on screen.
    /// </summary>
    void WarningAtSelfTeam2021(int level, int robotid, WarningNotify param)
    {
        DestroyAllMask();
        // A level 2 warning uses the yellow mask. SetParm fills in the self-view text and
        // duration; for an existing mask it refreshes the data and restarts the timer.
        if (level == 2)
        {
            if (warning_yellow == null)
            {
                warning_yellow = UIWidgetFactory.Instance.CreateWarningMask(2);
                warning_yellow.GetComponent<MaskWaring>().SetParm(param);
            }
            else
            {
                warning_yellow.GetComponent<MaskWaring>().SetParm(param);
                warning_yellow.GetComponent<MaskWaring>().ResetTime();
            }
            // When the warning targets another robot, SetParmNotMe overrides the text and duration
            // with the bystander view.
            if (robotid != data.rdata.robotID)
            {

                warning_yellow.GetComponent<MaskWaring>().SetParmNotMe(param);
            }

        }

        // A level 1 warning uses the both-team mask with its own component.
        if (level == 1)
        {
            if (warning_1 == null)
            {
                warning_1 = UIWidgetFactory.Instance.CreateWarningMask(1);
                warning_1.GetComponent<BothMaskWaring>().SetParm(param);
            }
            else
            {
                warning_1.GetComponent<BothMaskWaring>().SetParm(param);
                warning_1.GetComponent<BothMaskWaring>().ResetTime();
            }
        }

        // For the local robot, a credit of 2 or less shows the red-card pop and 3 to 5 shows the
        // yellow-card pop. Above 5 there is no pop.
        if (robotid == data.rdata.robotID)                                          //警报对象是自己
        {
            if (data.rdata.warningCredit <= 2)                                         //违规击打方 2次警告提示红警将被罚下场
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_RedCard"));    //"一旦出现一次红色警告或两次黄色警告，你将被罚下场！",
            }
            else if (data.rdata.warningCredit <= 5)                                    //违规击打方 5次警告提示黄警将被罚下场
            {
                MessageCenter.ShowRedPop(LanguageManager.GetString("Message_YellowCard"));   //"一旦出现两次黄色警告，你将被罚下场！",
            }
        }

    }
    void WarningAtEnemyTeam(int level)                                            //警报对象不是自己
    {
    }
    /// <summary>
    /// The null check covers the case where Start never ran.
    /// </summary>
    private void OnDestroy()
    {
        if (notifier != null)
        {
            notifier.Clear();
        }
    }
}
