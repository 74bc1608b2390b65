/// <summary>
/// The run behind the menu: the shuttle runs by itself and the player's input is never listened to.
/// </summary>
public class GMMenuRun : GameMode
{
	public override string GetModeName()
	{
		return "Menu";
	}

	public override void ReadyToStart()
	{
		base.ReadyToStart();
		Game.Instance().bListenToPlayerInput = false;
	}
}
