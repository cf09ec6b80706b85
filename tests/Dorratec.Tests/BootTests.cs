/*
 * Runs the boot scenes through Host frame by frame and checks the update check, the licence
 * refusal, the disconnect penalty and the Logo scene's change to Title. The Start tests point the
 * default web proxy at a loopback port, so the version request reaches a local UpdateSite, a
 * listener that never answers, or a port with no server. Boot and Checked then run frames until
 * the check is done. Assertions read the screen text and the console output that GameTest captures
 * in m_Out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dorratec;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	/// <summary>
	/// The first two lines after the opening tag take the version and the link. The two lines after
	/// them are the announce text that the licence test expects in Global.strAnnounce.
	/// </summary>
	const string Page = "<separator>\n{0}\n{1}\nline one\nline two\n</separator>";

	// Runs the Start scene with the update site serving a page of that version and link, until its check is done.
	void Boot(string version, string url = "http://updates.example/tht/")
	{
		using (var site = new UpdateSite(0, string.Format(Page, version, url)))
		{
			// Requests go through the default proxy, so the update request reaches this local site
			// whatever host its URL names. The using block disposes the site only after Checked
			// returns.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + site.Port + "/");
			Application.LoadLevel("Start");
			Checked();
		}
	}

	// Frames until the update check has logged its announce or shown its failure, 10 s at most.
	void Checked()
	{
		var clock = Stopwatch.StartNew();
		// Stops on whichever comes first: the announce in the log, the failure text on screen, or
		// 10 s. A timeout asserts nothing, so it shows up in the caller's assertions.
		while (!m_Out.ToString().Contains("announce=") && !Host.Screen().Contains("バージョン情報の取得に失敗しました。") && clock.ElapsedMilliseconds < 10000)
		{
			Host.Frame();
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void WithoutLicenceTheRefusalIsShownAndOkQuits()
	{
		Assert.False(File.Exists(Utils.GetApplicationPath() + "/License.dat"));
		Boot("2.00");

		Assert.Contains("ライセンス認証に失敗しました。", Host.Screen());
		Assert.Equal("line one" + Environment.NewLine + "line two" + Environment.NewLine, Global.strAnnounce);
		Assert.DoesNotContain("OpenURL", m_Out.ToString());
		Assert.False(Host.HasQuit);
		Host.Click("button_ok");
		Host.Frames(3);
		Assert.True(Host.HasQuit);
		Assert.Equal("Start", Application.loadedLevelName);
	}

	[Fact]
	public void ANewerVersionOpensItsUrlOnlyOnTheUpdateSite()
	{
		Boot("2.01");
		Assert.Contains("新しいバージョンが公開されています。", Host.Screen());
		Assert.Contains("OpenURL http://updates.example/tht/", m_Out.ToString());

		Host.Reset();
		m_Out.GetStringBuilder().Clear();
		Boot("2.01", "http://elsewhere.example/tht/");
		Assert.Contains("新しいバージョンが公開されています。", Host.Screen());
		Assert.DoesNotContain("OpenURL", m_Out.ToString());
	}

	[Fact]
	public void FailedUpdateCheckIsReported()
	{
		// Nothing is expected to listen on port 1 of loopback, so the request fails at once and
		// the failure message is shown.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1/");
		Application.LoadLevel("Start");
		Checked();
		Assert.Contains("バージョン情報の取得に失敗しました。", Host.Screen());
	}

	[Fact]
	public void FramesGoOnWhileTheUpdateSiteIsSlow()
	{
		var site = new TcpListener(IPAddress.Loopback, 0);	// takes the request and never answers
		site.Start();
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)site.LocalEndpoint).Port + "/");
		var clock = Stopwatch.StartNew();
		Application.LoadLevel("Start");
		Host.Frames(30);
		// Thirty frames finishing within 3 s shows that the unanswered request does not hold up
		// the frame loop.
		Assert.True(clock.ElapsedMilliseconds < 3000, "the frames waited for the site");
		Assert.Contains("ライセンス認証に失敗しました。", Host.Screen());
		Host.Click("button_ok");
		Host.Frames(3);
		Assert.False(Host.HasQuit);		// the check is not done yet
		// Stopping the listener drops the pending connection, so the check ends in its failure
		// message.
		site.Stop();
		Checked();
		Assert.Contains("バージョン情報の取得に失敗しました。", Host.Screen());
	}

	[Fact]
	public void APenaltyLowersEveryCharacterButNotBelowZeroAndIsCleared()
	{
		GameSettings.Load();
		// Worked case: a penalty of -5 takes 3 to 0 because points are clamped at zero, and takes
		// 20 to 15. The penalty itself is expected back at 0.
		GameSettings.nDisconnectPenalty = -5;
		GameSettings.m_UnitData[0].point = 3;
		GameSettings.m_UnitData[1].point = 20;
		GameSettings.Save();

		Boot("2.00");
		Assert.Contains("アイコンポイントに-5のペナルティが科せられます。", Host.Screen());
		// This value is changed in memory before Load, so the asserted 15 must come from the saved
		// file.
		GameSettings.m_UnitData[1].point = 0;
		GameSettings.Load();
		Assert.Equal(0, GameSettings.nDisconnectPenalty);
		Assert.Equal(0, GameSettings.m_UnitData[0].point);
		Assert.Equal(15, GameSettings.m_UnitData[1].point);
	}

	[Fact]
	public void LogoGoesToTitleAfterThreeSecondsOrAtOnceOnAKey()
	{
		Application.LoadLevel("Logo");
		// The switch to Title must happen after frame 170 and by frame 210.
		Host.Frames(170);
		Assert.Equal("Logo", Application.loadedLevelName);
		Host.Frames(40);
		Assert.Equal("Title", Application.loadedLevelName);

		Host.Reset();
		Application.LoadLevel("Logo");
		Host.Frames(2);
		Host.Key(KeyCode.A);
		Host.Frames(20);
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
