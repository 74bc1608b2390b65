/*
 * Ignores the requested level and passes KG_Run a random level from 0 to 9.
 */
using UnityEngine;

public class KG_InfiniteRun : KG_Run
{
	override public void SetLevel(int level)
	{
		level = Random.Range(0, 10);
		base.SetLevel(level);
	}
}
