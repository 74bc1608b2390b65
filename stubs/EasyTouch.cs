// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): touch queries answered from the engine stand-in's Input (a finger down is mouse button 0 held).
namespace HedgehogTeam.EasyTouch
{
	public class EasyTouch
	{
		/// Host-set: the fingers down are over a UI element (the stand-in has no UI raycast).
		public static bool FingerOverUI = false;

		public static int GetTouchCount()
		{
			return UnityEngine.Input.touchCount;
		}

		public static bool IsFingerOverUIElement(int fingerIndex)
		{
			return FingerOverUI && fingerIndex >= 0 && fingerIndex < GetTouchCount();
		}
	}
}
