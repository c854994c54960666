/*
 * Fills a centre death card from robot ids: SetSingle shows one dead robot, and SetDouble shows a
 * killer and a victim. Both choose a red or blue background by team and load avatar and number
 * sprites by names built from ClientDataManager robot data.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiddleRobotDeathItem : MonoBehaviour {

		public Image background;
		public Text message;

		public Image left_avatar;
		public Image left_id;

		public Image right_avatar;
		public Image right_id;

		ClientDataManager data;

		public void SetSingle(string msg, int id)
		{
				message.text = msg;

				// Must be assigned before GetRobotAvatar, which reads robotsData through it.
				data = ClientDataManager.Instance;

				if (GetTeamID(id) == 0)
				{
						background.sprite = SpriteManager.Get("message_red");
				}
				else
				{
						background.sprite = SpriteManager.Get("message_blue");
				}
					left_avatar.sprite = SpriteManager.Get(GetRobotAvatar(id) + "_dead");
					// A missing sprite hides the image instead of leaving it blank; nothing here
					// re-enables it.
					if(left_avatar.sprite == null)
					{
							left_avatar.gameObject.SetActive(false);
					}
					left_id.sprite = SpriteManager.Get(GetRobotID(id));
					if (left_id.sprite == null)
					{
							left_id.gameObject.SetActive(false);
					}
		}

		public void SetDouble(string msg,int leftId, int rightId)
		{
				message.text = msg;

				data = ClientDataManager.Instance;

				// The background follows the killer's team, not the victim's.
				if (GetTeamID(leftId) == 0)
				{
						background.sprite = SpriteManager.Get("message_red");
				}
				else
				{
						background.sprite = SpriteManager.Get("message_blue");
				}


				// The killer avatar is the living one and the victim uses the _dead variant. Only
				// the number images are hidden when their sprite is missing.
				left_avatar.sprite = SpriteManager.Get(GetRobotAvatar(leftId));
				right_avatar.sprite = SpriteManager.Get(GetRobotAvatar(rightId) + "_dead");

				left_id.sprite = SpriteManager.Get(GetRobotID(leftId));
				if(left_id.sprite == null)
				{
					left_id.gameObject.SetActive(false);
				}
				right_id.sprite = SpriteManager.Get(GetRobotID(rightId));
				if(right_id.sprite == null)
				{
					right_id.gameObject.SetActive(false);
				}
		}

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
		/// Example: a blue hero with id 101 gives blue_message_hero. Any robot type not listed is
		/// treated as infantry.
		/// </summary>
		string GetRobotAvatar(int robotid)
		{
				string team = "red";
				if (GetTeamID(robotid) == 1)
				{
						team = "blue";
				}

				string type = "infantry";
				if (data.robotsData[robotid].robotType == (int)RobotType.Robot_HERO)
				{
						type = "hero";
				}
				else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_SENTRY)
				{
						type = "guard";
				}
				else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_ENGINEER)
				{
						type = "sapper";
				}
				else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_OUTPOST)
				{
						type = "outpost";
				}
				else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_UAV)
				{
						type = "airplane";
				}
				else if (data.robotsData[robotid].robotType == (int)RobotType.Robot_HIELD_TREBUCHET)
				{
						type = "launcher";
				}


				return string.Format("{0}_message_{1}", team, type);

		}

		/// <summary>
		/// Blue ids are renumbered from 1, so 103 gives blue_message_id_3. Red ids are kept, so 8
		/// gives red_message_id_8.
		/// </summary>
		string GetRobotID(int robotid)
		{
				string team = "red";
				if (GetTeamID(robotid) == 1)
				{
						team = "blue";
						robotid = robotid - 101 + 1;
				}
				

				return string.Format("{0}_message_id_{1}", team, robotid);
		}
}
