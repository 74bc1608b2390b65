/*
 * Checks the background layers, slope colours, tree and bird spawning, dust, the moon and HSB
 * colour conversion, all on a booted time run. StartTimeRun boots with seed 3, sets the procedural
 * colour scheme, enters the time run and plays one second before handing back the Background. Same
 * compares colours loosely. TreesOut picks out the trees currently placed on a slope. The tests
 * then either play until the background changes territory or trigger ChangeBackground directly,
 * and compare the result with colours worked out from the next slope params.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneryTests
{
	/// <summary>
	/// Adds the absolute differences of all four channels and requires the total to stay under
	/// 0.01. Four channels each off by 0.003 give 0.012 and fail.
	/// </summary>
	static void Same(Color expected, Color actual)
	{
		Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) + Mathf.Abs(expected.a - actual.a) < 0.01f, expected + " != " + actual);
	}

	static Background StartTimeRun(EProceduralGenerationType eType = EProceduralGenerationType.None)
	{
		TestGame.Boot(3);
		// The scheme is set before GoToTimeRun so it is already in place when the mode starts.
		// RunUntil with an always-false condition just plays the full second.
		Game.Instance().m_ProceduralGenerationType = eType;
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.RunUntil(() => false, 1.0f);
		return Background.Instance();
	}

	static List<TreeObject> TreesOut(Slope slope)
	{
		// Only enabled trees whose direct parent is the slope count. Disabled pooled trees and
		// trees under other children are left out.
		return slope.GetComponentsInChildren<TreeObject>().Where(tree => tree.enabled && tree.transform.parent == slope.transform).ToList();
	}

	[Fact]
	public void TerritoryChangeHidesRecoloursRestartsAndShowsTheScenery()
	{
		Background background = StartTimeRun(EProceduralGenerationType.Bicolore);
		BackgroundParam param = background.m_BackgroundParams[0];
		Slope dark = background.m_SlopeDark;
		// Takes one IBackgroundLayer under each RotatingElement, in hierarchy order. The flip
		// codes below use these indices.
		IBackgroundLayer[] layers = background.GetComponentsInChildren<RotatingElement>().Select(element => element.GetComponentInChildren<IBackgroundLayer>()).ToArray();
		Assert.True(background.bReady && layers.All(layer => layer.bShowLayer));
		Assert.NotEmpty(TreesOut(dark));
		Assert.All(TreesOut(dark), tree => Same(param.m_SlopeDark.m_SharedMaterial.color, tree.m_SpriteRenderer.color));

		Assert.True(TestGame.PlayUntil(background.IsChanging, 60.0f));
		float start = Time.time;
		bool[] shown = { true, true, true };
		List<string> flips = new List<string>();
		float restartX = float.NaN, screenMinX = 0.0f;
		// Each time a layer's visibility flips, records its index, + or -, and the seconds since
		// the change began, rounded to 0.1.
		Assert.True(TestGame.RunUntil(() =>
		{
			for (int i = 0; i < layers.Length; ++i)
			{
				if (layers[i].bShowLayer == shown[i])
					continue;
				shown[i] = !shown[i];
				flips.Add(string.Format("{0}{1}@{2:0.0}", i, shown[i] ? "+" : "-", Time.time - start));
				// By the time layer 0 hides, the trees on the dark slope must already be gone.
				if (i == 0 && !shown[0])
					Assert.Empty(TreesOut(dark));
				// When the dark slope shows again, records its first keypoint's world x and the
				// screen's left edge, to check that it restarts at the edge of the screen.
				if (layers[i] == dark && shown[i])
				{
					restartX = dark.Keypoints[0].position.x + dark.transform.position.x;
					screenMinX = GameCamera.Singleton.BoundScreenMinX;
				}
			}
			return !background.IsChanging();
		}, 5.0f));
		// Layers hide from last to first, 0.2 s apart, stay hidden until 1.8 s, then show again
		// from first to last at the same spacing.
		Assert.Equal(new[] { "2-@0.0", "1-@0.2", "0-@0.4", "0+@1.8", "1+@2.0", "2+@2.2" }, flips);
		Assert.InRange(restartX - screenMinX, -0.5f, 0.5f);

		SlopeParams next = background.NextSlopeParam;
		Assert.Equal(EProceduralGenerationType.Bicolore, next.m_ProceduralGenerationType);
		HSBColor primary = new HSBColor(next.m_PrimaryColor), secondary = new HSBColor(next.m_SecondaryColor);
		// The scenery colours come from the hues of the next slope params. Dark slope: primary
		// hue, saturation 1, brightness 0.4. Sky: secondary hue, saturation 0.4, brightness 1.
		// Main slope's shade above: secondary hue at full saturation and brightness.
		Same(new HSBColor(primary.h, 1.0f, 0.4f).ToColor(), param.m_SlopeDark.m_SharedMaterial.color);
		Same(new HSBColor(secondary.h, 0.4f, 1.0f).ToColor(), param.m_Sky);
		Same(new HSBColor(secondary.h, 1.0f, 1.0f).ToColor(), param.m_SlopeMainShadeAbove);
		// Another second of play lets the camera and the main slope take the new colours.
		TestGame.RunUntil(() => false, 1.0f);
		Same(param.m_Sky, Camera.main.backgroundColor);
		Same(param.m_SlopeMainShadeAbove, Slope.InstanceMainSlope().slopeParams.m_SharedMaterialShadeAbove.color);
		Assert.Same(param.m_SlopeDark, dark.Keypoints[0].slopeParams);
		HillChunk first = dark.getHillChunks()[0];
		// The first hill chunk starts at the first keypoint, so its second local keypoint's x
		// equals the gap between the slope's first two keypoints.
		Assert.Equal(0.0f, first.OffsetFromFirstKeypoint);
		Assert.Equal(dark.Keypoints[1].position.x - dark.Keypoints[0].position.x, first.getKeypoints()[1].position.x, 3);
		Assert.All(dark.getHillChunks(), chunk => Assert.Same(param.m_SlopeDark.m_SharedMaterial, chunk.GetComponent<Renderer>().sharedMaterial));
		Assert.NotEmpty(TreesOut(dark));
		Assert.All(TreesOut(dark), tree => Same(param.m_SlopeDark.m_SharedMaterial.color, tree.m_SpriteRenderer.color));
		Assert.Equal(2, ShuttlePlayerController.Instance().Pawn.NbLevels);
		Assert.True(background.m_LevelChangeAudioFx.isPlaying);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void LayersScrollByTheirParallaxRecycleTheirChunksAndSpawnAheadOnTheirSlopes()
	{
		Background background = StartTimeRun();
		Slope dark = background.m_SlopeDark, main = Slope.InstanceMainSlope();
		BackgroundLayer_Sprites mountains = background.GetComponentInChildren<BackgroundLayer_Sprites>();
		// Makes the mountain chunks move with the camera at 0.2 of its x motion and 0.5 of its y
		// motion, so their steps can be checked against the pawn's delta.
		mountains.m_Settings.m_TranslateType = eTranslateType.RelToCameraXY;
		mountains.m_Settings.m_TranslateCoef = new Vector2(0.2f, 0.5f);
		Assert.DoesNotContain(Object.FindObjectsOfType<Bird>(), bird => bird.enabled);
		ShuttlePawn pawn = ShuttlePlayerController.Instance().Pawn;
		GameCamera camera = GameCamera.Singleton;
		Dictionary<TreeObject, float> planted = Object.FindObjectsOfType<TreeObject>().Where(tree => tree.enabled).ToDictionary(tree => tree, tree => tree.transform.localPosition.x);
		Dictionary<Bird, float> birdsOut = new Dictionary<Bird, float>();
		List<float> lifetimes = new List<float>();
		int nbPlanted = 0, nbRecycled = 0, chunksMax = 0;
		float darkStartX = dark.transform.position.x, pawnMoved = 0.0f, lastDeltaX = 0.0f;
		IBackgroundChunk front = null;
		Vector3 frontPosition = Vector3.zero;
		Assert.True(TestGame.PlayUntil(() =>
		{
			// Adds the delta read on the previous call before reading this one, so pawnMoved
			// trails the pawn by one frame.
			pawnMoved += lastDeltaX;
			lastDeltaX = pawn.DeltaPosition.x;
			List<IBackgroundChunk> chunks = mountains.GetComponentsInChildren<IBackgroundChunk>().Where(chunk => chunk.enabled).OrderBy(chunk => chunk.transform.position.x).ToList();
			// The same front chunk as last time must have moved by exactly the parallax share of
			// the pawn's delta. A different front chunk means the old one was recycled.
			if (chunks[0] == front)
			{
				Assert.Equal(0.2f * pawn.DeltaPosition.x, chunks[0].transform.position.x - frontPosition.x, 3);
				Assert.Equal(0.5f * pawn.DeltaPosition.y, chunks[0].transform.position.y - frontPosition.y, 3);
			}
			else if (front != null)
				++nbRecycled;
			chunksMax = Mathf.Max(chunksMax, chunks.Count);
			front = chunks[0];
			frontPosition = front.transform.position;
			// The chunks must always cover the screen: the front one starts at or left of the
			// screen and the last one ends at or past its right edge.
			Assert.True(frontPosition.x <= camera.BoundScreenMinX && chunks.Last().GetMaxBoundX() >= camera.BoundScreenMaxX);
			Assert.Equal(0.0f, main.transform.position.x);

			foreach (TreeObject tree in Object.FindObjectsOfType<TreeObject>().Where(tree => tree.enabled))
			{
				// No enabled tree may end more than 1 unit left of the screen. A tree whose local
				// x is new or has changed counts as planted. It must appear beyond the right edge
				// and sit on the line between the keypoints around x (keypoint i is the first at
				// or past x).
				Assert.True(tree.transform.position.x + tree.m_Width >= camera.BoundScreenMinX - 1.0f);
				float x = tree.transform.localPosition.x, oldX;
				if (planted.TryGetValue(tree, out oldX) && oldX == x)
					continue;
				planted[tree] = x;
				++nbPlanted;
				Assert.True(tree.transform.position.x > camera.BoundScreenMaxX);
				List<SlopeKeypoint> keypoints = tree.GetComponentInParent<Slope>().Keypoints;
				int i = keypoints.FindIndex(keypoint => keypoint.position.x >= x);
				Assert.Equal(Slope.GetSlopeHeight(keypoints[i - 1].position, keypoints[i].position, x), tree.transform.localPosition.y, 3);
			}
			foreach (Bird bird in Object.FindObjectsOfType<Bird>())
			{
				float outSince;
				bool bWasOut = birdsOut.TryGetValue(bird, out outSince);
				float heading = bird.transform.localRotation.eulerAngles.z;
				// A bird flying within 60 degrees of straight right must face right, with a
				// positive renderer x scale.
				if (bird.enabled && bWasOut && (heading < 60.0f || heading > 300.0f))
					Assert.True(bird.m_BirdRendererTrans.localScale.x > 0.0f, "heading " + heading);
				// Birds are timed from the call that first sees them enabled until the one that
				// sees them disabled. They must spawn under the main slope.
				if (bird.enabled && !bWasOut)
				{
					birdsOut[bird] = Time.time;
					Assert.Same(main.transform, bird.transform.parent);
				}
				else if (!bird.enabled && bWasOut)
				{
					lifetimes.Add(Time.time - outSince);
					birdsOut.Remove(bird);
				}
			}
			// Ends the play after 16 s since level load; the 20 s limit is only a backstop.
			return Time.timeSinceLevelLoad > 16.0f;
		}, 20.0f));

		// The dark slope is moved along by 0.7 of the pawn's travel, checked to one decimal place.
		Assert.Equal(0.7f * pawnMoved, dark.transform.position.x - darkStartX, 1);
		Assert.True(nbRecycled >= 3 && mountains.transform.childCount <= chunksMax + 1, nbRecycled + " " + mountains.transform.childCount);
		// More plantings than tree objects in the scene means trees are reused from the pool.
		Assert.True(nbPlanted > Object.FindObjectsOfType<TreeObject>().Length);
		List<float> darkTrees = TreesOut(dark).Select(tree => tree.transform.localPosition.x).OrderBy(x => x).ToList();
		for (int i = 1; i < darkTrees.Count; ++i)
			Assert.InRange(darkTrees[i] - darkTrees[i - 1], 8.0f, 30.0f);
		List<HillChunk> hills = main.getHillChunks();
		// Along the main slope, each hill chunk's first texture u matches the last u of the chunk
		// before it.
		for (int i = 1; i < hills.Count; ++i)
		{
			Vector2[] uv = hills[i - 1].GetComponent<MeshFilter>().sharedMesh.uv;
			Assert.Equal(hills[i - 1].GetComponent<MeshFilter>().sharedMesh.vertices.Length, uv.Length);
			Assert.Equal(uv[uv.Length - 1].x, hills[i].GetComponent<MeshFilter>().sharedMesh.uv[0].x, 3);
		}
		Assert.NotEmpty(lifetimes);
		Assert.All(lifetimes, lifetime => Assert.InRange(lifetime, 4.0f, 4.02f));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void EachSchemeColoursTheSceneryFromItsBaseColourAndItsOwnParams()
	{
		Background background = StartTimeRun();
		BackgroundParam param = background.m_BackgroundParams[0];
		((GameMusic)GameMusic.Instance()).bPlayAudioEffect = false;
		// A tint shows which colour dust 1 is built from.
		background.m_WhiteAndColorProceduralParams.m_Dust1_S = 0.2f;
		Color yellow = new Color(1.0f, 1.0f, 0.0f);
		// Each scheme starts from primary blue and secondary yellow. The expected colours follow
		// the order of the actual array: dark slope, light slope, sky, dust 1, dust 2, main shade
		// above, dark shade above. Monochrome checks only the first five.
		var schemes = new (EProceduralGenerationType, Color[])[]
		{
			(EProceduralGenerationType.Monochrome, new[] { new Color(0.0f, 0.0f, 0.35f), new Color(0.0f, 0.0f, 0.6f), new Color(0.7f, 0.7f, 1.0f), new Color(0.5f, 0.5f, 1.0f), new Color(0.0f, 0.0f, 0.8f) }),
			(EProceduralGenerationType.Bicolore, new[] { new Color(0.0f, 0.0f, 0.4f), Color.blue, new Color(1.0f, 1.0f, 0.6f), Color.blue, new Color(1.0f, 1.0f, 0.4f), yellow, new Color(1.0f, 1.0f, 0.5f) }),
			(EProceduralGenerationType.WhiteAndColor, new[] { Color.white, Color.white, new Color(0.5f, 0.5f, 1.0f), new Color(1.0f, 0.8f, 0.8f, 0.5f), Color.blue, Color.blue, Color.blue }),
		};
		foreach (var (eType, expected) in schemes)
		{
			SlopeParams next = new SlopeParams(Slope.InstanceMainSlope().slopeParams);
			next.m_PrimaryColor = Color.blue;
			next.m_SecondaryColor = yellow;
			next.m_ProceduralGenerationType = eType;
			background.NextSlopeParam = next;
			// Passing false here leaves the level-change sound silent, as checked after each
			// scheme.
			background.ChangeBackground(false);
			Assert.True(TestGame.RunUntil(() => !background.IsChanging(), 5.0f));
			Color[] actual = { param.m_SlopeDark.m_SharedMaterial.color, param.m_SlopeLight.m_SharedMaterial.color, param.m_Sky, param.m_DustSettings.m_DustList[0].GetComponent<ParticleSystem>().startColor,
				param.m_DustSettings.m_DustList[1].GetComponent<ParticleSystem>().startColor, param.m_SlopeMainShadeAbove, param.m_SlopeDark.m_SharedMaterialShadeAbove.color };
			for (int i = 0; i < expected.Length; ++i)
				Same(expected[i], actual[i]);
			Assert.False(background.m_LevelChangeAudioFx.isPlaying);
		}
		// A second StartChange issued 0.2 s into the first one decides the result: the camera ends
		// on yellow.
		background.m_SkyChangeMaterialColor.StartChange(Color.blue, false);
		Engine.Run(0.2f);
		background.m_SkyChangeMaterialColor.StartChange(yellow, true);
		Engine.Run(0.2f);
		Same(yellow, Camera.main.backgroundColor);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void HsbColoursConvertBothWaysAndTheSecondaryIsTheOppositeHue()
	{
		// One colour from each sixth of the hue circle. Sector i has hue (2i + 1) / 12; for
		// example, (1, 0.5, 0) has hue 1/12. The secondary colour is the one three sectors on,
		// half way round the circle.
		Color[] sectors = { new Color(1.0f, 0.5f, 0.0f), new Color(0.5f, 1.0f, 0.0f), new Color(0.0f, 1.0f, 0.5f), new Color(0.0f, 0.5f, 1.0f), new Color(0.5f, 0.0f, 1.0f), new Color(1.0f, 0.0f, 0.5f) };
		for (int i = 0; i < sectors.Length; ++i)
		{
			HSBColor hsbColor = new HSBColor(sectors[i]);
			Assert.Equal((2 * i + 1) / 12.0f, hsbColor.h, 4);
			Same(sectors[i], hsbColor.ToColor());
			Same(sectors[(i + 3) % 6], GameUtils.getSecondaryColor(sectors[i]));
		}
		// A hue of 1 + 1/12 wraps to 1/12. Saturation 0.5 and brightness 0.8 then give max 0.8,
		// min 0.4 and middle 0.6.
		Same(new Color(0.8f, 0.6f, 0.4f, 0.5f), new HSBColor(1.0f + 1.0f / 12.0f, 0.5f, 0.8f, 0.5f).ToColor());
		HSBColor grey = new HSBColor(new Color(0.4f, 0.4f, 0.4f, 0.3f));
		// A grey has no hue or saturation; brightness is its channel value, and alpha is kept.
		Assert.Equal(new[] { 0.0f, 0.0f, 0.4f, 0.3f }, new[] { grey.h, grey.s, grey.b, grey.a });
	}

	[Fact]
	public void DustKeepsPastTheRightEdgeAndTheMoonFollowsTheCameraAndFillsWithTheTimeRun()
	{
		Background background = StartTimeRun();
		Moon moon = background.GetComponentInChildren<Moon>();
		Mesh mesh = moon.GetComponent<MeshFilter>().sharedMesh;
		// The moon is a 21 × 21 vertex grid from (-0.5, -0.5) to (0.5, 0.5). Its 20 × 20 cells
		// with two triangles each give 2400 indices.
		Assert.Equal(441, mesh.vertices.Length);
		Assert.Equal(new Vector3(-0.5f, -0.5f, 0.0f), mesh.vertices[0]);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.0f), mesh.vertices[440]);
		Assert.Equal(2400, mesh.triangles.Length);
		Assert.Equal(new[] { 22, 1, 21, 21, 1, 0 }, mesh.triangles.Take(6));
		Material material = moon.GetComponent<Renderer>().sharedMaterial;
		Assert.Equal(0.4f, material.GetFloat("_FullMoonCoef"));
		float size = Camera.main.orthographicSize, right = GameCamera.Singleton.BoundScreenMaxX;
		// The moon scales with the orthographic size: its width is 0.6 × size, and its parent sits
		// 0.3 × size + size / 3 left of the right screen edge.
		Assert.Equal(size * 0.6f, moon.transform.localScale.x, 3);
		Assert.Equal(right - size * 0.3f - size / 3.0f, moon.transform.parent.position.x, 3);
		foreach (Dust dust in background.GetComponentsInChildren<Dust>())
		{
			ParticleSystem particles = dust.GetComponent<ParticleSystem>();
			// Each dust emitter sits 1 unit past the right screen edge and picks a new random seed
			// every time Play is called.
			Assert.Equal(right + 1.0f, dust.transform.position.x, 3);
			Assert.True(particles.isPlaying);
			uint seed = particles.randomSeed;
			dust.Play();
			Assert.NotEqual(seed, particles.randomSeed);
		}

		TestGame.PlayUntil(() => false, 5.0f);
		GMTimeRun timeRun = (GMTimeRun)GameModeManager.Singleton.CurrentGameMode;
		timeRun.GameTimeLeft = 2.0f;
		Engine.Frame();
		// With 2 s left after about five seconds of play, completion lands between 0.6 and 0.8,
		// and the moon's fill follows it.
		Assert.InRange(timeRun.GetPercentGameCompletion(), 0.6f, 0.8f);
		Assert.Equal(timeRun.GetPercentGameCompletion(), material.GetFloat("_FullMoonCoef"), 3);
		Assert.Equal(Camera.main.orthographicSize * 0.6f, moon.transform.localScale.y, 3);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void SpawnManagersPickTheirFactoriesByTheirChances()
	{
		Slope light = StartTimeRun().m_SlopeLight;
		SpawnManager manager = light.GetComponentInChildren<SpawnManager>();
		Spawner_Tree original = manager.GetComponentInChildren<Spawner_Tree>();
		// The original spawner is given zero chances, so only the two clones, with 3 chances and 1
		// chance, can be picked. The fixed spacing of 1 over 400 units ahead gives roughly 400 to
		// 500 trees in a single frame, and about three "often" trees for each "seldom" one.
		original.m_NbChancesToBeSelected = 0;
		original.m_DistanceAfterSpawnMin = original.m_DistanceAfterSpawnMax = 1.0f;
		Spawner_Tree often = Object.Instantiate(original.gameObject, manager.transform).GetComponent<Spawner_Tree>();
		Spawner_Tree seldom = Object.Instantiate(original.gameObject, manager.transform).GetComponent<Spawner_Tree>();
		often.m_NbChancesToBeSelected = 3;
		seldom.m_NbChancesToBeSelected = 1;
		manager.m_DistanceAheadOfScreen = 400.0f;
		manager.Reset(light.Keypoints[0]);
		int before = TreesOut(light).Count;
		Engine.Frame();

		List<TreeObject> trees = TreesOut(light);
		int nbOften = trees.Count(tree => tree.PoolObjectBankOwner == often.m_PoolObjectBank), nbSeldom = trees.Count(tree => tree.PoolObjectBankOwner == seldom.m_PoolObjectBank);
		Assert.Equal(trees.Count - before, nbOften + nbSeldom);
		Assert.InRange(nbOften + nbSeldom, 400, 500);
		Assert.InRange(nbOften / (float)nbSeldom, 2.5f, 3.5f);
		Assert.Empty(TestGame.Errors());
	}
}
