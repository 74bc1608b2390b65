/*
 * Checks the menu keypoint generator under a fixed seed. From a single start point it must append
 * six keypoints, each 10 to 40 further on x and lying within 0 to 10 on y. The points must rise
 * and fall alternately wherever a step of at least 4 in that direction fits.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KeypointGeneratorTests
{
	[Fact]
	public void MenuHillsAddSixKeypointsAlternatelyUpAndDown()
	{
		Engine.Reset();
		// The fixed seed makes the random steps repeatable between runs.
		Random.InitState(3);
		KG_Menu generator = new GameObject("Slope").AddComponent<KG_Menu>();
		List<SlopeKeypoint> keypoints = new List<SlopeKeypoint> { new SlopeKeypoint(new Vector2(5.0f, 2.0f), 0.0f, null) };

		generator.GenerateKeypoint(keypoints);

		// The start point plus the six generated keypoints.
		Assert.Equal(7, keypoints.Count);
		for (int i = 1; i < keypoints.Count; ++i)
		{
			float step = keypoints[i].position.x - keypoints[i - 1].position.x;
			Assert.InRange(step, 10.0f, 40.0f);
			Assert.InRange(keypoints[i].position.y, 0.0f, 10.0f);
			float rise = keypoints[i].position.y - keypoints[i - 1].position.y;
			// Odd points go up and even ones down, where a 4 to 10 step of that sign fits.
			bool bFits = i % 2 == 1 ? keypoints[i - 1].position.y + 4.0f <= 10.0f : keypoints[i - 1].position.y - 4.0f >= 0.0f;
			if (bFits)
				Assert.True(i % 2 == 1 ? rise >= 4.0f : rise <= -4.0f);
		}
	}
}
