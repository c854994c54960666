/// <summary>
/// Holds message text, a Unity sprite, two byte ids, three flags and an int outline colour, with no
/// logic.
/// </summary>
public class MessageInfo {

	public string message;

	public UnityEngine.Sprite background;

	public bool isRobotMessage;

	public byte robotid_death;

	public byte robotid_killer;

	public bool isServerKill;

	public bool isFirstBlood;

	public int outlineColor;
}
