/// <summary>
/// Byte flag pairs, each using zero for the off or negative case and one for the on or positive
/// case.
/// </summary>
public class SupplyActionDef {

    public const byte Offline = 0;
    public const byte Online = 1;

    public const byte Unaccepted = 0;
    public const byte Accepted = 1;

    public const byte ReloadTurnOff = 0;
    public const byte ReloadTurnOn = 1;

    public const byte No = 0;
    public const byte Yes = 1;
}
