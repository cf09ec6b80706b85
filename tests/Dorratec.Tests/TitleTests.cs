/*
 * Drives the Title scene's menu and the windows it opens, clicking as a player would. Results are
 * read from UI objects, GameSettings, Global and the captured log. The constructor loads the
 * default settings, because GameTest has already deleted save.dat. Click runs two frames after
 * each click so the handler's effects are visible. Shown tests whether a canvas's first child is
 * active. Find looks a child up by name under a root object, and TextOf reads that child's Text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dorratec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Title scene's menu and its windows, driven as a player clicks them.
public class TitleTests : GameTest
{
	public TitleTests()
	{
		// With no save.dat present, Load gives the defaults, so the icon starts as rmu.
		GameSettings.Load();			// the defaults, as StartScene reads them without a save.dat
	}

	static void Title() { Application.LoadLevel("Title"); Host.Frames(3); }
	/// <summary>
	/// index selects one of several objects that share a name. The default of -1 clicks the only
	/// one.
	/// </summary>
	static void Click(string name, int index = -1) { if (index < 0) Host.Click(name); else Host.Click(name, index); Host.Frames(2); }
	static Transform Find(string root, string child) { return Utils.FindChild(GameObject.Find(root).transform, child); }
	static bool Shown(string canvas) { return GameObject.Find(canvas).transform.GetChild(0).gameObject.activeSelf; }	// the window that Window animates
	static string TextOf(string canvas, string child) { return Find(canvas, child).GetComponent<Text>().text; }

	[Fact]
	public void AMenuButtonOpensItsWindowAndTheMenuIgnoresTheOthersUntilItCloses()
	{
		Title();
		Click("button_score");
		Assert.True(Shown("Canvas_Score"));
		Host.Frames(30);
		// After 30 frames the menu has slid left past -600. While a window is open, the credit and
		// single buttons open nothing.
		Assert.True(GameObject.Find("menu").transform.position.x < -600);	// slid aside
		Click("button_credit");
		Click("button_single");
		Assert.False(Shown("Canvas_Credit"));
		Assert.False(Shown("Canvas_Single"));

		Click("backButton");
		Host.Frames(30);
		Assert.False(Shown("Canvas_Score"));
		// After Back and 30 frames, the menu is back near x = 0 and its buttons respond again.
		Assert.True(GameObject.Find("menu").transform.position.x > -1);
		Click("button_credit");
		Assert.True(Shown("Canvas_Credit"));
		Click("button_exit");
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public void BackFromGameReopensTheWindowOfThePlayedMode()
	{
		Title();
		Global.ePlayMode = enumPlayMode.SINGLE;
		SceneMgr.Instance.ChangeScene("Game", "Stage_VSAlice");
		// Changing to Title straight after Game makes Game the previous scene. With SINGLE play
		// mode set, Canvas_Single then reopens and Canvas_Network stays closed.
		SceneMgr.Instance.ChangeScene("Title");		// Game's way back: the scene before is Game
		Host.Frames(30);
		Assert.Equal("Game", SceneMgr.Instance.GetPreSceneName());
		Assert.True(Shown("Canvas_Single"));
		Assert.False(Shown("Canvas_Network"));
	}

	[Fact]
	public void OptionsOkSavesTheTypedNameAndSliderAndTheNextLoadRestoresThem()
	{
		Title();
		Click("button_option");
		Host.Type("NameField", "Tester");
		Host.Set("Slider_BGMVolume", 0.3f);
		Host.Set("Checkbox_vignetting", false);
		// The icon list runs rmu, mrs, alc, so index 2 selects alc. This matches the m_UnitData
		// order used in the score test.
		Click("p_UI_Icon(Clone)", 2);
		Click("button_ok");
		Assert.True(OptionWindow.Instance.IsClosed());
		Assert.True(File.Exists(SavePath));

		// The values are overwritten before Load, so the asserts prove that OK wrote them to
		// save.dat.
		GameSettings.strPlayerName = "other";
		GameSettings.fBGMVolume = 0.9f;
		GameSettings.bVignettingEnable = true;
		GameSettings.Load();
		Assert.Equal("Tester", GameSettings.strPlayerName);
		Assert.Equal(0.3f, GameSettings.fBGMVolume);
		Assert.False(GameSettings.bVignettingEnable);
		Assert.Equal("alc", GameSettings.strIcon);

		Click("button_option");			// reopened, the controls show the loaded values
		Assert.Equal("Tester", Find("Canvas_Option(Clone)", "NameField").GetComponent<InputField>().text);
		// The texture is alc_0 because alc still has default points, which is rank 0.
		Assert.Equal("alc_0", Find("Canvas_Option(Clone)", "icon_Player").GetComponent<RawImage>().texture.name);
	}

	[Fact]
	public void TheIconIsRefusedWithAMessageWhileConnected()
	{
		// Binds to port 0, reads the port the system assigned, then frees it for
		// Network.InitializeServer.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Title();
		Assert.Equal(NetworkConnectionError.NoError, Network.InitializeServer(1, port, false));
		Host.Frames(2);
		Assert.True(Network.isServer && NetworkMgr.Instance.IsConnected());

		Click("button_option");
		// While connected as a server, choosing another icon leaves rmu selected and shows a
		// message instead.
		Click("p_UI_Icon(Clone)", 3);
		Assert.Equal("rmu", GameSettings.strIcon);
		Assert.Contains("msgText: 対戦中はアイコンの変更は出来ません。", Host.Screen());
	}

	[Fact]
	public void ScoreShowsTotalsAndACharactersStatsWithItsRankProgress()
	{
		GameSettings.nTotalGame = 9; GameSettings.nTotalWin = 6; GameSettings.nTotalLose = 2; GameSettings.nTotalDraw = 1;
		GameSettings.UnitData mrs = GameSettings.m_UnitData[1], alc = GameSettings.m_UnitData[2];
		mrs.join = 5; mrs.win = 3; mrs.lose = 1; mrs.draw = 1; mrs.dead = 4; mrs.point = 50;
		alc.point = 100;
		Title();
		Click("button_score");
		Assert.Equal("9", TextOf("Canvas_Score", "text_numOGame"));
		Assert.Equal("6", TextOf("Canvas_Score", "text_numOWin"));
		// Six wins out of nine games show as 66.66666.
		Assert.Equal("66.66666", TextOf("Canvas_Score", "text_winRate"));	// percent of the games won
		Assert.Equal("博麗 霊夢", TextOf("Canvas_Score", "text_pickedCharName"));	// the player's icon first
		// The window opens on the player's own icon, rmu, which has 0 of the 20 points it needs
		// for rank 1.
		Assert.Equal("0/20", TextOf("Canvas_Score", "text_upgrade"));

		Click("p_UI_Icon(Clone)", 1);
		Assert.Equal("霧雨 魔理沙", TextOf("Canvas_Score", "text_pickedCharName"));
		// Worked case: 50 points is rank 1, so progress shows 50 - 20 = 30 against the next
		// threshold of 100.
		Assert.Equal("30/100", TextOf("Canvas_Score", "text_upgrade"));		// rank 1: 50 - 20 of 100
		// The last value, 60, is 3 wins out of 5 games as a percent.
		Assert.Equal("5 3 1 1 4 50 60", string.Join(" ", new[] { "numOGame", "numOWin", "numOLose", "numODrow", "numOdead", "numOPoint", "winRate" }
			.Select(n => TextOf("Canvas_Score", "text_char_" + n))));
		Assert.Equal("mrs_1", Find("Canvas_Score", "rawImage_PickedIcon").GetComponent<RawImage>().texture.name);

		Click("p_UI_Icon(Clone)", 2);
		// At 100 points alc is at rank 2, so the text reads as the top rank and the icon is alc_2.
		Assert.Equal("最大ランク", TextOf("Canvas_Score", "text_upgrade"));
		Assert.Equal("alc_2", Find("Canvas_Score", "rawImage_PickedIcon").GetComponent<RawImage>().texture.name);
	}

	[Fact]
	public void ACreditLinkOpensItsUrlAndBackCloses()
	{
		Title();
		Click("button_credit");
		Click("button_link", 1);
		Assert.Contains("OpenURL http://maoudamashii.jokersounds.com/", m_Out.ToString());
		// Only the clicked link, index 1, opens its URL. The other link's address does not appear
		// in the log.
		Assert.DoesNotContain("osabisi", m_Out.ToString());
		Click("backButton");
		Host.Frames(30);
		Assert.False(Shown("Canvas_Credit"));
	}

	[Theory]
	[InlineData(1, "Stage_AttackTutorial", enumGameMode.GOAL)]
	[InlineData(2, "Stage_VSMarisa", enumGameMode.NORMAL)]
	public void QuestsShowTheirClearedMarksAndEnterTheSelectedStage(int quest, string stage, enumGameMode mode)
	{
		// The quest is saved as cleared, cleared in memory, then loaded, so the Clear mark comes
		// from the file.
		GameSettings.m_Quests[quest].cleared = true;
		GameSettings.Save();
		GameSettings.m_Quests[quest].cleared = false;
		GameSettings.Load();
		Title();
		Click("button_single");
		Transform list = Find("Canvas_Single", "QuestList");
		// Of the first four list rows, only the row for the saved quest shows its Clear mark.
		for (int i = 0; i < 4; i++)
			Assert.Equal(i == quest, list.GetChild(i).Find("Clear").gameObject.activeSelf);

		// With no quest selected, Enter changes no scene.
		Click("button_EnterGame");		// nothing selected yet
		Assert.DoesNotContain("ChangeScene", m_Out.ToString());
		// KING is set beforehand, so the asserted mode must be the one the quest sets.
		Global.eGameMode = enumGameMode.KING;
		Click("button_EnterRoom", quest);
		Assert.True(Find("Canvas_Single", "Selected").gameObject.activeSelf);
		Click("button_EnterGame");
		Assert.Contains("ChangeScene Game", m_Out.ToString());
		Assert.Equal(stage, SceneMgr.Instance.GetStageName());
		Assert.Equal(mode, Global.eGameMode);
		Assert.Equal(enumPlayMode.SINGLE, Global.ePlayMode);
	}
}
