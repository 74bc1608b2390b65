// Stand-in for Unity Ads (UnityEngine.Advertisements): the namespace only; the game names it in a using and shows no ads.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
	}
}
