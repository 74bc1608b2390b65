/// <summary>
/// Tutorial run: the slope never changes territory in this mode.
/// </summary>
public class GMTuto : GameMode
{
	public override string GetModeName()
	{
		return "Tuto";
	}
}
