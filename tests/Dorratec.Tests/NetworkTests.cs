using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Dorratec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online play: lobby, Select, network battle, chat and direct connect. Where a job needs both
// peers, the other one is a Player process (built beside the tests) driven through its standard
// input; everything else goes through Host alone.
public class NetworkTests : GameTest
{
	readonly string m_Hosts = Path.GetTempFileName();
	readonly int m_Port;
	Peer m_Peer;

	public NetworkTests()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		m_Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("DORRATEC_MASTERSERVER", m_Hosts);
		GameSettings.Load();   // the defaults
		GameSettings.strPlayerName = "Tester";
	}

	public override void Dispose()
	{
		if (m_Peer != null) m_Peer.Dispose();
		base.Dispose();
		File.Delete(m_Hosts);
	}

	sealed class Peer : IDisposable
	{
		readonly Process m_Process;
		readonly StringBuilder m_Log = new StringBuilder();

		public Peer(string scene, string hosts, params string[] lines)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe");
			bool mono = Type.GetType("Mono.Runtime") != null;
			var info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + scene)
			{ UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
			info.EnvironmentVariables["DORRATEC_MASTERSERVER"] = hosts;
			m_Process = Process.Start(info);
			m_Process.OutputDataReceived += (s, e) => { lock (m_Log) m_Log.AppendLine(e.Data); };
			m_Process.BeginOutputReadLine();
			Send(lines);
		}
		public string Log { get { lock (m_Log) return m_Log.ToString(); } }
		public void Send(params string[] lines) { foreach (var l in lines) m_Process.StandardInput.WriteLine(l); m_Process.StandardInput.Flush(); }
		public void Dispose() { try { m_Process.Kill(); } catch (Exception) { } m_Process.Dispose(); }
	}

	// Runs frames about as the Player paces them until done (network messages arrive between them), 30 s at most.
	static void Until(Func<bool> done, [CallerLineNumber] int line = 0)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.ElapsedMilliseconds < 30000, "timed out at line " + line);
			Host.Frame();
			Thread.Sleep(15);
		}
	}

	static GameObject Find(string name) { return GameObject.Find(name); }

	// The peer creates a room; this player opens the lobby and sees it.
	void PeerRoom()
	{
		m_Peer = new Peer("Title", m_Hosts, "frames 10", "click button_online", "frames 30", "type roomNameField Room1",
			"type passwordField secret", "type portField " + m_Port, "frames 2", "click button_CreateRoom");
		Until(() => m_Peer.Log.Contains("ChangeScene Select"));
		Application.LoadLevel("Title");
		Host.Frames(2);
		Host.Click("button_online");
		Until(() => Host.Screen().Contains("p_UI_Room(Clone)/roomName: Room1"));
	}

	void Join()
	{
		Host.Type("passwordField", "secret");
		Host.Frames(2);
		Host.Click("button_EnterRoom");
		Until(() => Application.loadedLevelName == "Select" && m_Peer.Log.Contains("OnPlayerConnected"));
	}

	[Fact]
	public void ACreatedRoomIsListedAndJoinedWithItsPasswordAndBothReachSelect()
	{
		PeerRoom();
		Assert.Contains("p_UI_Room(Clone)/playerName: PlayerName", Host.Screen());
		Assert.Equal("rmu_0", Find("icon_image").GetComponent<RawImage>().texture.name);
		Assert.DoesNotContain("secret", File.ReadAllText(m_Hosts));   // the list tells only that a password is set
		Host.Type("passwordField", "wrong");
		Host.Frames(2);
		Host.Click("button_EnterRoom");
		Until(() => Host.Screen().Contains("msgText: ネットワーク接続に失敗しました。"));   // the host refused it
		Assert.False(Network.isClient);
		Host.Click("button_ok");
		Join();
		Assert.True(Network.isClient);
	}

	[Fact]
	public void TheRoomCommentGivesIconRankAndAPasswordRoomWantsOneTyped()
	{
		// A host registered before the lobby opens (this process, which then stays out of it).
		Network.InitializeServer(1, m_Port, false);
		MasterServer.RegisterHost("ss_tht_2.00", "Room2", "pw=1\r\nicon=mrs7\r\n");
		Host.Frame();
		Application.LoadLevel("Title");
		Host.Frames(2);
		Host.Click("button_online");
		Host.Frames(3);

		Assert.Contains("p_UI_Room(Clone)/playerName: player", Host.Screen());   // no name: "player"
		Assert.Equal("mrs_2", Find("icon_image").GetComponent<RawImage>().texture.name);   // rank 7 clamped to 2
		Assert.False(Find("button_EnterRoom").GetComponent<Button>().interactable);
		Host.Type("passwordField", "a");
		Host.Frames(2);
		Host.Click("button_EnterRoom");
		Host.Frames(2);
		Assert.Equal(2, Global.nOthersIconRank);
	}

	// P2P's host goes to Select as the server, where it keeps the selection.
	GameObject EnterSelectAsServer()
	{
		Application.LoadLevel("P2P");
		Host.Frames(2);
		Host.GuiText(GameSettings.strPort, m_Port.ToString());
		Host.Frames(2);
		Host.Gui("Host");
		Until(() => Application.loadedLevelName == "Select");
		Host.Frames(60);
		return Find("SelectScene");
	}

	void PlaceUnit(float x)
	{
		Host.Point(new Vector3(0, 0.45f, 2.5f));   // the characters stand in MoveArea
		Host.Press(0);
		Host.Frames(2);
		Host.Point(new Vector3(x, 0, 2.55f));      // the hand holds them 2.55 nearer than the pointer
		Host.Frames(2);
		Host.Release(0);
		Host.Frames(2);
	}

	[Fact]
	public void TheServerKeepsTheSelectionAndBothReadyStartGameWithTheChosenUnits()
	{
		var view = EnterSelectAsServer().networkView;
		Host.Click("optionButton");   // the first to make the option window, in the same frame
		Host.Frames(2);
		Assert.False(OptionWindow.Instance.IsClosed());
		Host.Click("button_ok");
		Host.Frames(2);
		view.RPC("RecvData", RPCMode.Server, 1, false, new[] { -1, -1, -1, -1 }, -1, 1, -1);
		Host.Frames(2);
		string screen = Host.Screen();
		Assert.Contains("Selector_Mode/Text: ランダム", screen);              // 0 - 1 wraps to the last
		Assert.Contains("Selector_Stage/Text: 魔法の森", screen);             // random (last) + 1 wraps to 0
		Assert.Contains("Selector_Unit/text_description: 4対4", screen);
		view.RPC("RecvData", RPCMode.Server, 1, false, new[] { -1, -1, -1, -1 }, 1, 1, 1);
		PlaceUnit(-1.8f);
		Host.Click("ButtonReady");
		view.RPC("RecvData", RPCMode.Server, 1, true, new[] { 10, -1, -1, -1 }, 0, 0, 0);   // no such unit
		view.RPC("RecvData", RPCMode.Server, 1, true, new[] { 5 }, 0, 0, 0);                // too short
		Host.Frames(2);
		Assert.DoesNotContain("ChangeScene Game", m_Out.ToString());

		view.RPC("RecvData", RPCMode.Server, 1, true, new[] { 5, 6, 7, 8 }, 0, 0, 0);
		Host.Frames(2);
		Assert.Contains("ChangeScene Game", m_Out.ToString());
		Assert.Equal("Stage_Castle", Singleton<SceneMgr>.Instance.GetStageName());
		Assert.Equal(enumGameMode.NORMAL, Global.eGameMode);
		int mine = Global.nSelectedUnits[0];
		Assert.InRange(mine, 0, 9);
		Assert.Equal(new[] { mine, -1, -1, -1, 5, -1, -1, -1 }, Global.nSelectedUnits);   // one each: the count
	}

	[Fact]
	public void RandomModeDealsEachSideItsCountOfDifferentUnits()
	{
		var view = EnterSelectAsServer().networkView;
		view.RPC("RecvData", RPCMode.Server, 1, true, new[] { -1, -1, -1, -1 }, -1, 0, 2);
		Host.Frames(2);
		Host.Click("ButtonReady");   // no unit placed: random mode needs none
		Host.Frames(2);

		Assert.Equal(enumGameMode.RANDOM, Global.eGameMode);
		Assert.StartsWith("Stage_", Singleton<SceneMgr>.Instance.GetStageName());
		int[] units = Global.nSelectedUnits;
		foreach (int side in new[] { 0, 4 })
		{
			Assert.Equal(3, units.Skip(side).Take(3).Distinct().Count(u => u >= 0 && u <= 9));
			Assert.Equal(-1, units[side + 3]);
		}
	}

	[Fact]
	public void DirectConnectToLoopbackReachesSelectOnBothChatReachesBothAndReadyStartsANetworkGame()
	{
		m_Peer = new Peer("P2P", m_Hosts, "frames 2", "guitext 10800 " + m_Port, "frames 2", "gui Host");
		Until(() => m_Peer.Log.Contains("ChangeScene Select"));

		Application.LoadLevel("P2P");
		Host.Frames(2);
		Host.GuiText("203.0.113.10", "127.0.0.1");
		Host.GuiText(GameSettings.strPort, m_Port.ToString());
		Host.Frames(2);
		Host.Gui("Connect");
		Until(() => Application.loadedLevelName == "Select" && m_Peer.Log.Contains("OnPlayerConnected"));
		Host.Frames(20);

		Host.GuiText("CHAT", "hello");
		Host.Gui("送信");
		Host.Frames(2);
		Assert.Equal("Tester : hello", Singleton<ChatLog>.Instance.GetLog()[0].str);
		Until(() => { m_Peer.Send("screen"); Thread.Sleep(50); return m_Peer.Log.Contains("[gui] Tester : hello"); });

		m_Peer.Send("frames 90", "point 0 0.45 2.5", "press 0", "frames 2", "point -1.8 0 2.55", "frames 5", "release 0", "frames 30", "click ButtonReady");
		Host.Frames(60);
		PlaceUnit(-1.8f);
		Host.Click("ButtonReady");
		Until(() => m_Out.ToString().Contains("Turn 0 ") && m_Peer.Log.Contains("Turn 0 "));
		Assert.Equal(new[] { 0, 1 }, UnityEngine.Object.FindObjectsOfType<Unit>().Select(u => u.GetTeam()).OrderBy(t => t));
		Assert.Contains("penalty=-1", m_Peer.Log);   // the peer plays a network game too: it saved its penalty
	}

	static void Tap(int x, int z)
	{
		Host.Point(Utils.IndexToGroundPosition(new INT3(x, 0, z)));
		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		Host.Frames(2);
	}

	static string Act(int unit, int z) { return unit + ",1,-1,0,0,0," + "0,0," + z + ",0,0,0,0,0,0\n"; }

	[Fact]
	public void APlannedTurnRunsOnBothPeersAndLeavingLosesThePointsOfTheRanks()
	{
		GameSettings.strIcon = "mrs";
		GameSettings.m_UnitData.ForEach(u => u.point = 100);   // rank 2 against the room's 0
		PeerRoom();
		Join();
		m_Peer.Send("frames 90", "point 0 0.45 2.5", "press 0", "frames 2", "point -1.8 0 2.55", "frames 5", "release 0", "frames 30", "click ButtonReady");
		Host.Frames(60);
		Host.Click("Selector_Stage/Right");   // the flat forest
		PlaceUnit(-1.8f);
		Host.Click("ButtonReady");
		Until(() => m_Out.ToString().Contains("Turn 0 ") && m_Peer.Log.Contains("Turn 0 "));
		Assert.Equal(-3, GameSettings.nDisconnectPenalty);   // a loss now: 0 - 2 - 1
		Host.Frames(60);   // the camera settles
		var units = UnityEngine.Object.FindObjectsOfType<Unit>();
		Unit mine = units.Single(u => u.GetTeam() == 1), other = units.Single(u => u.GetTeam() == 0);

		Tap(0, 2);   // this player's character, one step forward, no spell
		for (int i = 0; i < mine.GetMobility(); i++) Tap(0, 1);
		Host.Click("なにもしない");
		Host.Frames(2);
		Host.Click("button_ok");
		Host.Frames(2);
		// Lines as the peer's RecvActData would bring them, here only.
		Action<int, int, string> recv = (turn, num, csv) => typeof(GameScene).GetMethod("RecvActData", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(Find("GameScene").GetComponent<GameScene>(), new object[] { turn, num, csv });
		recv(1, 1, Act(0, -1));                  // another turn
		recv(0, 2, "0,1,-1\n" + Act(1, 0));      // a short line, a unit of this side
		Assert.Empty(other.GetGlobalMoveList());
		Assert.Equal(new INT3(0, 0, 1), mine.GetGlobalMoveList().Last());
		recv(0, 1, Act(0, -1));
		Assert.Equal(new[] { new INT3(0, 0, -1) }, other.GetGlobalMoveList());

		m_Peer.Send("click button_ok");   // the peer plans nothing: its own act data replaces that line
		Until(() => m_Out.ToString().Contains("Turn 1 ") && m_Peer.Log.Contains("Turn 1 "));
		Assert.Equal(new INT3(0, 0, 1), mine.GetIndex());
		Assert.Equal(new INT3(0, 0, -2), other.GetIndex());
		Assert.Contains("start move : " + mine.name, m_Peer.Log);

		Host.Click("Canvas_Game/backButton");
		Host.Frames(2);
		Host.Click("button_yes");
		Until(() => Host.Screen().Contains("result: 敗北"));
		Host.Click("p_UI_result/backButton");
		Host.Frames(2);
		Until(() => { m_Peer.Send("screen"); Thread.Sleep(50); return m_Peer.Log.Contains("result: 勝利"); });
		GameSettings.Load();
		var data = GameSettings.m_UnitData[Global.nSelectedUnits[4]];
		Assert.Equal(new[] { 97, 1, 1, 0 }, new[] { data.point, data.join, data.lose, GameSettings.nDisconnectPenalty });
	}

	[Fact]
	public void AWinAgainstAHigherRankEarnsMoreAndThePenaltyIsClearedAtTheEnd()
	{
		EnterSelectAsServer();
		Global.ePlayMode = enumPlayMode.NETWORK;
		Global.eGameMode = enumGameMode.NORMAL;
		Global.nOthersIconRank = 2;
		Global.nSelectedUnits = new[] { 0, -1, -1, -1, 1, -1, -1, -1 };
		Singleton<SceneMgr>.Instance.ChangeScene("Game", "Stage_Heaven");
		Until(() => Application.loadedLevelName == "Game");
		Assert.Equal(-1, GameSettings.nDisconnectPenalty);   // a loss now: min(-1, 2 - 0 - 1)

		// Nobody is connected to this server: the other player has gone, a win worth 2 - 0 + 1.
		Until(() => Host.Screen().Contains("result: 勝利"));
		Host.Click("p_UI_result/backButton");
		Host.Frames(2);
		GameSettings.Load();
		var rmu = GameSettings.m_UnitData[0];
		Assert.Equal(new[] { 3, 1, 1, 0, 1, 1 }, new[] { rmu.point, rmu.join, rmu.win, GameSettings.nDisconnectPenalty, GameSettings.nTotalGame, GameSettings.nTotalWin });
	}
}
