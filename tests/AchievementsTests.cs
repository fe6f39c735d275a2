/*
 * Checks the six JB_ achievements by raising the same events the game raises and reading
 * completion through the game-center wrapper. The constructor gives each test fresh PlayerPrefs
 * and Social progress, and each test starts the scene itself so it can store state first. Dispose
 * destroys the three singletons so that their OnDestroy clears the static references before the
 * next test. HandlerCount reads static event fields by reflection to show what is hooked.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// PlayerPrefs, the static events, the singletons and the cloud wrappers are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The six achievements and their hooks, with the components created as the scene creates them.
/// </summary>
public class AchievementsTests : IDisposable
{
	private GameObject m_coScene = new GameObject();
	private IDGameCenterWrapper m_coGameCenter = null;

	public AchievementsTests()
	{
		PlayerPrefs.DeleteAll();
		Social.ResetAllAchievements();
		m_coScene.AddComponent<MonsterManager>();
	}

	public void Dispose()
	{
		// Destroy runs OnDestroy at once, which sets singleton back to null; without this, the
		// next test's AddComponent would find the old singleton and destroy the new instance in
		// Awake.
		UnityEngine.Object.Destroy(AchievementsManager.singleton);
		UnityEngine.Object.Destroy(MonsterManager.singleton);
		UnityEngine.Object.Destroy(IDGameCenterWrapper.singleton);
	}

	private void StartScene()
	{
		m_coGameCenter = m_coScene.AddComponent<IDGameCenterWrapper>();
		m_coScene.AddComponent<AchievementsManager>();
	}

	private bool Completed(int nAchievement)
	{
		return m_coGameCenter.IsAchievementCompleted("JB_" + nAchievement);
	}

	private Item[] AddMonsters(int nCount)
	{
		Item[] tMonsters = new Item[nCount];

		for (int i = 0; i < nCount; i++)
		{
			tMonsters[i] = m_coScene.AddComponent<Item>();
		}

		return tMonsters;
	}

	private static int HandlerCount(Type cType, string strEvent)
	{
		// The private static field behind a field-like event has the event's name; a null value
		// means no handler and gives 0.
		Delegate cHandlers = (Delegate)cType.GetField(strEvent, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

		return (cHandlers == null) ? 0 : cHandlers.GetInvocationList().Length;
	}

	[Fact]
	public void CrystalsAndMoonwalk_ReportedOnUnlock()
	{
		StartScene();
		m_coScene.AddComponent<CrystalsManager>().UnlockCrystals();
		Assert.True(Completed(0));
		Assert.False(Completed(1));

		m_coScene.AddComponent<DialogAudioFilters>().UnlockMoonwalk();
		Assert.True(Completed(1));
	}

	[Fact]
	public void CrystalsAndMoonwalk_ReportedAtStartWhenStored()
	{
		PlayerPrefs.SetInt("CrystalsEnabled", 1);
		PlayerPrefs.SetInt("MoonwalkEnabled", 1);
		StartScene();

		Assert.True(Completed(0));
		Assert.True(Completed(1));
	}

	[Fact]
	public void PuppetMaster_ThreeTouchesHoldMonsters()
	{
		StartScene();
		Item[] tMonsters = AddMonsters(3);
		tMonsters[0].Grab(0);
		tMonsters[1].Grab(1);
		Assert.False(Completed(2));

		tMonsters[2].Grab(2);
		Assert.True(Completed(2));
	}

	[Fact]
	public void PuppetMaster_CountsTouchesThatHoldOnly_AndEachOnce()
	{
		StartScene();
		Item[] tMonsters = AddMonsters(3);
		tMonsters[0].Grab(0);
		// Touch 0 grabs twice and touch 1 lets go, so at the end only touches 0 and 2 hold
		// monsters.
		tMonsters[1].Grab(0);
		tMonsters[2].Grab(1);
		tMonsters[2].PutDown(1);
		tMonsters[2].Grab(2);
		Assert.False(Completed(2));
	}

	[Fact]
	public void FullOrchestra_TwelveMonstersInSlots_LeavingASlotStopsCounting()
	{
		StartScene();
		Item[] tMonsters = AddMonsters(12);

		for (int i = 0; i < 11; i++)
		{
			tMonsters[i].PutInTheSlot();
		}

		// Grabbing a slotted monster drops the stage count from 11 to 10, so monster 11 only
		// brings it back to 11.
		tMonsters[0].Grab(0);
		tMonsters[11].PutInTheSlot();
		Assert.False(Completed(3));

		tMonsters[0].PutInTheSlot();
		Assert.True(Completed(3));
	}

	[Fact]
	public void FullOrchestra_CheckedWhenAMonsterIsPutDown()
	{
		Item[] tMonsters = AddMonsters(12);

		foreach (Item coMonster in tMonsters)
		{
			coMonster.PutInTheSlot();
		}

		// All twelve monsters are slotted before the manager exists, and the test expects no
		// completion until a put-down event arrives.
		StartScene();
		Assert.False(Completed(3));

		tMonsters[0].PutDown(0);
		Assert.True(Completed(3));
	}

	[Fact]
	public void JellyAlbum_TenSongSlotsSavedAboveZero()
	{
		StartScene();
		SongsManager coSongs = m_coScene.AddComponent<SongsManager>();

		for (int i = 0; i < 9; i++)
		{
			// i = 0..8 fills stage 1 slots 0 to 4 and stage 2 slots 0 to 3, which is nine slots.
			coSongs.SaveSong(1 + i / 5, i % 5, 12.5f);
		}

		// Re-saving stage 1 slot 0 fills no new slot, and the 0.0 length below is not above zero,
		// so the count stays at nine until 3_0 makes ten.
		coSongs.SaveSong(1, 0, 20.0f);
		coSongs.SaveSong(3, 4, 0.0f);
		Assert.False(Completed(4));

		coSongs.SaveSong(3, 0, 12.5f);
		Assert.True(Completed(4));
	}

	[Fact]
	public void JellyMeloman_ScriptedSongLoopEnds()
	{
		StartScene();
		m_coScene.AddComponent<ScriptedSong>().EndLoop();

		Assert.True(Completed(5));
	}

	[Fact]
	public void CompletedAtStart_IsNotHooked()
	{
		// Reported before the start, JB_0 arrives through the load in Awake; the test expects the
		// crystals event to stay unhooked while the moonwalk event keeps its handler.
		Social.ReportProgress("JB_0", 100.0, null);
		StartScene();

		Assert.True(Completed(0));
		Assert.Equal(0, HandlerCount(typeof(CrystalsManager), "EventShowCrystalsAvailable"));
		Assert.Equal(1, HandlerCount(typeof(DialogAudioFilters), "EventMoonwalkUnlocked"));
	}

	[Fact]
	public void SecondManagerAndReset_DoNotHookTwice_DestroyUnhooks()
	{
		StartScene();
		AchievementsManager coManager = AchievementsManager.singleton;
		m_coScene.AddComponent<AchievementsManager>();
		coManager.Reset();

		Assert.Same(coManager, AchievementsManager.singleton);
		Assert.Equal(2, HandlerCount(typeof(Item), "EventPutDown"));
		Assert.Equal(1, HandlerCount(typeof(ScriptedSong), "EventLoopEnded"));

		UnityEngine.Object.Destroy(coManager);
		Assert.Equal(0, HandlerCount(typeof(Item), "EventPutDown"));
		Assert.Equal(0, HandlerCount(typeof(IDGameCenterWrapper), "EventAchievementInitialized"));
	}
}
