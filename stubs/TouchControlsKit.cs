// Stand-in for Touch Controls Kit (TouchControlsKit): the namespace only; the game names it in a using and calls nothing.
namespace TouchControlsKit
{
	public class TCKInput
	{
	}
}
