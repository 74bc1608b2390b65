/*
 * Links the local shuttle pawn with a remote player over Unity's legacy networking. Start gives
 * the local pawn a NetworkView with a new view id and sends that id by RPC to the others, who
 * create a mirror shuttle bound to it. On either disconnect callback, the mirror, the pawn's
 * NetworkView and this manager are destroyed, and the network is started again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkManager : MonoBehaviour
{
    public GameObject m_ShuttlePrefab;
    private GameObject m_OtherPlayerShuttle;

    // Use this for initialization
    void Start ()
    {
        Network.sendRate = 30;
        GameObject l_Obj = ShuttlePlayerController.Instance().Pawn.gameObject;
        l_Obj.AddComponent<NetworkView>();
        l_Obj.GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.Unreliable;
        l_Obj.GetComponent<NetworkView>().observed = l_Obj.GetComponent<ShuttlePawn>();
        l_Obj.GetComponent<NetworkView>().viewID = Network.AllocateViewID();
        // Sending needs a NetworkView on this manager's own object, and the receivers run the
        // method with this name to create their mirror.
        GetComponent<NetworkView>().RPC("SetPlayerNetworkViewId", RPCMode.Others, l_Obj.GetComponent<NetworkView>().viewID);
    }

    [RPC]
    void SetPlayerNetworkViewId (NetworkViewID viewID)
    {
        m_OtherPlayerShuttle = Instantiate(m_ShuttlePrefab);
        m_OtherPlayerShuttle.AddComponent<NetworkView>();
        m_OtherPlayerShuttle.GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.Unreliable;
        m_OtherPlayerShuttle.GetComponent<NetworkView>().observed = m_OtherPlayerShuttle.GetComponent<ShuttlePawn>();
        // Reusing the sender's id ties this copy's observed ShuttlePawn to the remote player's
        // state updates.
        m_OtherPlayerShuttle.GetComponent<NetworkView>().viewID = viewID;
    }

	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);
        ClearNetwork();
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer)
            Debug.Log("Local server connection disconnected");
        else
        {
            if (info == NetworkDisconnection.LostConnection)
                Debug.Log("Lost connection to the server");
            else
                Debug.Log("Successfully diconnected from the server");
        }

        ClearNetwork();
    }

    void ClearNetwork ()
    {
        if( m_OtherPlayerShuttle )
        {
            Destroy(m_OtherPlayerShuttle);
            m_OtherPlayerShuttle = null;
        }

        ShuttlePawn l_Pawn = ShuttlePlayerController.Instance().Pawn;
        Destroy(l_Pawn.gameObject.GetComponent<NetworkView>());
        Destroy(gameObject);
        // StartNetwork runs after this manager's destruction is only queued, since Destroy removes
        // the object at the end of the frame.
        MasterGame.Instance().StartNetwork();
    }
}
