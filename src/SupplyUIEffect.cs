/// <summary>
/// Byte codes for the warning or status a supply gate shows; SupplyMiddle tests them in a fixed
/// priority order, not by numeric value.
/// </summary>
public class SupplyUIEffect {

    public const byte None = 0;
    public const byte ClientOfflineEffect = 1;
    public const byte BulletEmptyEffect = 2;
    public const byte OccupyEffect = 3;
    public const byte FreedEffect = 4;
    public const byte OutCompelEffect = 5;
    public const byte InCompelEffect = 6;
    public const byte NormalEffect = 7;
    public const byte ErrorWithNotIdie = 8;

    public const byte CoinNotEnough = 9;
    public const byte ReachTheUpperLimit = 10;

}
