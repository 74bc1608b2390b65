/*
 * Optional matchmaking for a two-player session. When multiplayer is allowed and the game is not
 * yet connected, a coroutine started at Start fetches the master server's host list and tries
 * hosts that have exactly one player. If none connects, the game becomes a server and registers
 * itself. OnGUI shows the connection role, OnDestroy ends the session, and each player who joins a
 * server gets a network-instantiated manager prefab.
 */
using UnityEngine;
using System.Collections;

public class MasterGame : MonoBehaviour 
{
	public bool m_bAllowMultiplayer = false;
	public GameObject m_NetworkManagerPrefab;

	static MasterGame s_Instance = null;

	public static MasterGame Instance()
	{
		return s_Instance;
	}

	void Awake() 
	{
		s_Instance = this;
	}

	void Start () 
	{
		StartNetwork();
	}

	public void StartNetwork()
	{
		StartCoroutine("UpdateNetwork");
	}

	IEnumerator UpdateNetwork()
	{
		// Does nothing once this is a client or a server, so a second StartNetwork call does not
		// rejoin.
		if(m_bAllowMultiplayer && !Network.isClient && !Network.isServer)
		{
			MasterServer.ClearHostList();
			MasterServer.RequestHostList("W0.1");
			Debug.Log("Request host list");

			// Fixed ten-second wait for the master server's reply before the list is read.
			yield return new WaitForSeconds(10.0f);

			Debug.Log("Reading host list");
			HostData[] hostData = MasterServer.PollHostList();
			foreach(HostData element in hostData)
			{
				// Only hosts with exactly one connected player are tried. Each attempt waits ten
				// seconds, and the loop stops at the first one that makes this a client.
				if(element.connectedPlayers == 1)
				{
					Debug.Log("Try to connect to " + element.gameName);
					Network.Connect(element);
					yield return new WaitForSeconds(10.0f);
					if(Network.isClient)
					{
						Debug.Log("Connected as client");
						break;
					}
				}
			}

			if(!Network.isClient)
			{
				Debug.Log("Connected as server");
				bool useNAT = !Network.HavePublicAddress();
				// Hosts up to two connections on a fixed port and uses NAT punchthrough when the
				// machine has no public address. It then registers under the same game type string
				// it searched for, named by the device's unique identifier.
				Network.InitializeServer(2, 25002, useNAT);
				MasterServer.RegisterHost("W0.1", SystemInfo.deviceUniqueIdentifier);
			}
		}
	}

	void OnGUI()
	{
		if(Network.isClient)
		{
			GUILayout.Label("Connected as client");
		}
		else if(Network.isServer)
		{
			GUILayout.Label("Connected as server");
		}
	}

	void OnDestroy()
	{
		if(m_bAllowMultiplayer)
		{
			if(Network.isServer) 
			{
				foreach (NetworkPlayer player in Network.connections)
				{
					// Skips the server's own player.
					if(player != Network.player)
					{
						Network.CloseConnection(player, true);
					}
				}
			}

			MasterServer.UnregisterHost();
			Network.Disconnect();
		}
	}

	void OnPlayerConnected(NetworkPlayer player) 
	{
		Debug.Log("Player connected from " + player.ipAddress + ":" + player.port);
		// Each connection spawns one prefab instance at the origin in group 0, created across the
		// network.
		Network.Instantiate(m_NetworkManagerPrefab, Vector3.zero, Quaternion.identity, 0);
	}
}
