using UnityEngine;

/// <summary>
/// One point of a slope: where it is, the ground height under it and the params of the level it
/// belongs to.
/// </summary>
public class SlopeKeypoint
{
	public Vector2 position;
	public float groundHeight;
	public SlopeParams slopeParams;

	public SlopeKeypoint(Vector2 _position, float _groundHeight, SlopeParams _slopeParams)
	{
		position = _position;
		groundHeight = _groundHeight;
		slopeParams = _slopeParams;
	}

	public SlopeKeypoint(SlopeKeypoint other)
	{
		Set(other);
	}

	/// <summary>
	/// Copies the other keypoint into this one; the params are shared, not copied.
	/// </summary>
	public SlopeKeypoint Set(SlopeKeypoint other)
	{
		position = other.position;
		groundHeight = other.groundHeight;
		slopeParams = other.slopeParams;
		return this;
	}
}
