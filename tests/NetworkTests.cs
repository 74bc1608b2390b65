/*
 * Tests matchmaking and shuttle syncing over Network and MasterServer, with NetworkHost calls
 * standing for the remote side. OtherView finds the shuttle view this player does not own. Facing
 * turns the z rotation into a signed angle. The first two tests boot the full game. The last test
 * builds the pawn, view and NetworkManager by hand to check how samples are interpolated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	static NetworkView OtherView()
	{
		return Object.FindObjectsOfType<NetworkView>().FirstOrDefault(view => !view.isMine && view.GetComponent<ShuttlePawn>() != null);
	}

	static float Facing(Transform shuttle)
	{
		// Maps to [-180, 180); for example, 350 becomes -10, so a positive value means the nose is
		// up.
		return Mathf.Repeat(shuttle.eulerAngles.z + 180.0f, 360.0f) - 180.0f;
	}

	[Fact]
	public void MatchmakingHostsAfterTenSecondsOrJoinsAHostHoldingOnePlayer()
	{
		TestGame.Boot(1, true);
		NetworkHost.AddHost("Full", 2);
		// There is still no role at 9.9 s, and within the next 0.5 s the game hosts. The "Full"
		// host with 2 players is never joined.
		Engine.Run(9.9f);
		Assert.False(Network.isServer || Network.isClient);
		Assert.True(TestGame.RunUntil(() => Network.isServer, 0.5f));
		Engine.Frame();
		Assert.Contains("Connected as server", GUILayout.Labels);
		MasterServer.RequestHostList("W0.1");
		Engine.Run(0.6f);
		Assert.Contains(MasterServer.PollHostList(), host => host.gameName != "Full" && host.connectedPlayers == 1);
		Assert.Empty(TestGame.Errors());

		TestGame.Boot(2, true);
		NetworkHost.AddHost("Full", 2);
		// Alice holds 1 player, so the second boot joins Alice rather than hosting.
		NetworkHost.AddHost("Alice", 1, null, MasterGame.Instance().m_NetworkManagerPrefab);
		Assert.True(TestGame.RunUntil(() => Network.isClient, 11.0f));
		Engine.Frame();
		Assert.Contains("Connected as client", GUILayout.Labels);
		Assert.Contains("Try to connect to Alice", TestGame.Log);
		Assert.DoesNotContain("Try to connect to Full", TestGame.Log);

		// The host's NetworkManager reaches us: the other shuttle follows our states.
		Assert.True(TestGame.RunUntil(() => OtherView() != null, 0.5f));
		Transform shuttle = OtherView().transform, body = ShuttlePlayerController.Instance().transform;
		float startX = shuttle.position.x;
		Engine.Run(1.0f);
		// Over 1 s the other shuttle moves more than 5 on x and stays within 2 of our body.
		Assert.True(shuttle.position.x > startX + 5.0f && Vector2.Distance(body.position, shuttle.position) < 2.0f);

		// Losing the server removes the other shuttle and the NetworkManager and requests the host
		// list again, a second time in all.
		NetworkHost.ServerLost();
		Engine.Frame();
		Assert.Contains("Lost connection to the server", TestGame.Log);
		Assert.True(OtherView() == null && Object.FindObjectOfType<NetworkManager>() == null);
		Assert.Equal(2, TestGame.Log.FindAll(line => line == "Request host list").Count);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TheOtherShuttleFollowsOurStatesATenthOfASecondBehindUntilThePlayerLeaves()
	{
		TestGame.Boot(3, true);
		GameModeManager.Singleton.GoToTimeRun();
		Assert.True(TestGame.RunUntil(() => Network.isServer, 11.0f));
		NetworkHost.PlayerConnects();
		Assert.True(TestGame.RunUntil(() => OtherView() != null, 0.5f));
		ShuttlePawn pawn = ShuttlePlayerController.Instance().Pawn;
		Assert.True(pawn.GetComponent<NetworkView>().isMine);
		Assert.Equal(pawn.GetComponent<NetworkView>().viewID, OtherView().viewID);

		Transform shuttle = OtherView().transform, body = pawn.transform.parent;
		List<Vector3> sent = new List<Vector3>();
		Vector3 seen = shuttle.position;
		int packets = 0;
		for (int frame = 0; frame < 150; ++frame)
		{
			// Holds the button for the first 10 frames and whenever the shuttle falls, which keeps
			// it bouncing.
			Input.SetMouseButton(0, frame < 10 || ShuttlePlayerController.Instance().Rigidbody.velocity.y < 0.0f);
			Engine.Frame();
			sent.Add(body.position);
			// Skips the first 8 frames and any frame in which the other shuttle did not move.
			if (frame < 8 || shuttle.position == seen)
				continue;
			Vector3 motion = shuttle.position - seen;
			seen = shuttle.position;
			++packets;
			// The other shuttle sits where our body was 6 frames earlier.
			Assert.True(Vector2.Distance(sent[frame - 6], shuttle.position) < 0.01f);
			// The facing sign is checked only on steep enough motion, |dy| > 0.2 |dx|, where the
			// sign of the climb is clear.
			if (Mathf.Abs(motion.y) > 0.2f * Mathf.Abs(motion.x))
				Assert.Equal(motion.y > 0.0f, Facing(shuttle) > 0.0f);
		}
		Assert.True(packets > 40);

		// When the player leaves, both views and the manager go, but we remain the server and
		// accept a new connection.
		NetworkHost.PlayerLeaves();
		Engine.Frame();
		Assert.True(OtherView() == null && pawn.GetComponent<NetworkView>() == null && Object.FindObjectOfType<NetworkManager>() == null);
		Assert.True(Network.isServer);
		NetworkHost.PlayerConnects();
		Assert.True(TestGame.RunUntil(() => OtherView() != null, 0.5f));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TheOtherShuttleLerpsBetweenTheSamplesAroundATenthOfASecondAgoInARingOf20()
	{
		Engine.Reset();
		NetworkHost.Reset();
		Network.InitializeServer(2, 25002, false);
		NetworkHost.PlayerConnects();
		// The high send rate makes every frame send a sample.
		Network.sendRate = 1000.0f;
		Transform body = new GameObject("Body").transform;
		GameObject us = new GameObject("Pawn");
		us.transform.parent = body;
		ShuttlePawn pawn = us.AddComponent<ShuttlePawn>();
		pawn.enabled = false;
		NetworkView view = us.AddComponent<NetworkView>();
		view.stateSynchronization = NetworkStateSynchronization.Unreliable;
		view.observed = pawn;
		view.viewID = Network.AllocateViewID();
		GameObject prefab = GameObject.CreateAsset("OtherShuttle");
		prefab.AddComponent<ShuttlePawn>().enabled = false;
		GameObject manager = new GameObject("NetworkManager");
		manager.SetActive(false);
		manager.AddComponent<NetworkView>().viewID = Network.AllocateViewID();
		manager.AddComponent<NetworkManager>().m_ShuttlePrefab = prefab;
		Engine.Frame(0.05f);
		manager.GetComponent<NetworkView>().RPC("SetPlayerNetworkViewId", RPCMode.Others, view.viewID);

		// Along x = y = 100 t; the first sample comes at 0.1 s, when unfilled slots of equal times bracket 0.
		for (int i = 0; i < 16; ++i)
		{
			// The first two frames take 0.05 s, then steps alternate between 0.03 and 0.05 s, so
			// the samples are unevenly spaced.
			float dt = i < 2 ? 0.05f : i % 2 == 0 ? 0.03f : 0.05f;
			body.position = new Vector3(100.0f * (Time.time + dt), 100.0f * (Time.time + dt), 0.0f);
			Engine.Frame(dt);
			Transform other = OtherView().transform;
			Assert.False(float.IsNaN(other.position.x) || float.IsNaN(other.position.y));
		}
		Transform shuttle = OtherView().transform;
		// Interpolation puts the other shuttle where the line x = y = 100 t was 0.1 s ago. Facing
		// about 45° matches that diagonal path.
		float back = 100.0f * (Time.time - 0.1f);
		Assert.True(Vector2.Distance(new Vector2(back, back), shuttle.position) < 0.01f);
		Assert.InRange(Facing(shuttle), 44.0f, 46.0f);

		// 24 samples within 0.1 s: none of the 20 kept brackets 0.1 s ago, so slots 0 and 1 are used;
		// slot 0 holds the 21st sample, the 5th of these.
		for (int j = 1; j <= 24; ++j)
		{
			body.position = new Vector3(1000.0f + j, 0.0f, 0.0f);
			Engine.Frame(0.004f);
		}
		// Slot 0's sample, sent at x = 1000 + 5, is what the other shuttle shows.
		Assert.True(Vector2.Distance(new Vector2(1005.0f, 0.0f), shuttle.position) < 0.01f);
	}
}
