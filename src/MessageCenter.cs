using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageCenter : MonoBehaviour {

		/// <summary>
		/// Set in Start. Every static entry point checks it, so calls made before this component
		/// starts are dropped.
		/// </summary>
		static MessageCenter self;

		public Color colorYellow;
		public Color colorRed;
		public Color colorGreen;//绿
		public Color colorMid;

		public GameObject pop;
		public GameObject middle;

		/// <summary>
		/// 单机器人死亡
		/// </summary>
		public GameObject singleRobot;
		/// <summary>
		/// 双机器人死亡
		/// </summary>
		public GameObject doubleRobot;

		/// <summary>
		/// Last seen GameProgressStatus; Update compares the live value against it to detect a
		/// stage change.
		/// </summary>
		private int progress = 0;

		private Notifier notifier;

		public Transform middlePos;

		public GridLayoutGroup popGrid;

		/// <summary>
		/// Pop-ups still counted against the five-item cap, oldest first.
		/// </summary>
		Queue<GameObject> popQue;
		/// <summary>
		/// Pending centre messages. Only one is turned into an object per frame, and only while no
		/// banner is showing.
		/// </summary>
		Queue<MidMessageInfo> middleQue;
		/// <summary>
		/// Current centre banner or card. Unity's overloaded null check reports it as null once it
		/// has been destroyed, and that lets Update dequeue the next message.
		/// </summary>
		GameObject middleMsgShowing;

		ClientDataManager data;

		void Start () {

				self = this;
				progress = 0;
				data = ClientDataManager.Instance;

				popQue = new Queue<GameObject>();
				middleQue = new Queue<MidMessageInfo>();

				notifier = new Notifier(ThreadPool.MainLoop);
				// Death notifications reach the centre queue only through this handler; other
				// centre messages come from the static ShowMiddle* calls.
				notifier.AddEvent(ProtoDef.RobotDeathNotify, OnRobotDeathNotify);

		}
		

		void Update () {
		// At most one queued message is shown per frame, and only after the previous one is gone.
		// A message enqueued during CreateMsgInfo (the id 8/108 server-kill case) appears on the
		// next frame.
		if (middleMsgShowing == null && middleQue.Count > 0)
		{
				CreateMsgInfo(middleQue.Dequeue());
		}

		// The dequeue above runs first. A message pulled in the same frame as a stage change is
		// still shown, while everything still waiting is dropped.
		if (progress != data.GameProgressStatus)
		{
				progress = data.GameProgressStatus;
				middleQue.Clear();
		}
}

/// <summary>
// 居中提示
/// </summary>
public static void Show(string message)
{
		// Shows a pop-up in the neutral colour. Like the other colour helpers, it does nothing
		// until Start has assigned self.
		if (self == null) return;

		self.ShowPop(message, self.colorMid);
}
public static void Show(string message, params object[] para)
{
		// string.Format runs before showing, so the braces in message must match the arguments or
		// a FormatException is thrown.
		Show(string.Format(message, para));
}

//--红色
public static void ShowRedPop(string message)
{
		if (self == null) return;

		self.ShowPop(message, self.colorRed);
}
public static void ShowRedPop(string message, params object[] para)
{
		ShowRedPop(string.Format(message, para));
}

//--黄色：裁判系统发过来的不一样的东西
public static void ShowYellowPop(string message)
{
		if (self == null) return;

		self.ShowPop(message, self.colorYellow);
}
public static void ShowYellowPop(string message, params object[] para)
{
		ShowYellowPop(string.Format(message, para));
}

//--绿色
public static void ShowGreenPop(string message)
{
		if (self == null) return;

		self.ShowPop(message, self.colorGreen);
}
public static void ShowGreenPop(string message, params object[] para)
{
		ShowGreenPop(string.Format(message, para));
}

/// <summary>
/// Keeps at most five pop-ups: with five queued, the oldest is destroyed before the new one is
/// added, so a sixth call still leaves five. Each pop-up also destroys itself after 4 seconds, but
/// stays in popQue until it is pushed out.
/// </summary>
private void ShowPop(string message, Color color)
{
		if (popQue.Count >= 5)
				Destroy(popQue.Dequeue());

		GameObject go = Instantiate(pop, popGrid.transform, false);
		// Placing it first in the grid puts the newest message at the top of the layout order.
		go.transform.SetAsFirstSibling();
		Text text = go.GetComponent<Text>();
		text.text = message;
		text.color = color;
		popQue.Enqueue(go);
		Destroy(go, 4);
}

/// <summary>
/// Builds the centre object for one queued message: a plain banner for non-robot text, or a
/// MiddleRobotDeathItem card for deaths. Every path sets middleMsgShowing except the id 8/108
/// server-kill path, which enqueues a plain banner instead.
/// </summary>
private void CreateMsgInfo(MidMessageInfo info)
{
	// The wiped-out banner is recognised by comparing against the localized text, so it must be
	// enqueued with exactly that string, as IsAce does.
	if (info.message == LanguageManager.GetString("Message_WipedOut")) // ACE
	{
			AudioManager.GetInstance().PlayByName("ace");
	}

	if (!info.isRobotMessage)
	{
		middleMsgShowing = Instantiate(middle, middlePos, false);
		middleMsgShowing.GetComponentInChildren<Text>().text = info.message;
		middleMsgShowing.GetComponentInChildren<Image>().sprite = info.background;

		// Outline codes 1, 2 and 3 pick fixed colours; any other value leaves the prefab's outline
		// unchanged. ShowMiddleRed, ShowMiddleBlue and ShowMiddleGreen pass 1, 2 and 3.
		if (info.outlineColor == 1)
		{
			middleMsgShowing.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.38039216f, 0.019607844f, 0.18039216f, 0.78431374f);
		} else if (info.outlineColor == 2)
		{
			middleMsgShowing.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.03529412f, 0.27058825f, 0.4627451f, 0.78431374f);
		} else if (info.outlineColor == 3)
		{
			middleMsgShowing.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.0f, 0.44705883f, 0.4392157f, 0.78431374f);
		}
	}
	else
	{
		// Server kills of ids 8 and 108 become a plain red or blue banner. Other server kills
		// become a single-robot card, even when a killer id is set.
		if (info.deathReason == (int)RobotDeathReason.Death_SERVER_KILL)
		{
			
			if(info.robotid_death == 8){
				// This only enqueues and leaves middleMsgShowing null, so Update shows the banner
				// on the next frame.
				ShowMiddleRed("红方飞镖系统违规罚下");
			}else if(info.robotid_death == 108){
				ShowMiddleBlue("蓝方飞镖系统违规罚下");
			}else{
					middleMsgShowing = UnityEngine.GameObject.Instantiate(singleRobot, middlePos, false);
					MiddleRobotDeathItem item = middleMsgShowing.GetComponent<MiddleRobotDeathItem>();

					if (info.outlineColor == 1)
					{
							item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.38039216f, 0.019607844f, 0.18039216f, 0.78431374f);
					}
					else if (info.outlineColor == 2)
					{
							item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.03529412f, 0.27058825f, 0.4627451f, 0.78431374f);
					}
					else if (info.outlineColor == 3)
					{
							item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.0f, 0.44705883f, 0.4392157f, 0.78431374f);
					}

					//-击杀音效
					AudioManager.GetInstance().PlayByName("4-机器人死亡");

					if (info.isFirstBlood)
					{
							item.SetSingle(LanguageManager.GetString("Death_FirstBlood"), info.robotid_death);
							AudioManager.GetInstance().PlayByName("firstblood");

					}
					else
					{
							item.SetSingle(LanguageManager.GetString("Message_SentOff"), info.robotid_death);//--被罚下

							// The follow-up voice depends on the victim relative to the local
							// robot: the robot itself, a teammate by GetTeamID, or otherwise an
							// opponent.
							if (info.robotid_death == data.rdata.robotID)
							{
									AudioManager.GetInstance().PlayByName("bekilled");
							}
							else if (GetTeamID(info.robotid_death) == GetTeamID(data.rdata.robotID))
							{
									AudioManager.GetInstance().PlayByName("allybykilled");
							}
							else if (GetTeamID(info.robotid_death) != GetTeamID(data.rdata.robotID))
							{
									AudioManager.GetInstance().PlayByName("enemybykilled");
							}
					}
			}

	}
	//--单机器人死亡
	else if (info.robotid_killer == (int)RobotID.R_ID_BASE
			 || info.robotid_killer == (int)RobotID.B_ID_BASE
			 || info.robotid_killer == 0
			 || info.robotid_killer == info.robotid_death
			 || info.robotid_killer == 8   //Red_AIR_DART
			 || info.robotid_killer == 108 //BLUE_AIR_DART
		)
		{
				// A single-robot card is used when there is no distinct robot killer: the killer
				// is a base, 0, the victim itself, or id 8 or 108.
				middleMsgShowing = UnityEngine.GameObject.Instantiate(singleRobot, middlePos, false);
				MiddleRobotDeathItem item = middleMsgShowing.GetComponent<MiddleRobotDeathItem>();

				if (info.outlineColor == 1)
				{
						item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.38039216f, 0.019607844f, 0.18039216f, 0.78431374f);
				}
				else if (info.outlineColor == 2)
				{
						item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.03529412f, 0.27058825f, 0.4627451f, 0.78431374f);
				}
				else if (info.outlineColor == 3)
				{
						item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.0f, 0.44705883f, 0.4392157f, 0.78431374f);
				}

				if (info.isFirstBlood)
				{
						// In Individual_MODE a first blood sets no text on the card, so it keeps
						// the prefab's text and only the death sound plays.
						if (data.gamemode != "Individual_MODE")
						{
								item.SetSingle(LanguageManager.GetString("Death_FirstBlood"), info.robotid_death);
								AudioManager.GetInstance().PlayByName("firstblood");
						}
						//-击杀音效
						AudioManager.GetInstance().PlayByName("4-机器人死亡");
				}
				else
				{
						// Reasons without a case of their own fall to the generic killed-in-action
						// text.
						switch ((RobotDeathReason)info.deathReason)
						{
								default:
								{
										item.SetSingle(LanguageManager.GetString("Message_KilledInAction"), info.robotid_death);//--阵亡
								}
										break;

								case RobotDeathReason.Death_MODULE_OFFLINE:
								{
										item.SetSingle(LanguageManager.GetString("Death_MODULE_OFFLINE"), info.robotid_death);
								}
										break;

								case RobotDeathReason.Death_HIT_CRASH:
								{
										item.SetSingle(LanguageManager.GetString("Death_HIT_CRASH"), info.robotid_death);
								}
										break;

								case RobotDeathReason.Death_WIFI_OFFLINE:
								{
										item.SetSingle(LanguageManager.GetString("Death_WIFI_OFFLINE"), info.robotid_death);
								}
										break;

								case RobotDeathReason.Death_SERVER_KILL:
								{
											if(info.robotid_death == 8 || info.robotid_death == 108){//飞镖系统发射罚下
												item.SetSingle(LanguageManager.GetString("Death_SERVER_KILL_LAUNCH"), info.robotid_death);
											}else{
												item.SetSingle(LanguageManager.GetString("Death_SERVER_KILL"), info.robotid_death);
											}
								}
										break;

								case RobotDeathReason.Death_OVER_POWER:
								{
										item.SetSingle(LanguageManager.GetString("Death_OVER_POWER"), info.robotid_death);
								}
										break;

								case RobotDeathReason.Death_OVER_SPEED:
								{
										item.SetSingle(LanguageManager.GetString("Death_OVER_SPEED"), info.robotid_death);
								}
										break;

								case RobotDeathReason.Death_OVER_HEAT:
								{
										item.SetSingle(LanguageManager.GetString("Death_OVER_HEAT"), info.robotid_death);
								}
										break;
						}

						//-击杀音效
						AudioManager.GetInstance().PlayByName("4-机器人死亡");

						if (info.robotid_death == data.rdata.robotID)
						{
								AudioManager.GetInstance().PlayByName("bekilled");
						}
						else if (GetTeamID(info.robotid_death) == GetTeamID(data.rdata.robotID))
						{
								AudioManager.GetInstance().PlayByName("allybykilled");
						}
						else if (GetTeamID(info.robotid_death) != GetTeamID(data.rdata.robotID))
						{
								AudioManager.GetInstance().PlayByName("enemybykilled");
						}
				}
		}
		//--多机器人死亡
		else
		{
				// Two-robot card with the killer on the left and the victim on the right;
				// SetDouble colours the background by the killer's team.
				middleMsgShowing = UnityEngine.GameObject.Instantiate(doubleRobot, middlePos, false);
				MiddleRobotDeathItem item = middleMsgShowing.GetComponent<MiddleRobotDeathItem>();

			if (info.outlineColor == 1)
			{
					item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.38039216f, 0.019607844f, 0.18039216f, 0.78431374f);
			}
			else if (info.outlineColor == 2)
			{
					item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.03529412f, 0.27058825f, 0.4627451f, 0.78431374f);
			}
			else if (info.outlineColor == 3)
			{
					item.GetComponentInChildren<Text>().GetComponent<Outline>().effectColor = new Color(0.0f, 0.44705883f, 0.4392157f, 0.78431374f);
			}

			// First blood is checked before kill count, so a first blood never shows a streak
			// label. Counts 2 to 5 play only their streak sound. Any other count, such as 0, 1 or
			// 6, gets the generic text, the death sound and the team-relative voice.
			if (info.isFirstBlood)
			{
					item.SetDouble(LanguageManager.GetString("Message_FirstBlood"), info.robotid_killer, info.robotid_death);

					AudioManager.GetInstance().PlayByName("4-机器人死亡");
					AudioManager.GetInstance().PlayByName("firstblood");
			}
			else if (info.kill_count == 3)
			{
					   //Triplekill
										AudioManager.GetInstance().PlayByName("triplekill");
					item.SetDouble(LanguageManager.GetString("Message_TripleKill"), info.robotid_killer, info.robotid_death);
			}
			else if (info.kill_count == 2)
			{
					 //Doublekill
										AudioManager.GetInstance().PlayByName("doublekill");
					item.SetDouble(LanguageManager.GetString("Message_DoubleKill"), info.robotid_killer, info.robotid_death);
			}
			else if (info.kill_count == 4)
			{
					//Quandrakill
										AudioManager.GetInstance().PlayByName("quandrakill");
					item.SetDouble(LanguageManager.GetString("Message_QuadraKill"), info.robotid_killer, info.robotid_death);
			}
			else if (info.kill_count == 5)
			{
					//Pentakill
					AudioManager.GetInstance().PlayByName("pentakill");
					item.SetDouble(LanguageManager.GetString("Message_PentaKill"), info.robotid_killer, info.robotid_death);
			}
			else
			{
					item.SetDouble(LanguageManager.GetString("Message_Destroy"), info.robotid_killer, info.robotid_death);//--歼灭

					//-击杀音效
					AudioManager.GetInstance().PlayByName("4-机器人死亡");

					if (info.robotid_death == data.rdata.robotID)
					{
							AudioManager.GetInstance().PlayByName("bekilled");
					}
					else if (GetTeamID(info.robotid_death) == GetTeamID(data.rdata.robotID))
					{
							AudioManager.GetInstance().PlayByName("allybykilled");
					}
					else if (GetTeamID(info.robotid_death) != GetTeamID(data.rdata.robotID))
					{
							AudioManager.GetInstance().PlayByName("enemybykilled");
					}
			}
		}
	}
}

		/// <summary>
		/// Maps ids 1–11 to team 0 and 101–111 to team 1; anything else, such as 0 or 50, also
		/// falls to 0. Example: 103 gives 1.
		/// </summary>
		int GetTeamID(int robotid)
		{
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
		/// Same result as ShowMiddleBlue: blue background with outline code 2.
		/// </summary>
		public static void ShowMiddle(string msg)
		{
				if (MessageCenter.self == null)
						return;

				MessageCenter.self.ShowMiddle(msg, SpriteManager.Get("message_blue"), 2);
		}

		public static void ShowMiddleBlue(string msg)
		{
				if (MessageCenter.self == null)
						return;

				MessageCenter.self.ShowMiddle(msg, SpriteManager.Get("message_blue"), 2);
		}

		public static void ShowMiddleRed(string msg)
		{
				if (MessageCenter.self == null)
						return;

				MessageCenter.self.ShowMiddle(msg, SpriteManager.Get("message_red"), 1);
		}

		/// <summary>
		/// Green banner with outline code 3, the same code used for deaths of robots outside the
		/// client's team.
		/// </summary>
		public static void ShowMiddleGreen(string msg)
		{
				if (MessageCenter.self == null)
						return;

		MessageCenter.self.ShowMiddle(msg, SpriteManager.Get("message_green"), 3);
}

/// <summary>
/// Only enqueues. Update creates the banner later through CreateMsgInfo, one at a time, and drops
/// it if the game progress status changes first.
/// </summary>
private void ShowMiddle(string msg, Sprite bg, int outlineColor)
{
		MidMessageInfo info = new MidMessageInfo();
		info.isRobotMessage = false;
		info.message = msg;
		info.background = bg;
		info.outlineColor = outlineColor;
		middleQue.Enqueue(info);
}

		/// <summary>
		/// Queues a death card only during the GAMING stage; deaths of either base are ignored.
		/// </summary>
		private void OnRobotDeathNotify(RecvProtoEvent ev)
		{
		if (ClientDataManager.Instance.GameProgressStatus != (int)eGameStatus.GAMING)
		{
				return;
		}

		RobotDeathNotify proto = (RobotDeathNotify)ev.proto;

		//基地不产生击杀或死亡信息
		if (proto.robotid_death == (int)RobotID.R_ID_BASE || proto.robotid_death == (int)RobotID.B_ID_BASE)
				return;

		MidMessageInfo info = new MidMessageInfo();
		info.isRobotMessage = true;
		info.robotid_death = proto.robotid_death;
		info.robotid_killer = proto.robotid_killer;
		info.isFirstBlood = proto.bFirstBlood == 1;
		info.deathReason = proto.deathReason;
		info.kill_count = proto.kill_count;

		// Outline code 1 marks deaths on the client's own team, and 3 marks all others.
		if (Utility.GetTeamByRobotId(proto.robotid_death) == data.ClientTeamID)
		{
				info.outlineColor = 1;
		}
		else
		{
				info.outlineColor = 3;
		}

		middleQue.Enqueue(info);

		// Runs after the death is enqueued, so any wiped-out banner it adds is shown after the
		// death card. Its return value is not used here.
		IsAce(proto.robotid_death);

}


		/// <summary>
		/// Returns true when the robot is in the red id range and the client team is 1, or in the
		/// blue range and the client team is 0. In other words, it is true when the robot is on the
		/// side other than the client's.
		/// </summary>
		private bool IsOurTeamFirstBlood(int robotid)
		{
				if (robotid >= 1 && robotid <= 11 && data.ClientTeamID == 1)
  {
		return true;
}
if (robotid >= 101 && robotid <= 111 && data.ClientTeamID == 0)
{
		return true;
}

return false;
		}

		//--检测是否团灭
		private bool IsAce(int deadRobotId)
{
		// Sums the current HP of the other connected robots on the dead robot's team: ids 1–7 or
		// 101–107, skipping 6, 106 and the dead robot itself. Disconnected robots add nothing.
		// Example: robot 3 dies while 1, 2, 4, 5 and 7 are connected at 0 HP; the total is 0, so a
		// wiped-out banner is queued and true is returned.
		int totalBlood = 0;

		bool result = false;

		if (Utility.GetTeamByRobotId(deadRobotId) == 0)
		{
				for (int i = 1; i <= 7; i++)
				{
						if (i != deadRobotId && i != 6 && data.robotsData[i].robotStatus.connState)
						{
								totalBlood += data.robotsData[i].curHP;
						}
				}

				if (totalBlood == 0)
				{
						ShowMiddleRed(LanguageManager.GetString("Message_WipedOut"));
						result = true;
				}

		}
		else if (Utility.GetTeamByRobotId(deadRobotId) == 1)
		{
				for (int i = 101; i <= 107; i++)
				{
						if (i != deadRobotId && i != 106 && data.robotsData[i].robotStatus.connState)
						{
								totalBlood += data.robotsData[i].curHP;
						}
				}
				//--剩余血量为0，认为已经团灭
				if (totalBlood == 0)
				{
						ShowMiddleBlue(LanguageManager.GetString("Message_WipedOut"));
						result = true;
				}
		}

		return result;

}
}

/// <summary>
/// Plain data carried through middleQue. Banners read message, background and outlineColor; death
/// cards read the robot fields.
/// </summary>
public class MidMessageInfo
{
		public string message;
		public Sprite background;

		public bool isRobotMessage;
		public byte robotid_death, robotid_killer;
		public bool isServerKill;
		public bool isFirstBlood;
		public int kill_count;
  /// <summary>
  /// 1, 2 or 3 picks an outline colour in CreateMsgInfo; other values keep the prefab's colour.
  /// </summary>
  public int outlineColor;
  /// <summary>
  /// Holds a RobotDeathReason value as an int; CreateMsgInfo casts it back to choose the text.
  /// </summary>
  public int deathReason;
}
