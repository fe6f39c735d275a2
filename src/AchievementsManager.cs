/*
 * Tracks six game achievements, each stored at index i of a status array that matches the ID "JB_"
 * + i. At Start, Init asks the game center wrapper which achievements are already completed and
 * subscribes handlers only for the rest, to crystal, moonwalk, item, song-save and scripted-song
 * events. Each handler reports its achievement when its condition holds, marks its index true,
 * then unsubscribes itself. Reset unsubscribes everything before calling Init again, so no handler
 * is attached twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsManager : TSingleton<AchievementsManager>
{
	#region Achievements
	private const string ACH_CRYSTALS_UNLOCKED  = "JB_0";
	private const string ACH_MICHAEL_UNLOCKED   = "JB_1";
	private const string ACH_PUPPET_MASTER      = "JB_2";
	private const string ACH_FULL_ORCHESTRA     = "JB_3";
	private const string ACH_JELLY_ALBUM		= "JB_4";
	private const string ACH_JELLY_MELOMAN		= "JB_5";

	/// <summary>
	/// Indexed 0 to 5 in the same order as the ID constants above; Init relies on index i matching
	/// "JB_" + i.
	/// </summary>
	private bool[] m_tAchievementsStatus = new bool[6];
	#endregion
	
	/// <summary>
	/// Touch IDs currently holding a monster, each present at most once; puppet master counts
	/// simultaneous grabs from this list.
	/// </summary>
	private List<int> m_vMonstersTouchID = new List<int> ();

	#region MonoBehaviour Functions
	protected override void Awake()
	{
		base.Awake();
		
		// Only the live singleton instance hooks the game center event, and OnDestroy applies the
		// same test when removing it.
		if (singleton == this)
		{
			IDGameCenterWrapper.EventAchievementInitialized += EventAchievementInitialized;			
		}
	}

	private void Start()
	{
		Init();
	}

	protected override void OnDestroy()
	{
		if (singleton == this)
		{
			UnregisterEvents();
			
			IDGameCenterWrapper.EventAchievementInitialized -= EventAchievementInitialized;
		}

		base.OnDestroy();
	}
	#endregion
	
	private void Init()
	{
		for (int i = 0; i < m_tAchievementsStatus.Length; i++)
		{
			m_tAchievementsStatus[i] = TSingleton<IDGameCenterWrapper>.singleton.IsAchievementCompleted("JB_" + i);
		}

		if (m_tAchievementsStatus[0] == false)
		{
			CrystalsManager.EventShowCrystalsAvailable += EvCrystalsUnlocked;

			// The unlock event may have fired before this subscription, so a persisted flag of 1
			// awards the achievement right away.
			if (PlayerPrefs.GetInt("CrystalsEnabled", 0) == 1)
			{
				EvCrystalsUnlocked ();
			}
		}

		if (m_tAchievementsStatus[1] == false)
		{
			DialogAudioFilters.EventMoonwalkUnlocked += EvMichaelUnlocked;

			// Same catch-up check as for crystals, using the moonwalk flag.
			if (PlayerPrefs.GetInt("MoonwalkEnabled", 0) == 1)
			{
				EvMichaelUnlocked ();
			}
		}

		if (m_tAchievementsStatus[2] == false)
		{
			Item.EventGrabbed 	+= EvMonsterGrabbed;
			Item.EventPutDown 	+= EvMonsterPutDown;
		}		

		if (m_tAchievementsStatus[3] == false)
		{
			// Both events bind to CheckFullOrchestra; the compiler picks the overload whose
			// parameters match each event's delegate.
			Item.EventPutDown 			+= CheckFullOrchestra;
			Item.EventMonsterInTheSlot 	+= CheckFullOrchestra;
		}

		if (m_tAchievementsStatus[4] == false)
		{
			SongsManager.EventSaveSongSucceed += EvSongSaved;
		}

		if (m_tAchievementsStatus[5] == false)
		{
			ScriptedSong.EventLoopEnded	+= EvPlayingScriptedSongCompleted;
		}
	}

	private void UnregisterEvents()
	{
		CrystalsManager.EventShowCrystalsAvailable -= EvCrystalsUnlocked;

		DialogAudioFilters.EventMoonwalkUnlocked -= EvMichaelUnlocked;

		Item.EventGrabbed 	-= EvMonsterGrabbed;
		Item.EventPutDown 	-= EvMonsterPutDown;
		
		Item.EventPutDown 			-= CheckFullOrchestra;
		Item.EventMonsterInTheSlot 	-= CheckFullOrchestra;

		SongsManager.EventSaveSongSucceed -= EvSongSaved;

		ScriptedSong.EventLoopEnded	-= EvPlayingScriptedSongCompleted;
	}

	public void Reset()
	{
		// Unsubscribing first keeps Init from attaching second copies; removing a handler that was
		// never added does nothing.
		UnregisterEvents();
		Init();
	}

	private void EvMonsterGrabbed(int nTouchID)
	{
		if (m_vMonstersTouchID.Contains(nTouchID) == false)
		{
			m_vMonstersTouchID.Add(nTouchID);

			// Example: touches 4, 7 and 9 each grab a monster without a put-down in between, so
			// the count reaches 3 and the achievement is reported.
			if (m_vMonstersTouchID.Count >= 3)
			{
				m_tAchievementsStatus[2] = true;
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_PUPPET_MASTER);			

				Item.EventGrabbed 	-= EvMonsterGrabbed;
				Item.EventPutDown 	-= EvMonsterPutDown;
			}
		}
	}

	private void EvMonsterPutDown(int nTouchID)
	{
		if (m_vMonstersTouchID.Contains(nTouchID) == true)
		{
			m_vMonstersTouchID.Remove(nTouchID);
		}
	}

	private void CheckFullOrchestra(int nTouchID)
	{
		// Reports once the stage holds exactly 12 monsters; the flag check stops a second report,
		// and all three overloads share this body.
		if ((m_tAchievementsStatus[3] == false) && (MonsterManager.singleton.NumMonstersOnStage == 12))
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_FULL_ORCHESTRA);
			m_tAchievementsStatus[3]              = true;

			Item.EventPutDown 			-= CheckFullOrchestra;
			Item.EventMonsterInTheSlot 	-= CheckFullOrchestra;
		}
	}

	private void CheckFullOrchestra()
	{
		if ((m_tAchievementsStatus[3] == false) && (MonsterManager.singleton.NumMonstersOnStage == 12))
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_FULL_ORCHESTRA);
			m_tAchievementsStatus[3]              = true;

			Item.EventPutDown 			-= CheckFullOrchestra;
			Item.EventMonsterInTheSlot 	-= CheckFullOrchestra;
		}
	}

	private void CheckFullOrchestra(Item coMonster)
	{
		if ((m_tAchievementsStatus[3] == false) && (MonsterManager.singleton.NumMonstersOnStage == 12))
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_FULL_ORCHESTRA);
			m_tAchievementsStatus[3]              = true;

			Item.EventPutDown 			-= CheckFullOrchestra;
			Item.EventMonsterInTheSlot 	-= CheckFullOrchestra;
		}
	}

	private void EvSongSaved(int nStageID, int nSlot, float fDuration)
	{
		int nTempCounter = 0;

		// Ignores the event arguments and recounts saved songs from PlayerPrefs: keys
		// SongLength_j_i for i 0 to 4 and j 1 to 3, 15 in all, each counting when its stored
		// length is above zero.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 1; j < 4; j++)
			{
				if (PlayerPrefs.GetFloat("SongLength_" + j + "_" + i, 0.0f) > 0.0f)
				{
					nTempCounter++;
				}
			}
		}

		// Ten of the 15 possible slots earn the album achievement; fewer leaves the handler
		// subscribed so the next save checks again.
		if (nTempCounter >= 10)
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_JELLY_ALBUM);
			m_tAchievementsStatus[4]              = true;

			SongsManager.EventSaveSongSucceed -= EvSongSaved;
		}
	}

	private void EvCrystalsUnlocked()
	{
		m_tAchievementsStatus[0] = true;			
		TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_CRYSTALS_UNLOCKED);
		
		// Like every handler here, it unsubscribes after reporting so later events cannot report
		// again.
		CrystalsManager.EventShowCrystalsAvailable -= EvCrystalsUnlocked;		
	}
	
	private void EvMichaelUnlocked()
	{
		TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_MICHAEL_UNLOCKED);
		m_tAchievementsStatus[1] = true;
		
		DialogAudioFilters.EventMoonwalkUnlocked -= EvMichaelUnlocked;
	}

	private void EvPlayingScriptedSongCompleted()
	{
		m_tAchievementsStatus[5] = true;
		TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement(ACH_JELLY_MELOMAN);

		ScriptedSong.EventLoopEnded	-= EvPlayingScriptedSongCompleted;
	}
	
	private void EventAchievementInitialized(string strAchievementID, float fValue)
	{
	}
}
