// Stand-in for Unity's legacy networking (Network, NetworkView, [RPC]): a real peer link over TCP on
// loopback. Socket I/O runs on background threads; callbacks and received RPCs run in Host's frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, All = 2 }
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum NetworkConnectionError
    {
        NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23,
        AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2
    }
    public enum NetworkDisconnection { Disconnected = 19, LostConnection = 20 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public struct NetworkPlayer
    {
        internal readonly int index;   // 0 is the server, clients count up from 1
        public string ipAddress { get; }
        public int port { get; }
        internal NetworkPlayer(int index, string ip, int port) { this.index = index; ipAddress = ip; this.port = port; }
        public override string ToString() => index.ToString();
    }

    public sealed class NetworkView : Behaviour
    {
        public int group;

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.All || (mode == RPCMode.Server && Network.isServer)) Network.Invoke(gameObject, name, args);
            if (!Network.muted.Contains(group)) Network.Send(gameObject.name, name, mode, args, null);
        }
    }

    public static class Network
    {
        internal sealed class Peer
        {
            public TcpClient tcp = new TcpClient();
            public NetworkPlayer player;
            public void Send(byte[] frame) { try { lock (this) tcp.GetStream().Write(frame, 0, frame.Length); } catch (Exception) { } }
        }

        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static readonly List<Peer> peers = new List<Peer>();   // the server's clients, or the client's server
        internal static readonly HashSet<int> muted = new HashSet<int>();
        static TcpListener listener;
        static Peer attempt;   // the client's pending Connect
        static int maxConnections, nextIndex;

        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer => peerType == NetworkPeerType.Server;
        public static bool isClient => peerType == NetworkPeerType.Client;
        public static bool isMessageQueueRunning { get; set; } = true;
        public static string incomingPassword { get; set; } = "";
        public static NetworkPlayer[] connections => peers.Select(p => p.player).ToArray();
        internal static int maxPlayers => maxConnections;
        internal static int listenPort => ((IPEndPoint)listener.LocalEndpoint).Port;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            // The listener binds to loopback only and useNat is never read, so only this machine
            // can connect. Unity's server accepts remote clients and uses NAT punchthrough when
            // useNat is true.
            var l = new TcpListener(IPAddress.Loopback, listenPort);
            try { l.Start(); }
            catch (SocketException e) { Debug.LogError("Failed to initialize network interface: " + e.Message); return NetworkConnectionError.CreateSocketOrThreadFailure; }
            listener = l; maxConnections = connections; nextIndex = 1; peerType = NetworkPeerType.Server;
            // A client's first frame carries its password.
            Run(() => { for (;;) { var c = l.AcceptTcpClient(); Run(() => { var r = new BinaryReader(c.GetStream()); r.ReadByte(); var pw = r.ReadString(); inbox.Enqueue(() => Accept(l, c, pw)); }); } });
            inbox.Enqueue(() => { if (listener == l) Host.Broadcast("OnServerInitialized"); });
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(HostData hostData, string password = "") => Connect(hostData.ip[0], hostData.port, password);

        public static NetworkConnectionError Connect(string IP, int remotePort, string password = "")
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            var p = attempt = new Peer { player = new NetworkPlayer(0, IP, remotePort) };
            peerType = NetworkPeerType.Connecting;
            Run(() => Read(p, () => { if (!p.tcp.ConnectAsync(IP, remotePort).Wait(5000)) throw new TimeoutException(); p.Send(Frame('P', w => w.Write(password))); }));
            return NetworkConnectionError.NoError;
        }

        /// <summary>
        /// timeout is never read, and the bye frames are written at once. Unity waits up to that
        /// many milliseconds for its disconnection notices to go out.
        /// </summary>
        public static void Disconnect(int timeout = 200)
        {
            if (peerType == NetworkPeerType.Disconnected) return;
            bool connected = attempt == null;
            Shut();
            if (connected) Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            peerType = NetworkPeerType.Disconnected;
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            var p = peers.Find(x => x.player.index == target.index);
            if (p == null) return;
            if (sendDisconnectionNotification) p.Send(Frame('B'));
            Lost(p, NetworkDisconnection.Disconnected);
        }

        public static void SetSendingEnabled(int group, bool enabled) { if (enabled) muted.Remove(group); else muted.Add(group); }

        // Nothing is buffered (no buffered RPC mode is used) and nothing is Network.Instantiate'd, so
        // there is nothing of a player's to remove.
        public static void RemoveRPCs(NetworkPlayer playerID) { }
        public static void RemoveRPCsInGroup(int group) { }
        public static void DestroyPlayerObjects(NetworkPlayer playerID) { }

        public static bool HavePublicAddress() => NetworkInterface.GetAllNetworkInterfaces()
            .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.GetAddressBytes())
            .Any(b => !(b[0] == 10 || b[0] == 127 || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254)));

        // --- main thread ---
        internal static void Pump() { while (isMessageQueueRunning && inbox.TryDequeue(out var a)) a(); }

        internal static void Reset()
        {
            Shut();
            peerType = NetworkPeerType.Disconnected;
            while (inbox.TryDequeue(out _)) { }
            isMessageQueueRunning = true;
            incomingPassword = "";
            muted.Clear();
            MasterServer.Reset();
        }

        static void Shut()
        {
            if (isServer) MasterServer.UnregisterHost();
            foreach (var p in peers) { p.Send(Frame('B')); p.tcp.Close(); }
            peers.Clear();
            attempt?.tcp.Close(); attempt = null;
            listener?.Stop(); listener = null;
        }

        static void Accept(TcpListener l, TcpClient c, string password)
        {
            var ep = (IPEndPoint)c.Client.RemoteEndPoint;
            var p = new Peer { tcp = c, player = new NetworkPlayer(nextIndex++, ep.Address.ToString(), ep.Port) };
            if (listener != l || peers.Count >= maxConnections || password != incomingPassword)
            {
                var error = password != incomingPassword ? NetworkConnectionError.InvalidPassword : NetworkConnectionError.TooManyConnectedPlayers;
                p.Send(Frame('X', w => w.Write((int)error)));
                c.Close();
                return;
            }
            peers.Add(p);
            p.Send(Frame('W'));
            Run(() => Read(p, null));
            MasterServer.Changed();
            Host.Broadcast("OnPlayerConnected", p.player);
        }

        static void Joined(Peer p)
        {
            if (attempt != p) return;
            attempt = null; peers.Add(p); peerType = NetworkPeerType.Client;
            Host.Broadcast("OnConnectedToServer");
        }

        static void Failed(Peer p, NetworkConnectionError error)
        {
            if (attempt != p) return;
            attempt = null; p.tcp.Close(); peerType = NetworkPeerType.Disconnected;
            Host.Broadcast("OnFailedToConnect", error);
        }

        static void Lost(Peer p, NetworkDisconnection how)
        {
            p.tcp.Close();
            if (attempt == p) { Failed(p, NetworkConnectionError.ConnectionFailed); return; }
            if (!peers.Remove(p)) return;
            if (isServer) { MasterServer.Changed(); Host.Broadcast("OnPlayerDisconnected", p.player); return; }
            Host.Broadcast("OnDisconnectedFromServer", how);
            peerType = NetworkPeerType.Disconnected;
        }

        static void Received(Peer p, string view, string name, RPCMode mode, object[] args)
        {
            if (!peers.Contains(p)) return;
            if (isServer && mode != RPCMode.Server) Send(view, name, mode, args, p);   // relay to the other clients
            // Views are matched by GameObject name here, not by a NetworkViewID as in Unity, so
            // objects that share a name share RPCs, and the first of them with a matching [RPC]
            // method gets the call.
            var views = Host.AllObjects.Where(o => o.name == view && o.GetComponent<NetworkView>() != null).ToList();
            if (views.Count == 0) return;   // that view is not loaded here
            var go = views.FirstOrDefault(o => Receivers(o, name).Any());
            if (go == null) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view + "'");
            else Invoke(go, name, args);
        }

        // Every MonoBehaviour of the object with an [RPC] method of that name runs it (exceptions are logged, as for any message).
        internal static void Invoke(GameObject go, string name, object[] args)
        {
            foreach (var b in Receivers(go, name)) Host.Call(b, name, args, true);
        }

        static IEnumerable<MonoBehaviour> Receivers(GameObject go, string name) => go.GetComponents<MonoBehaviour>().Where(b =>
        {
            for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(m => m.Name == name && m.IsDefined(typeof(RPC), true))) return true;
            return false;
        });

        internal static void Send(string view, string name, RPCMode mode, object[] args, Peer from)
        {
            if (mode == RPCMode.Server && isServer) return;
            var frame = Frame('R', w =>
            {
                w.Write(view); w.Write(name); w.Write((byte)mode); w.Write(args.Length);
                foreach (var v in args) Write(w, v);
            });
            foreach (var p in peers) if (p != from) p.Send(frame);
        }

        // --- wire: one byte kind, then its fields. P password (the client's first), W welcome, X refused (error), B bye, R rpc (view, name, mode, args) ---
        static byte[] Frame(char kind, Action<BinaryWriter> body = null)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            w.Write((byte)kind); body?.Invoke(w); w.Flush();
            return m.ToArray();
        }

        static void Write(BinaryWriter w, object v)
        {
            switch (v)
            {
                case int i: w.Write((byte)'i'); w.Write(i); break;
                case float f: w.Write((byte)'f'); w.Write(f); break;
                case bool b: w.Write((byte)'b'); w.Write(b); break;
                case string s: w.Write((byte)'s'); w.Write(s); break;
                case int[] a: w.Write((byte)'a'); w.Write(a.Length); foreach (var x in a) w.Write(x); break;
                // Only these five argument types are encoded. Vector3, Quaternion, NetworkPlayer
                // and NetworkViewID arguments, which Unity's RPCs carry, throw here.
                default: throw new ArgumentException("RPC argument type not supported: " + v);
            }
        }

        static object Read(BinaryReader r)
        {
            switch ((char)r.ReadByte())
            {
                case 'i': return r.ReadInt32();
                case 'f': return r.ReadSingle();
                case 'b': return r.ReadBoolean();
                case 's': return r.ReadString();
                default: var a = new int[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = r.ReadInt32(); return a;
            }
        }

        // --- background threads ---
        static void Run(ThreadStart body) => new Thread(() => { try { body(); } catch (Exception) { } }) { IsBackground = true }.Start();

        static void Read(Peer p, Action connect)
        {
            var how = NetworkDisconnection.LostConnection;
            try
            {
                connect?.Invoke();
                var r = new BinaryReader(p.tcp.GetStream());
                for (;;)
                {
                    char kind = (char)r.ReadByte();
                    if (kind == 'B') { how = NetworkDisconnection.Disconnected; break; }
                    if (kind == 'W') inbox.Enqueue(() => Joined(p));
                    else if (kind == 'X') { var e = (NetworkConnectionError)r.ReadInt32(); inbox.Enqueue(() => Failed(p, e)); }
                    else
                    {
                        string view = r.ReadString(), name = r.ReadString();
                        var mode = (RPCMode)r.ReadByte();
                        var args = new object[r.ReadInt32()];
                        for (int i = 0; i < args.Length; i++) args[i] = Read(r);
                        inbox.Enqueue(() => Received(p, view, name, mode, args));
                    }
                }
            }
            catch (Exception) { }
            inbox.Enqueue(() => Lost(p, how));
        }
    }

    public sealed class HostData
    {
        public string[] ip;
        public int port;
        public string gameName;
        public string comment;
        public int connectedPlayers;
        public int playerLimit;
    }

    // Unity's lobby service: the registered hosts are kept in one file, one line per host:
    // ip, port, game type, game name, comment, connected players, player limit (tab-separated, escaped).
    public static class MasterServer
    {
        static string[] registered;   // game type, name and comment while this host is registered
        static string mine;           // "ip\tport" of this host's line in the file
        static HostData[] hosts = new HostData[0];

        public static int updateRate { get; set; } = 60;

        static string path => Environment.GetEnvironmentVariable("DORRATEC_MASTERSERVER") ?? Path.Combine(Path.GetTempPath(), "dorratec_masterserver.txt");

        public static void RegisterHost(string gameTypeName, string gameName, string comment = "")
        {
            if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
            // No OnMasterServerEvent is sent here. Unity reports RegistrationSucceeded once the
            // master server has accepted the host.
            registered = new[] { gameTypeName, gameName, comment };
            Write();
        }

        public static void UnregisterHost() { registered = null; Write(); }

        public static void RequestHostList(string gameTypeName)
        {
            // The file is read at once and no event follows. In Unity the request is answered
            // asynchronously, PollHostList keeps the old list until the answer arrives, and
            // OnMasterServerEvent then reports HostListReceived.
            hosts = Lines().Select(l => l.Split('\t').Select(Uri.UnescapeDataString).ToArray()).Where(f => f[2] == gameTypeName)
                .Select(f => new HostData { ip = new[] { f[0] }, port = int.Parse(f[1]), gameName = f[3], comment = f[4], connectedPlayers = int.Parse(f[5]), playerLimit = int.Parse(f[6]) })
                .ToArray();
        }

        public static HostData[] PollHostList() => hosts;

        public static void ClearHostList() => hosts = new HostData[0];

        // With updateRate 0 Unity sends the host's data only at registration.
        internal static void Changed() { if (updateRate > 0 && registered != null) Write(); }

        internal static void Reset() { UnregisterHost(); hosts = new HostData[0]; updateRate = 60; }

        static string[] Lines() => File.Exists(path) ? File.ReadAllLines(path).Where(l => l != "").ToArray() : new string[0];

        static void Write()
        {
            if (mine == null && registered == null) return;
            var lines = Lines().Where(l => mine == null || !l.StartsWith(mine + "\t")).ToList();
            mine = null;
            if (registered != null && Network.isServer)
            {
                // A server that is also a player counts itself among the players and the limit, as Unity's does.
                mine = "127.0.0.1\t" + Network.listenPort;
                lines.Add(mine + "\t" + string.Join("\t", registered.Concat(new[] { Network.connections.Length + 1, Network.maxPlayers + 1 }.Select(n => n.ToString())).Select(Uri.EscapeDataString)));
            }
            File.WriteAllLines(path, lines);
        }
    }

    public static partial class Host
    {
        static partial void PumpNetwork() => Network.Pump();
        static partial void ResetNetwork() => Network.Reset();
    }
}
