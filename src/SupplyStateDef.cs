/// <summary>
/// Gate state codes; states other than Idle and Freed display as errors.
/// </summary>
public class SupplyStateDef {

	public const int Idle = 0;
	public const int Freed = 1;
	public const int Reload = 2;
	public const int Uninit = 3;
		
}
