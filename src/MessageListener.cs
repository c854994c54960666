/*
 * Watches hit notifications and base state to raise centre banners and alarm sounds through
 * MessageCenter. OnHitNotify is registered in Start and filters to the GAMING stage and allowed
 * hit types. It announces hits on the client's own base at most once per 30-second window kept in
 * updateHitSpan, and it announces missile hits on bases and outposts. Update runs only after a
 * successful login; it advances the timers and calls DoUpdate, which snapshots base HP and shield
 * once an outpost is down. The shield helpers record in baseShieldRemovedAlready which
 * invincibility and shield announcements each side has already had.
 */
using UnityEngine;

public class MessageListener : MonoBehaviour
{
		private bool redBaseLoseInvincible;
		private bool blueBaseLoseInvincible;
		int redShield;
		int redCurBasehp;
		float redShowBaseLogTiming = 0;

		int blueShield;
		int blueCurBasehp;
		float blueShowBaseLogTiming = 0;

		Notifier notifier;
		float updateTimeSpan;
		ClientDataManager data;

		float updateHitSpan;
		/// <summary>
		/// Bit set per side: red uses bits 1 and 2, blue uses bits 4 and 8 (invincibility removed,
		/// shield lost); see checkTeamShield.
		/// </summary>
		byte baseShieldRemovedAlready;
		bool baseCheckReady;

		// Use this for initialization
		void Start ()
		{
				// Starting above 30 lets the first base hit be announced at once, since
				// Floor(30.1) is 30 and not below the threshold.
				updateHitSpan = 30.1f;
				redBaseLoseInvincible = true;
				blueBaseLoseInvincible = true;
				baseShieldRemovedAlready = 0;
				baseCheckReady = false;
				data = ClientDataManager.Instance;
				notifier = new Notifier(ThreadPool.MainLoop);
				notifier.AddEvent(ProtoDef.HitNotify, OnHitNotify);
		}

		void OnDestroy()
		{
				// Clear is called only if Start ran and created the notifier.
				if (notifier != null)
				{
						notifier.Clear();
				}
		}

		// Update is called once per frame
		void Update ()
		{
		if (data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS)
		{
				return;
		}

		// Display timers count down by frame time and are clamped so they never stay below zero.
		if (redShowBaseLogTiming > 0)
		{
				redShowBaseLogTiming -= Time.deltaTime;
		}

		if (redShowBaseLogTiming < 0)
		{
				redShowBaseLogTiming = 0;
		}

		if (blueShowBaseLogTiming > 0)
		{
				blueShowBaseLogTiming -= Time.deltaTime;
		}

		if (blueShowBaseLogTiming < 0)
		{
				blueShowBaseLogTiming = 0;
		}

		// The cooldown stops growing once its whole part reaches 30, so it stays near 30 until a
		// base hit resets it to 0.
		if (Mathf.Floor(updateHitSpan) < 30f)
		{
				updateHitSpan += Time.deltaTime;
		}


		updateTimeSpan += Time.deltaTime;

		// updateTimeSpan keeps accumulating, and DoUpdate runs on any frame where the running
		// total exceeds 0.1 s.
		if (updateTimeSpan > 0.1f)
		{
				DoUpdate();
		}
}

		void DoUpdate()
		{

		// Base HP and shield are tracked only for a side whose outpost is no longer surviving. The
		// cached pair is refreshed only when either value differs.
		if (!data.robotsData[(int)RobotID.R_ID_OUTPOST].robotStatus.survivalState)
		{
				if (redCurBasehp != data.robotsData[(int)RobotID.R_ID_BASE].curHP || redShield != data.baseShield.redShield)
				{
						redShield = data.baseShield.redShield;
						redCurBasehp = data.robotsData[(int)RobotID.R_ID_BASE].curHP;
				}
		}

		if (!data.robotsData[(int)RobotID.B_ID_OUTPOST].robotStatus.survivalState)
		{
				if (blueCurBasehp != data.robotsData[(int)RobotID.B_ID_BASE].curHP || blueShield != data.baseShield.blueShield)
				{
						blueShield = data.baseShield.blueShield;
						blueCurBasehp = data.robotsData[(int)RobotID.B_ID_BASE].curHP;
				}
		}
}

		void OnHitNotify(RecvProtoEvent ev)
		{
				HitNotify proto = (HitNotify)ev.proto;

				//--不是比赛进行阶段直接排除
				if (data.GameProgressStatus != (int)eGameStatus.GAMING)
						return;
				//-->5则排除（导弹100除外）
				if(proto.hit_type > 5 && proto.hit_type != (int)HitType.BOMB_HIT)
						return;

				//-->基地掉血
				if (proto.robot_id == (int)RobotID.R_ID_BASE || proto.robot_id == (int)RobotID.B_ID_BASE)
				{

				// The cooldown is shared by both bases and checked before the side test. A recent
				// hit on the client's base therefore suppresses base-hit banners for about 30 s.
				// Hits on the opponent's base show nothing and do not reset it.
				if (Mathf.Floor(updateHitSpan) < 30f)
				{
						return;
				}

				//红方基地被击中
				if (data.ClientTeamID == (int)TeamSide.Team_Red && proto.robot_id == (int)RobotID.R_ID_BASE)
				{
						updateHitSpan = 0f;

						MessageCenter.ShowMiddleRed(LanguageManager.GetString("Message_RedBaseBehit"));
						AudioManager.GetInstance().PlayByName("7-1警报声");

						// Also sends UIBaseBeHitEvent carrying the hit team's side through the
						// notifier.
						notifier.SendEvent(new UIBaseBeHitEvent((int)TeamSide.Team_Red));
				}
				//蓝方基地被击中
				else if (data.ClientTeamID == (int)TeamSide.Team_Blue && proto.robot_id == (int)RobotID.B_ID_BASE)
				{
						updateHitSpan = 0f;

						MessageCenter.ShowMiddleBlue(LanguageManager.GetString("Message_BlueBaseBehit"));
						AudioManager.GetInstance().PlayByName("7-1警报声");

						
						notifier.SendEvent(new UIBaseBeHitEvent((int)TeamSide.Team_Blue));
				}
				}

				//-->导弹攻击
				if (proto.hit_type == (int)HitType.BOMB_HIT)
				{
						// A missile hit is announced in the attacker's colour: hits on red
						// structures use a blue banner, and hits on blue structures a red one. A
						// missile hit on the client's own base can yield both the base-hit banner
						// and this one.
						if (proto.robot_id == (int)RobotID.R_ID_BASE || proto.robot_id == (int)RobotID.R_ID_OUTPOST || proto.robot_id == (int)RobotID.B_ID_BASE || proto.robot_id == (int)RobotID.B_ID_OUTPOST)
						{
							if(proto.robot_id == (int)RobotID.R_ID_BASE)
							{
								MessageCenter.ShowMiddleBlue(LanguageManager.GetString("MessageCenter_BlueMissileHitRedBase"));
							}
							if(proto.robot_id == (int)RobotID.R_ID_OUTPOST)
							{
								MessageCenter.ShowMiddleBlue(LanguageManager.GetString("MessageCenter_BlueMissileHitRedOutpost"));
							}
							if(proto.robot_id == (int)RobotID.B_ID_BASE)
							{
								MessageCenter.ShowMiddleRed(LanguageManager.GetString("MessageCenter_RedMissileHitBlueBase"));
							}
							if(proto.robot_id == (int)RobotID.B_ID_OUTPOST)
							{
								MessageCenter.ShowMiddleRed(LanguageManager.GetString("MessageCenter_RedMissileHitBlueOutpost"));
							}
							AudioManager.GetInstance().PlayByName("missile");
						}
				}
		}

		private void baseShieldRemoveCheck()
{
		// bytePos 3 (0b0011) covers red's two flag bits and 12 (0b1100) covers blue's.
		checkTeamShield(10, 3);
		checkTeamShield(110, 12);
}

		private void checkTeamShield(int robotId, byte bytePos)
{
		// Splits bytePos into the invincibility bit and the shield bit: 3 gives 1 and 2, and 12
		// gives 4 and 8.
		byte byteCheckBuffRemoved = (byte)(bytePos & 0b0101);
		byte byteCheckTCRemoved = (byte)(bytePos & 0b1010);
		// Announces invincibility removal once, when neither invincibility flag is present. If
		// both Lose_* shield flags are also absent, both bits are set together and one combined
		// message is shown.
		if ((baseShieldRemovedAlready & (byteCheckBuffRemoved)) == 0
				&& !Utility.CheckBuffExist(robotId, (int)ExistFlag.Exist_invincible_buff)
				&& !Utility.CheckBuffExist(robotId, (int)ExistFlag.Obtain_non_invincible_buff))
		{
				if (!Utility.CheckBuffExist(robotId, (int)ExistFlag.Lose_UAV_base_shield)
					 && !Utility.CheckBuffExist(robotId, (int)ExistFlag.Lose_heavy_base_shield)
					 )
				{
						baseShieldRemovedAlready |= bytePos;
						if (bytePos == 3)
						{
								showRedMiddleMessage(LanguageManager.GetString("Message_RedBaseRemoveInvincibilityAndShiledLose"));
						}
						else
						{
								showBlueMiddleMessage(LanguageManager.GetString("Message_BlueBaseRemoveInvincibilityAndShiledLose"));
						}
				}
				else
				{
						baseShieldRemovedAlready |= byteCheckBuffRemoved;
						if (bytePos == 3)
						{
								showRedMiddleMessage(LanguageManager.GetString("Message_RedBaseRemoveInvincibility"));
						}
						else
						{
								showBlueMiddleMessage(LanguageManager.GetString("Message_BlueBaseRemoveInvincibility"));
						}
				}
		}
		else if ((baseShieldRemovedAlready & (byteCheckTCRemoved)) == 0&& !Utility.CheckBuffExist(robotId, (int)ExistFlag.Lose_UAV_base_shield) && !Utility.CheckBuffExist(robotId, (int)ExistFlag.Lose_heavy_base_shield))
		{
				// Reached when the invincibility bit is already set or an invincibility flag is
				// still present. The shield message is shown once, when both Lose_* flags are
				// absent.
				baseShieldRemovedAlready |= byteCheckTCRemoved;
				if (bytePos == 3)
				{
						showRedMiddleMessage(LanguageManager.GetString("Message_RedBaseShiledLose"));
				}
				else
				{
						showBlueMiddleMessage(LanguageManager.GetString("Message_BlueBaseShiledLose"));
				}
		}
}

		void showMiddleMessage(string msg)
		{
		// Uses a red banner when the text names the client's own side in Chinese, and a green one
		// otherwise.
		if ((data.ClientTeamID == (int)TeamSide.Team_Red && msg.Contains("红方")) || (data.ClientTeamID == (int)TeamSide.Team_Blue && msg.Contains("蓝方")))
		{
				MessageCenter.ShowMiddleRed(msg);
		}
		else
				MessageCenter.ShowMiddleGreen(msg);
		}

		void showRedMiddleMessage(string msg)
		{
				MessageCenter.ShowMiddleRed(msg);
		}

		void showBlueMiddleMessage(string msg)
		{
				MessageCenter.ShowMiddleBlue(msg);
		}


		/// <summary>
		/// Base-hit announcement alone. It uses the same 30-second cooldown as OnHitNotify but has
		/// no stage check, no hit-type check and no UI event.
		/// </summary>
		void OnBaseHitNotify(RecvProtoEvent ev)
		{
				HitNotify proto = (HitNotify)ev.proto;

				if ((proto.robot_id != (int)RobotID.R_ID_BASE && proto.robot_id != (int)RobotID.B_ID_BASE) || Mathf.Floor(updateHitSpan) < 30f)
				{
						return;
				}

				if (data.ClientTeamID == (int)TeamSide.Team_Red && proto.robot_id == (int)RobotID.R_ID_BASE)
				{
						updateHitSpan = 0f;

						MessageCenter.ShowMiddleRed(LanguageManager.GetString("Message_RedBaseBehit"));
						AudioManager.GetInstance().PlayByName("7-1警报声");
				}
				else if (data.ClientTeamID == (int)TeamSide.Team_Blue && proto.robot_id == (int)RobotID.B_ID_BASE)
				{
						updateHitSpan = 0f;

						MessageCenter.ShowMiddleBlue(LanguageManager.GetString("Message_BlueBaseBehit"));
						AudioManager.GetInstance().PlayByName("7-1警报声");
				}
		}

	private void ready2Check()
		{
				// Sets baseCheckReady only when both bases have either the invincible flag or
				// Exist_opponent_vehicles_alone_team_resource. Nothing here clears it.
				if (Utility.CheckBuffExist((int)RobotID.R_ID_BASE, (int)ExistFlag.Exist_invincible_buff)
						|| Utility.CheckBuffExist((int)RobotID.R_ID_BASE, (int)ExistFlag.Exist_opponent_vehicles_alone_team_resource))
				{
						if (Utility.CheckBuffExist((int)RobotID.B_ID_BASE, (int)ExistFlag.Exist_invincible_buff)
						|| Utility.CheckBuffExist((int)RobotID.B_ID_BASE, (int)ExistFlag.Exist_opponent_vehicles_alone_team_resource))
						{
								baseCheckReady = true;
						}
				}
		}
}
