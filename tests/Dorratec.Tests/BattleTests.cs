using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorratec;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests : GameTest
{
	/// <summary>
	/// The number of the turn Ready waits for: Enter sets it to 0 once "Turn 0 " is in the log, and
	/// each Ready adds one before waiting for "Turn N ".
	/// </summary>
	int m_nTurn;

	public BattleTests()
	{
		// Clears every quest's cleared flag, so a quest cleared by an earlier test cannot satisfy
		// the checks on GameSettings.m_Quests.
		foreach (GameSettings.Quest q in GameSettings.m_Quests) q.cleared = false;
	}

	// Enters a quest's stage as Canvas_Single does.
	void Enter(string stage, enumGameMode mode)
	{
		Global.nPlayerNo = 0;
		Global.ePlayMode = enumPlayMode.SINGLE;
		Global.eGameMode = mode;
		// Sixty frames give the Game scene time to load the stage and reach its first turn, which
		// the "Turn 0 " assertion then confirms.
		new GameObject("SceneMgr").AddComponent<SceneMgr>().ChangeScene("Game", stage);
		Host.Frames(60);
		m_nTurn = 0;
		Assert.Contains("Turn 0 ", m_Out.ToString());
	}

	/// <summary>
	/// Gives null once the unit's object is gone, which the win tests use to check that a dead unit
	/// was removed.
	/// </summary>
	static Unit U(string key) { return Object.FindObjectsOfType<Unit>().FirstOrDefault(u => u.name == "Unit_" + key); }
	static Stage Board() { return GameObject.Find("Stage").GetComponent<Stage>(); }
	static INT3 I(int x, int z) { return new INT3(x, 0, z); }

	// The mouse onto a tile's top, clicked.
	static void Tap(int x, int z)
	{
		// The mouse goes to the ground position of the column's top tile, is held for one frame
		// and released, and two more frames let the click be handled.
		Host.Point(Utils.IndexToGroundPosition(Board().GetTopIndex(I(x, z))));
		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		Host.Frames(2);
	}

	// A unit's plan as GameScene's SET_ACTION gives it.
	static void Plan(string key, params INT3[] moves) { U(key).SetActData(moves.ToList(), -1, new INT3()); }

	// Ready: the AI plans the other side (held still by Stop where asked), the turn runs to the next one or a result.
	void Ready(string stopped = null)
	{
		if (stopped != null) U(stopped).SetSpecialState("Stop");
		Host.Click("button_ok");
		m_nTurn++;
		// Runs in steps of 10 frames, up to 1200 frames, until the next turn's line is logged or
		// the result window's title is on screen. It does not fail when time runs out, so a turn
		// that never ends is caught by the assertions that follow.
		for (int i = 0; i < 1200 && !m_Out.ToString().Contains("Turn " + m_nTurn + " ") && !Host.Screen().Contains("クエスト結果"); i += 10)
			Host.Frames(10);
	}

	[Fact]
	public void APlannedTurnMovesTheUnitAndItsSpellLowersTheEnemysHp()
	{
		Enter("Stage_VSAlice", enumGameMode.NORMAL);
		Tap(1, -2);
		// Clicking OK before any plan is confirmed must show the prompt rather than start the
		// turn.
		Host.Click("button_ok");
		Host.Frames(2);
		Assert.Contains("キャラクターの行動を確定させてください。", Host.Screen());
		// Tapping (0,-2) and then (0,-1) lays a one-step path. The spell button is then found by
		// its label, and (0,2) is tapped as the target.
		Tap(0, -2);
		Tap(0, -1);
		Host.Click("魔弾");
		Host.Frames(2);
		Tap(0, 2);
		Ready();

		string log = m_Out.ToString();
		// The attack starts one step after the move; mrs ends on the tile it walked to, and alc
		// falls from 90 to 75 HP.
		Assert.Contains("start move : Unit_mrs, delay=1", log);
		Assert.Contains("start attack : Unit_mrs, delay=1+1", log);
		Assert.Equal(I(0, -1), U("mrs").GetIndex());
		Assert.Equal(90 - 15, U("alc").GetHP());
	}

	[Fact]
	public void AShotStopsBeforeAHigherColumnAndSparesTheUnitBehindIt()
	{
		Enter("Stage_VSAlice", enumGameMode.NORMAL);
		Unit alc = U("alc");
		alc.SetIndex(I(-1, 1));
		alc.SetPosition(Utils.IndexToGroundPosition(I(-1, 1)));
		// rmu and mrs plan no steps, only a target tile; with alc held by Stop at (-1,1), its
		// unchanged 90 HP shows that the shot from rmu never reached it.
		U("rmu").SetActData(new List<INT3>(), 0, I(-1, 2));
		U("mrs").SetActData(new List<INT3>(), 0, I(1, 2));
		Ready("alc");
		Assert.Equal(90, alc.GetHP());

		// Along a free line the shot hits the first unit in its way.
		U("mrs").SetActData(new List<INT3>(), 0, I(1, 2));
		// Only mrs is given a target this time; rmu's plan is not set again.
		alc.SetIndex(I(1, 1));
		alc.SetPosition(Utils.IndexToGroundPosition(I(1, 1)));
		Ready("alc");
		Assert.Equal(90 - 15, alc.GetHP());
	}

	[Fact]
	public void KnockbackKeepsAUnitOnItsTile()
	{
		Enter("Stage_VSMarisa", enumGameMode.NORMAL);
		// Both units plan two steps onto the same tile (0,-2); the assertions expect them to end
		// on (-1,-2) and (1,-2) instead.
		Plan("rmu", I(0, -2), I(0, -2));
		Plan("ntr", I(0, -2), I(0, -2));
		Ready("mrs");
		Assert.Equal(I(-1, -2), U("rmu").GetIndex());
		Assert.Equal(I(1, -2), U("ntr").GetIndex());

		// Into the rock, and onto the pillar two chips higher: the first step stands.
		Plan("rmu", I(-2, -2), I(-2, -1));
		// The y of 2 makes this step a tile two chips up, whereas I() gives y 0 for every tile.
		Plan("ntr", I(2, -2), new INT3(2, 2, -1));
		Ready("mrs");
		Assert.Equal(I(-2, -2), U("rmu").GetIndex());
		Assert.Equal(I(2, -2), U("ntr").GetIndex());
	}

	[Fact]
	public void MineWebAndWaterStopTheMove()
	{
		Enter("Stage_VSMarisa", enumGameMode.NORMAL);
		foreach (var trap in new[] { "Mine", "Web" })
		{
			// Each trap is made from its prefab path and named, then added to the board: the Mine
			// on (-1,-1) and the Web on (1,-1).
			GameObject obj = Utils.InstantiateGameObject("Dorratec/Stage/Object/" + trap);
			obj.name = trap;
			Board().Add(1, obj, trap == "Mine" ? I(-1, -1) : I(1, -1), Quaternion.identity);
		}
		Plan("rmu", I(-1, -1), I(-1, 0));
		Plan("ntr", I(1, -1), I(1, 0));
		Ready("mrs");
		Assert.Equal(I(-1, -1), U("rmu").GetIndex());
		// The mine takes 30 of rmu's 100 HP, and the web's object leaves its tile once it has
		// caught ntr.
		Assert.Equal(100 - 30, U("rmu").GetHP());
		Assert.Equal(I(1, -1), U("ntr").GetIndex());
		Assert.True(U("ntr").GetSpecialState("Web"));
		Assert.Empty(Board().GetObjects(I(1, -1)));

		// Webbed, ntr stays; rmu walks into the water and stops there.
		Plan("ntr", I(1, 0), I(1, 1));
		Plan("rmu", I(0, -1), I(0, 0));
		Ready("mrs");
		// ntr's new plan does not free it from the Web state, and rmu ends on (0,-1) although its
		// plan goes on to (0,0).
		Assert.Equal(I(1, -1), U("ntr").GetIndex());
		Assert.Equal(I(0, -1), U("rmu").GetIndex());
	}

	[Fact]
	public void FeverCountsDownHurtingEachTurnAndEnds()
	{
		Enter("Stage_VSMarisa", enumGameMode.NORMAL);
		U("rmu").SetSpecialState("Fever");
		for (int turn = 1; turn <= 4; turn++)
		{
			Ready("mrs");
			// rmu's HP reads 90, 80, 70 and 70 over the four turns: it loses 10 a turn for three
			// turns, Fever holds while turn < 3 and is gone after the third turn.
			Assert.Equal(100 - 10 * Math.Min(turn, 3), U("rmu").GetHP());
			Assert.Equal(turn < 3, U("rmu").GetSpecialState("Fever"));
		}
	}

	[Fact]
	public void TheLastEnemyDownWinsAndTheClearedQuestIsSaved()
	{
		Enter("Stage_VSMarisa", enumGameMode.NORMAL);
		// At 0 HP before the turn, mrs must be removed by the turn and leave a grave effect object
		// in its place.
		U("mrs").SetHP(0);
		Ready();
		Assert.Null(U("mrs"));
		Assert.NotNull(GameObject.Find("p_efc_grave(Clone)"));
		Host.Frames(5);
		string screen = Host.Screen();
		Assert.Contains("p_UI_result/title: クエスト結果", screen);
		Assert.Contains("p_UI_result/result: 勝利", screen);

		Host.Click("p_UI_result/backButton");
		Host.Frames(40);
		Assert.Equal("Title", Application.loadedLevelName);
		// The in-memory flag is cleared before Load, so a true read afterwards can only come from
		// the saved data; index 2 must come back cleared and index 3 not.
		GameSettings.m_Quests[2].cleared = false;
		GameSettings.Load();
		Assert.True(GameSettings.m_Quests[2].cleared);
		Assert.False(GameSettings.m_Quests[3].cleared);
	}

	[Fact]
	public void LosingTheOwnSideLosesAndClearsNothing()
	{
		Enter("Stage_VSAlice", enumGameMode.NORMAL);
		// Both units that the player plans in the other Stage_VSAlice tests are put at 0 HP, so
		// the turn must end in defeat.
		U("rmu").SetHP(0);
		U("mrs").SetHP(0);
		Ready();
		Host.Frames(5);
		Assert.Contains("p_UI_result/result: 敗北", Host.Screen());
		Assert.False(GameSettings.m_Quests[3].cleared);
	}

	[Fact]
	public void AUnitOnTheGoalClearsAGoalQuestButKillsDoNot()
	{
		Enter("Stage_MoveTutorial", enumGameMode.GOAL);
		// In GOAL mode, killing sha brings no result window; only rmu's walk to (-2,2) over three
		// turns clears quest 0.
		U("sha").SetHP(0);
		Plan("rmu", I(-1, -2), I(-1, -1));
		Ready();
		Assert.Null(U("sha"));
		Assert.DoesNotContain("クエスト結果", Host.Screen());
		Plan("rmu", I(-1, 0), I(-1, 1));
		Ready();
		Plan("rmu", I(-1, 2), I(-2, 2));
		Ready();
		Host.Frames(5);
		Assert.Contains("p_UI_result/result: クリア", Host.Screen());
		Assert.True(GameSettings.m_Quests[0].cleared);
	}

	[Fact]
	public void TheGoalRisesWithItsColumnAndAnotherStageReloadsTheGame()
	{
		Enter("Stage_MoveTutorial", enumGameMode.GOAL);
		StageObject goal = Board().GetEvent(I(-2, 2));
		// Raising the column at (-2,2) by 1 must carry the goal event object from y 0 up to y 1.
		Board().Uplift(I(-2, 2), 1);
		Assert.Equal(new INT3(-2, 1, 2), goal.GetIndex());

		SceneMgr.Instance.ChangeScene("Game", "Stage_VSMarisa");
		bool paused = false;	// network messages wait while the level loads, at the end of a frame
		// The flag is read before each Host.Frame, so a pause lasting only while one frame's load
		// runs is still seen.
		for (int i = 0; i < 60; i++, Host.Frame()) paused |= !Network.isMessageQueueRunning;
		Assert.True(paused);
		Assert.NotNull(U("ntr"));
		Assert.Null(U("sha"));
	}

	[Fact]
	public void TheAiPlansWithNoOpposingUnitLeft()
	{
		Enter("Stage_VSAlice", enumGameMode.GOAL);		// a goal game goes on when one side is gone
		U("rmu").SetHP(0);
		U("mrs").SetHP(0);
		Ready();
		// With no player unit left, a second turn must still be reached, and the log must show no
		// exception from the AI's planning.
		Ready();
		Assert.Contains("Turn 2 ", m_Out.ToString());
		Assert.DoesNotContain("Exception", m_Out.ToString());
	}

	[Fact]
	public void MaxSpSpawnsFullAndTheLeaveWindowGoesBackToTitle()
	{
		Enter("Stage_AttackTutorial", enumGameMode.GOAL);
		Assert.Equal(100, U("rmu").GetSP());
		Assert.Equal(10, U("sha").GetSP());
		// backButton opens the leave window, and button_yes in it loads the Title level within the
		// following 40 frames.
		Host.Click("backButton");
		Host.Frames(2);
		Host.Click("button_yes");
		Host.Frames(40);
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
