/*
 * Wraps Unity's legacy Network and MasterServer API in a persistent singleton that tracks
 * connection state. m_bConnected becomes true when this side finishes starting a server or
 * connecting as a client, and false when the connection ends. m_bFailedConnection is cleared by
 * each Connect call and set by the failure callback. Join and leave events and chat RPCs are
 * reported to ChatLog.
 */
using UnityEngine;
using Dorratec;

// ネットワーク通信を管理するスクリプト
public class NetworkMgr : Singleton<NetworkMgr> {

    bool m_bConnected = false;
    bool m_bFailedConnection = false;
    private string ip = "127.0.0.1";
    private string port = "12648";

    public void Awake()
    {
        if (this != Instance)
        {
            Destroy(this);
            return;
        }
        // The object persists so the connection callbacks and IsConnected stay available across
        // scene loads; its view goes in group 1, apart from group 0, which SceneMgr pauses and
        // clears during a load.
        DontDestroyOnLoad(gameObject);

        // ネットワークグループを登録
        networkView.group = 1;
    }

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    void CreatePlayer() {
        m_bConnected = true;
    }

    // サーバー立ち上げ
    public bool InitializeServer(int connections, int listenPort) {

        Debug.Log("InitializeServer");

        // NAT punchthrough is requested only when the machine has no public address; true means
        // the start was accepted, and the connected flag is set later by OnServerInitialized.
        NetworkConnectionError error = Network.InitializeServer(connections, listenPort, !Network.HavePublicAddress());
        if (error == NetworkConnectionError.NoError) {
            return true;
        }
        return false;
    }

    void OnServerInitialized() {
        Debug.Log("OnServerInitialized");

        // プレイヤー生成
        CreatePlayer();
    }

    void OnPlayerConnected(NetworkPlayer player) {
        Debug.Log("OnPlayerConnected " + player.ipAddress + " : " + player.port);
        ChatLog.Instance.Add("入室", Color.yellow);
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
        Debug.Log("OnPlayerDisconnected " + player);
        // Drops the leaving player's buffered RPCs and networked objects so they are neither
        // replayed to others nor left behind.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        ChatLog.Instance.Add("退室", Color.yellow);
    }

    public NetworkConnectionError Connect(string IP, int remotePort) {
        m_bFailedConnection = false;
        // Returns only whether the attempt could start; success arrives through
        // OnConnectedToServer and failure through OnFailedToConnect.
        return Network.Connect(IP, remotePort);
    }
    public NetworkConnectionError Connect(HostData hostData, string password)
    {
        m_bFailedConnection = false;
        return Network.Connect(hostData, password);
    }

    public void Disconnect() {
        MasterServer.UnregisterHost();
        Network.Disconnect();
    }

    // サーバーをマスターサーバーから消す
    public void UnregisterHost()
    {
        MasterServer.UnregisterHost();
    }

    void OnConnectedToServer() {
        Debug.Log("OnConnectedToServer");
        CreatePlayer();
    }

    void OnDisconnectedFromServer(NetworkDisconnection mode) {

        // 接続終了時の処理
        m_bConnected = false;

        if (Network.isServer)
        {
            Debug.Log("Local server connection disconnected");
        }
        else {
            if (mode == NetworkDisconnection.LostConnection)
            {
                Debug.Log("Lost connection to the server");
            }
            else {
                Debug.Log("Successfully diconnected from the server");
            }
        }
    }

    void OnFailedToConnect(NetworkConnectionError error) {

        DorratecUI.Instance.MessageBox("ネットワーク接続に失敗しました。", false);
        m_bFailedConnection = true;
        Debug.Log("OnFailedToConnect " + error);
    }

    // 接続済みかどうか
    public bool IsConnected() {
        return m_bConnected;
    }
    // 接続失敗しているかどうか
    public bool IsFailedConnection()
    {
        return m_bFailedConnection;
    }

    // チャット受信(Chat.csから。type 1はプレイヤーの発言)
    [RPC]
    void RecvChat(string str, int type)
    {
        // Type 1 is shown in white as player speech; any other value is shown in yellow, like the
        // join and leave notices.
        ChatLog.Instance.Add(str, type == 1 ? Color.white : Color.yellow);
    }

    void OnGUI()
    {
    }
}
