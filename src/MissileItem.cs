/*
 * Sets a dart-hit banner's background, team label, label colour and tip text for a base or outpost
 * hit; teamid 1 selects red and any other value selects blue.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissileItem : MonoBehaviour {

		public Image bg;
		public Text team;
		public Text tip;
		public Text hitNum;

		// Use this for initialization
		void Start () {

		}

		// Update is called once per frame
		void Update () {

		}

		public void SetDartHitBase(int teamid)
		{
				if(teamid == 1)//red
				{
						bg.sprite = SpriteManager.Get("dart_middle_red");
						team.text = "红方";
						// Colour components are written as 0–255 values divided by 255.
						team.color = new Color(218f / 255f, 65f / 255f, 61f / 255f, 1f);
						tip.text = "飞镖击中基地";
				}
				else//blue
				{
						bg.sprite = SpriteManager.Get("dart_middle_blue");
					team.text = "蓝方";
					team.color = new Color(31f / 255f, 125f / 255f, 1f, 1f);
					tip.text = "飞镖击中基地";
				}

		}

		/// <summary>
		/// Same as SetDartHitBase except that the tip text names the outpost.
		/// </summary>
		public void SetDartHitOutpost(int teamid)
		{
			if (teamid == 1)//red
			{
					bg.sprite = SpriteManager.Get("dart_middle_red");
					team.text = "红方";
					team.color = new Color(218f / 255f, 65f / 255f, 61f / 255f, 1f);
					tip.text = "飞镖击中前哨站";
			}
			else//blue
			{
					bg.sprite = SpriteManager.Get("dart_middle_blue");
					team.text = "蓝方";
					team.color = new Color(31f / 255f, 125f / 255f, 1f, 1f);
					tip.text = "飞镖击中前哨站";
			}
		}

}
