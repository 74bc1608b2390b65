/// <summary>
/// Run with no time limit over random territories.
/// </summary>
public class GMInfiniteRun : GameMode
{
	public override string GetModeName()
	{
		return "InfiniteRun";
	}
}
