/// <summary>
/// A UI element that may hold back a transition until it can be shown.
/// </summary>
public interface IUITransitionCondition
{
	bool UITransitionCanShow();
}
