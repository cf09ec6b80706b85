/*
 * Exercises the editor and demo scenes and the small effect, wind, flag and timer components by
 * stepping Host frames and reading transforms, materials and fields. Load runs two frames after
 * loading a scene so its objects have started. Seconds turns a time into frames at 60 a second, so
 * each timed wait is a whole number of frames. Tiles lists Chip's children as name and position in
 * sibling order, so the string comparisons also check the order in which tiles were added or
 * swapped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dorratec;
using Elbedor;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
	static void Load(string scene) { Application.LoadLevel(scene); Host.Frames(2); }
	static Transform Get(string name) { return GameObject.Find(name).transform; }
	static void Seconds(float s) { Host.Frames((int)Math.Round(s * 60)); }
	static void AssertNear(Vector4 e, Vector4 a)
	{
		// Passes when the four component differences add up to less than 1e-3. The message shows
		// both vectors.
		Assert.True(Math.Abs(e.x - a.x) + Math.Abs(e.y - a.y) + Math.Abs(e.z - a.z) + Math.Abs(e.w - a.w) < 1e-3f, e + " != " + a);
	}

	// A left click on a world point, as the Player's `point` and `tap 0` give it.
	static void ClickAt(float x, float y, float z)
	{
		Host.Point(new Vector3(x, y, z));
		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		// The extra frame lets the release be handled before the caller asserts.
		Host.Frame();
	}

	static string Tiles()
	{
		Transform chip = Get("Chip");
		return string.Join(" ", Enumerable.Range(0, chip.childCount).Select(i => chip.GetChild(i).name + chip.GetChild(i).position));
	}

	[Fact]
	public void StageEditorInsertsAddsAndDeletesTilesWhereClicked()
	{
		Load("StageEditor");
		Assert.Contains("[grid*] grass", Host.Screen());
		// A click at y = 0 hits the floor. A click at y = 1 on the tile at (2, 0, 1) hits its top,
		// so Add places soil at (2, 1, 1). The floor click at (0.2, 0, 0.3) snaps to (0, 0, 0).
		ClickAt(2, 0, 1);			// Insert (the first mode) on the floor: a tile on the grid
		Host.Gui("soil");
		Host.Key(KeyCode.A);
		Host.Frame();
		ClickAt(2, 1, 1);			// Add on a tile: one above it
		ClickAt(0.2f, 0, 0.3f);		// Add on the floor: snapped
		Assert.Equal("grass(2.0, 0.0, 1.0) soil(2.0, 1.0, 1.0) soil(0.0, 0.0, 0.0)", Tiles());

		Host.Gui("stone");
		Host.Key(KeyCode.I);
		Host.Frame();
		// Clicking the top of the soil at (2, 1, 1) in Insert mode replaces it with stone. The
		// stone goes last in Chip's children.
		ClickAt(2, 2, 1);			// Insert on a tile swaps it
		Host.Key(KeyCode.D);
		Host.Frame();
		ClickAt(-2, 0, -2);			// Delete on the floor does nothing
		Assert.Equal("grass(2.0, 0.0, 1.0) soil(0.0, 0.0, 0.0) stone(2.0, 1.0, 1.0)", Tiles());
		// Delete on the stone's top removes it and leaves the other two tiles in their order.
		ClickAt(2, 2, 1);
		Assert.Equal("grass(2.0, 0.0, 1.0) soil(0.0, 0.0, 0.0)", Tiles());
	}

	[Fact]
	public void CharaEditorSpellButtonsSetTheUnitsAction()
	{
		Load("CharaEditor");
		var unit = UnityEngine.Object.FindObjectOfType<Unit>();
		Assert.Contains("[button] Spell_rmu2", Host.Screen());
		// The unit has no spell (-1) until the Spell_rmu1 button sets index 1 and makes the unit
		// ready to run.
		Assert.Equal(-1, unit.GetUseSpellIndex());
		Host.Gui("Spell_rmu1");
		Host.Frames(2);
		Assert.Equal(1, unit.GetUseSpellIndex());
		Assert.True(unit.IsReadyToRun());
		Assert.Contains("spellName: " + unit.GetSpell(1).NAME, Host.Screen());
		Assert.True(Camera.main.GetComponent<CameraWork>());
	}

	[Fact]
	public void HowToClicksAddGustsThatTheGrassReadsAndTheWheelZooms()
	{
		Load("HowTo");
		Material[] grass = Enumerable.Range(0, 4).Select(i => GameObject.Find("grass" + i).renderer.material).ToArray();
		// The calm wind is the unit direction (√0.5, 0, √0.5) with 0.1 as its strength in w.
		var calm = new Vector4(Mathf.Sqrt(0.5f), 0, Mathf.Sqrt(0.5f), 0.1f);
		Assert.All(grass, m => AssertNear(calm, m.GetVector("_Wind")));

		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		float strongest = 0;
		// Keeps the largest w over 125 frames after the click. The gust must go above 1 and then
		// die back to calm.
		for (int i = 0; i < 125; i++)
		{
			Host.Frame();
			strongest = Mathf.Max(strongest, grass.Max(m => m.GetVector("_Wind").w));
		}
		Assert.True(strongest > 1, "no gust reached the grass");
		Assert.All(grass, m => AssertNear(calm, m.GetVector("_Wind")));

		Host.Axis("Mouse ScrollWheel", -0.5f);
		Host.Frame();
		// A scroll of -0.5 takes the orthographic size from 3 to 8.
		Assert.Equal(8, Camera.main.orthographicSize);   // the wheel zooms from 3
	}

	[Fact]
	public void WindMgrSumsDirectionalWindAndGrowsThenDropsPointWind()
	{
		var mgr = new GameObject("WindMgr").AddComponent<WindMgr>();
		mgr.AddDirectionalWind(new Vector3(0, 0, 2), 1, 0);
		mgr.AddPointWind(Vector3.zero, 10, 5);
		// At first the point wind has radius zero, so x = 3 feels only the directional wind. (0,
		// 0, 2) becomes direction (0, 0, 1) with strength 1.
		AssertNear(new Vector4(0, 0, 1, 1), mgr.GetWind(new Vector3(3, 0, 0)));	// the gust has no radius yet
		Host.Frames(30);	// speed 7.5, radius about 4.4
		// Worked case: at x = 3 the gust blows along +x at 7.5 and adds to (0, 0, 1). The sum
		// (7.5, 0, 1) has length s = √57.25 ≈ 7.57, which is the strength, and the sum divided by
		// s is the direction.
		float s = Mathf.Sqrt(7.5f * 7.5f + 1);
		AssertNear(new Vector4(7.5f / s, 0, 1 / s, s), mgr.GetWind(new Vector3(3, 0, 0)));
		// x = 5 lies beyond the radius of about 4.4, so only the directional wind is felt.
		AssertNear(new Vector4(0, 0, 1, 1), mgr.GetWind(new Vector3(5, 0, 0)));
		AssertNear(new Vector4(0, 0, 1, 1), mgr.GetWind(Vector3.zero));	// no direction at the centre
		// After 125 frames in all (about 2.08 s) the gust has slowed to 0 and is gone, so x = 3 is
		// calm again.
		Host.Frames(95);	// speed down to 0 after 2 s: removed
		AssertNear(new Vector4(0, 0, 1, 1), mgr.GetWind(new Vector3(3, 0, 0)));
	}

	[Fact]
	public void CameraToolsShakeThenPanZoomAndFollowTheGround()
	{
		Load("_HowTo");
		var work = Camera.main.GetComponent<_CameraWork>();
		// The shake is running at load, and 1.2 s later its CameraShake object has been removed.
		Assert.True(work.shakeVal > 0);
		Seconds(1.2f);
		Assert.Null(GameObject.Find("CameraShake"));
		Vector3 before = work.look;
		Host.Key(KeyCode.W);
		Host.Frame();
		// One frame of W moves the look point by 4/60, checked to four decimal places.
		Assert.Equal(4f / 60, Vector3.Distance(before, work.look), 4);	// W pans 4 units a second
		work.SetLook(new Vector3(2, 0, 2));
		Host.Frame();
		// SetLook keeps the new point exactly.
		Assert.Equal(new Vector3(2, 0, 2), work.look);		// kept, and the camera eases toward it

		Host.Reset();
		Load("CameraMove");
		var move = Camera.main.GetComponent<cameraMove>();
		Seconds(1);
		// After one second the camera height has settled within 0.99 to 1.
		Assert.InRange(move.height, 0.99f, 1f);	// the ground's top
		Host.Axis("Mouse ScrollWheel", 1);
		Host.Frame();
		Assert.Equal(17, Camera.main.orthographicSize);
		Host.Axis("Mouse ScrollWheel", 10);
		Host.Frame();
		// A scroll of 1 gives a size of 17. A scroll of 10 stops at the lower limit of 1.
		Assert.Equal(1, Camera.main.orthographicSize);		// no nearer than 1
	}

	[Fact]
	public void EffectsSpawnersRunThroughSendAndTheirObjectsEnd()
	{
		Load("Effects");
		GameObject controller = GameObject.Find("Controller");
		// SendMessage calls each spawn method on the controller by name.
		foreach (string m in new[] { "SpawnA", "SpawnRoundA", "SpawnShotA", "SpawnSingleVecA" }) controller.SendMessage(m);
		Assert.Equal(2, Get("SpawnerA").childCount);
		Assert.Equal(4, Get("SpawnerRound").childCount);
		Transform shot = Get("Controller").GetChild(0), smoke = Get("SpawnerSingle").GetChild(0);
		Assert.Equal("Shot(Clone)", shot.name);
		float y = smoke.position.y;
		Seconds(0.25f);
		// The smoke rises more than 0.2 in a quarter of a second.
		Assert.True(smoke.position.y > y + 0.2f);
		shot.gameObject.SendMessage("Delete");
		Host.Frame();
		// A destroyed Unity object compares as false, so this shows Delete removed the shot by the
		// next frame.
		Assert.False(shot);
		Seconds(0.35f);
		Assert.Equal(0, Get("SpawnerA").childCount);
		Seconds(0.5f);
		Assert.Equal(0, Get("SpawnerRound").childCount);
		Assert.Equal(0, Get("SpawnerSingle").childCount);
		Assert.Null(GameObject.Find("Quake"));
		Assert.Equal(1280, GameObject.Find("Water").renderer.sharedMaterial.mainTexture.width);
		Assert.Contains("[gui] FPS : ", Host.Screen());
		// No line of the captured log may contain "ERROR".
		Assert.DoesNotContain("ERROR", m_Out.ToString());
	}

	[Fact]
	public void SpawnerIsCappedAtMaxNumberAndReusesTheSlotsOfDeadInstances()
	{
		Load("Effects");
		GameObject controller = GameObject.Find("Controller");
		Transform spawner = Get("SpawnerA");
		controller.SendMessage("SpawnA");
		Host.Frames(18);
		controller.SendMessage("SpawnA");
		// Two bursts, 18 frames apart, leave four live instances.
		Assert.Equal(4, spawner.childCount);
		controller.SendMessage("SpawnA");	// 4 live + 2 > MaxNumber
		Assert.Contains("IndexOutOfRangeException", m_Out.ToString());
		Assert.Equal(4, spawner.childCount);

		// Fifteen frames later the first two sparks have ended and the two survivors now head the
		// child list.
		Host.Frames(15);	// the first two sparks have ended; the others moved to the front
		Assert.Equal(2, spawner.childCount);
		Vector3 p = spawner.GetChild(0).position;
		m_Out.GetStringBuilder().Clear();
		controller.SendMessage("SpawnA");
		Host.Frame();
		Assert.Equal(4, spawner.childCount);
		// After the new burst fills the freed slots, the surviving spark at index 0 is still
		// moving away from the centre.
		Assert.True(spawner.GetChild(0).position.magnitude > p.magnitude, "a survivor stopped moving outward");
		Assert.DoesNotContain("Exception", m_Out.ToString());
	}

	[Fact]
	public void RoundSpawnerRollsAQuarterTurnPerInstance()
	{
		Load("Effects");
		// Waiting 1.1 s lets the camera shake finish before the ring is measured.
		Seconds(1.1f);	// the camera's shake from Quake is over
		GameObject controller = GameObject.Find("Controller");
		Transform ring = Get("SpawnerRound");
		controller.SendMessage("SpawnRoundA");
		// After the first burst the ring's z angle reads 270, to two decimal places.
		Assert.Equal(270, ring.eulerAngles.z, 2);
		Host.Frame();
		controller.SendMessage("SpawnRoundA");
		// The later burst faces up, right, down and left in the ring's plane.
		Vector3[] expected = { Vector3.up, Vector3.right, Vector3.down, -Vector3.right };
		for (int i = 0; i < 4; i++)
			Assert.True(Vector3.Distance(expected[i], Quaternion.Inverse(ring.rotation) * ring.GetChild(4 + i).forward) < 1e-3f);
	}

	[Fact]
	public void BillboardFacesTheCameraAndPreFrameInfoKeepsLastFramesPose()
	{
		Load("Effects");
		Camera.main.GetComponent<CameraWork>().SetPosition(new Vector3(0, 5, 5));
		Transform mover = Get("Mover");
		mover.rotation = Quaternion.Euler(0, 90, 0);
		Host.Frame();
		Transform board = Get("Billboard");
		// A dot product above 0.999 means the board faces the camera to within about 2.6 degrees.
		Assert.True(Vector3.Dot(board.forward, (Camera.main.transform.position - board.position).normalized) > 0.999f);
		// After one frame, PreFrameInfo holds the y rotation of 90 that was set before that frame.
		Assert.Equal(90, mover.GetComponent<PreFrameInfo>().rot.y, 3);
	}

	[Fact]
	public void AutoDestructorAndEffectLiveWhileAChildStillPlays()
	{
		// The prefabs come from Resources and are created outside any scene.
		var ring = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Effects/Ring"));
		var smoke = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Effects/Smoke"));
		var effect = smoke.GetComponent<Effect>();
		Assert.True(ring.transform.Find("Sparkle").GetComponent<AutoDestructor>());
		Assert.True(effect.m_bIsRoot);
		Assert.False(smoke.transform.GetChild(0).GetComponent<Effect>().m_bIsRoot);
		Seconds(0.3f);
		Assert.True(effect.IsAlive());
		// At 0.6 s the 0.5 s particles have ended, so Sparkle has been removed while the ring
		// object remains.
		Seconds(0.3f);	// the particles (0.5 s) are over, the ring's animator (1 s) plays on
		Assert.Null(ring.transform.Find("Sparkle"));
		Assert.True(ring);
		Assert.False(effect.IsAlive());
		Assert.True(smoke);	// Effect destroys nothing; the DestroyTimer (1 s) does
		// At 1.1 s the ring and the smoke have both been destroyed.
		Seconds(0.5f);
		Assert.False(ring);
		Assert.False(smoke);
	}

	[Fact]
	public void FlagOverwritesAndReadsZeroUnsetAndTimerKeepsItsFirstInterval()
	{
		var go = new GameObject("Flags");
		var flag = go.AddComponent<Flag>();
		// An unset name reads 0, and setting door a second time replaces its value.
		Assert.Equal(0, flag.Get("door"));
		flag.Set("door", 1);
		flag.Set("key", 5);
		flag.Set("door", 2);
		Assert.Equal(2, flag.Get("door"));
		Assert.Equal(5, flag.Get("key"));

		var timer = go.AddComponent<Timer>();
		Host.Frame();
		// Checks run one frame after the timer is added. The first Check of a name returns true
		// and starts its interval.
		Assert.True(timer.Check("send", 0.5f));	// the first call starts the interval
		Host.Frames(29);
		// Twenty-nine frames later the 0.5 s interval has not run out. The 0.1 passed now does not
		// replace it.
		Assert.False(timer.Check("send", 0.1f));	// a later time is ignored
		Assert.True(timer.Check("other", 0.5f));
		Host.Frame();
		// The thirtieth frame completes the 0.5 s interval, and the next call starts a new one.
		Assert.True(timer.Check("send", 0.5f));
		Assert.False(timer.Check("send", 0.5f));	// and starts again
	}

	[Fact]
	public void EffectSoundPlaysItsRepeatsFromTheDelayAtTheInterval()
	{
		Load("Effects");
		var sound = GameObject.Find("EffectSound").GetComponent<effect_sound>();
		effect_sound.AudioOption op = sound.m_Options[0];
		// playCount is private, so it is read by reflection before and after each frame.
		FieldInfo count = typeof(effect_sound.AudioOption).GetField("playCount", BindingFlags.Instance | BindingFlags.NonPublic);
		var plays = new List<float>();
		for (int i = 0; i < 60; i++)
		{
			int before = (int)count.GetValue(op);
			Host.Frame();
			if ((int)count.GetValue(op) > before) plays.Add(Time.time);
			// Once the first play is counted, the option's audio must be playing.
			if (plays.Count == 1 && (int)count.GetValue(op) == 1) Assert.True(op.audio.isPlaying);
		}
		Assert.Equal(3, plays.Count);
		// The plays land at about 0.5, 0.6 and 0.7 s, each within a window of 0.03 s.
		for (int i = 0; i < 3; i++) Assert.InRange(plays[i], 0.49f + 0.1f * i, 0.52f + 0.1f * i);
	}

	[Fact]
	public void GaugeTakesTheColourOfTheLastEventBelowItsFill()
	{
		Load("Effects");
		Transform gauge = Get("Gauge");
		var image = gauge.GetComponent<UnityEngine.UI.Image>();
		// The starting fill of 0.3 takes the colour of the last event below it, which is yellow.
		Assert.Equal(new Color(1, 1, 0), image.color);	// fill 0.3: past 0 and 0.25
		gauge.localScale = new Vector3(2, 1, 1);
		gauge.rotation = Quaternion.Euler(0, 0, 30);
		Host.Frame();
		Assert.Equal(1, gauge.localScale.x);
		Assert.Equal(Quaternion.identity, gauge.rotation);
		// After one frame, scale x is back to 1, the rotation is the identity and the colour is
		// green.
		Assert.Equal(new Color(0, 1, 0), image.color);
		gauge.localScale = new Vector3(0.25f, 1, 1);
		Host.Frame();
		// A fill of exactly 0.25 gives red, not yellow, so an event at the fill itself is not
		// taken.
		Assert.Equal(new Color(1, 0, 0), image.color);	// T must lie below the fill
		gauge.localScale = Vector3.zero;
		Host.Frame();
		// A fill of zero has no event below it, so red is kept.
		Assert.Equal(new Color(1, 0, 0), image.color);	// no event below 0: the colour stays
	}
}
