/*
 * Checks that GameSettings survives a Save and Load through its encrypted save.dat. It also checks
 * that a missing or unreadable file leaves the defaults, and where UnitData.GetRank puts its
 * thresholds.
 */
using System;
using System.IO;
using Dorratec;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void SaveThenLoadRestoresSettingsAndStatsThroughTheEncryptedFile()
	{
		GameSettings.Load();
		GameSettings.strPlayerName = "Tester=1";
		GameSettings.fSEVolume = 0.25f;
		GameSettings.bVignettingEnable = false;
		GameSettings.m_UnitData[3].win = 7;
		GameSettings.nTotalLose = 2;
		GameSettings.m_Quests[2].cleared = true;
		GameSettings.Save();

		// The name is not found as UTF-8 text in the raw bytes, so the file does not store it in
		// plain text.
		Assert.DoesNotContain("Tester", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(SavePath)));
		// The fields are overwritten before Load, so the asserted values can only come from the
		// file.
		GameSettings.strPlayerName = "other";
		GameSettings.m_UnitData[3].win = 0;
		GameSettings.nTotalLose = 0;
		GameSettings.m_Quests[2].cleared = false;
		GameSettings.Load();

		Assert.Equal("Tester=1", GameSettings.strPlayerName);
		Assert.Equal(0.25f, GameSettings.fSEVolume);
		Assert.Equal(0.25f, Common.GetSEVolume());
		Assert.False(GameSettings.bVignettingEnable);
		Assert.Equal(7, GameSettings.m_UnitData[3].win);
		Assert.Equal(2, GameSettings.nTotalLose);
		Assert.True(GameSettings.m_Quests[2].cleared);

		byte[] plain = System.Text.Encoding.UTF8.GetBytes("player_name=Tester=1");
		// The input is 20 bytes, which is not a multiple of the 16-byte AES block. The round trip
		// must still return exactly those bytes.
		Assert.Equal(plain, AES.Decrypt(AES.Encrypt(plain)));	// no padding left behind
	}

	[Fact]
	public void MissingOrBrokenSaveFileLeavesTheDefaults()
	{
		GameSettings.strPlayerName = "stale";
		GameSettings.m_UnitData[0].point = 55;
		// GameTest deleted save.dat, so Load replaces the stale values with the defaults.
		GameSettings.Load();
		Assert.Equal("Name", GameSettings.strPlayerName);
		Assert.Equal(0.5f, GameSettings.fBGMVolume);
		Assert.Equal(0, GameSettings.m_UnitData[0].point);

		// Five bytes that do not decrypt to a save still leave Load on the defaults.
		File.WriteAllBytes(SavePath, new byte[] { 1, 2, 3, 4, 5 });
		GameSettings.strIcon = "ykr";
		GameSettings.Load();
		Assert.Equal("rmu", GameSettings.strIcon);
		Assert.Equal("10800", GameSettings.strPort);
	}

	/// <summary>
	/// The cases place rank 1 at 20 points and rank 2 at 100 points, and show there is no rank
	/// above 2.
	/// </summary>
	[Theory]
	[InlineData(0, 0)]
	[InlineData(19, 0)]
	[InlineData(20, 1)]
	[InlineData(99, 1)]
	[InlineData(100, 2)]
	[InlineData(5000, 2)]
	public void RankCountsTheThresholdsThatThePointsReach(int point, int rank)
	{
		var data = new GameSettings.UnitData("rmu", "test");
		data.point = point;
		Assert.Equal(rank, data.GetRank());
	}
}
