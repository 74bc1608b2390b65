/*
 * Serializable layer settings holding a slope-parameter list; the property returns that same list.
 */
using System.Collections.Generic;

[System.Serializable]
public class SlopeSettings : IBackgroundLayerSettings
{
	public List<SlopeParams> m_SlopeParams = new List<SlopeParams>();

	public List<SlopeParams> slopeParams
	{
		get { return m_SlopeParams; }
	}
}
