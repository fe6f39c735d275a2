/*
 * Builds one scene by hand, adding the game-center wrapper before the achievements manager as the
 * tests' StartScene does. It then raises every hook the tests check: the crystal and moonwalk
 * unlocks, three touches holding monsters, twelve monsters in stage slots, ten saved songs and the
 * end of the scripted loop. It prints whether JB_0 to JB_5 are completed, as read from the
 * wrapper's progress table. Last, it fills, saves, loads and hands out data through the Android
 * cloud wrapper and then the editor cloud wrapper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// The start: plays the engine's part (the scene's components) and the player's, then shows what
/// the achievements and the two cloud wrappers give back.
/// </summary>
public class Program
{
	public static void Main()
	{
		GameObject coScene = new GameObject();
		IDGameCenterWrapper coGameCenter = coScene.AddComponent<IDGameCenterWrapper>();
		coScene.AddComponent<MonsterManager>();
		coScene.AddComponent<AchievementsManager>();

		coScene.AddComponent<CrystalsManager>().UnlockCrystals();
		coScene.AddComponent<DialogAudioFilters>().UnlockMoonwalk();

		// Three touches hold monsters at once; then twelve monsters go into stage slots.
		Item[] tMonsters = new Item[12];

		for (int i = 0; i < tMonsters.Length; i++)
		{
			tMonsters[i] = coScene.AddComponent<Item>();
		}

		for (int i = 0; i < 3; i++)
		{
			// Touches 0, 1 and 2 each grab a different monster, and none is in a slot yet, so the
			// stage count stays unchanged.
			tMonsters[i].Grab(i);
		}

		for (int i = 0; i < tMonsters.Length; i++)
		{
			tMonsters[i].PutInTheSlot();
			tMonsters[i].PutDown(i);
		}

		SongsManager coSongs = coScene.AddComponent<SongsManager>();

		for (int i = 0; i < 10; i++)
		{
			// i / 5 picks the stage and i % 5 picks the slot, so i = 0..4 gives SongLength_1_0 to
			// SongLength_1_4 and i = 5..9 gives SongLength_2_0 to SongLength_2_4, ten distinct
			// keys.
			coSongs.SaveSong(1 + i / 5, i % 5, 30.0f);
		}

		coScene.AddComponent<ScriptedSong>().EndLoop();

		for (int i = 0; i < 6; i++)
		{
			Console.WriteLine("JB_" + i + " completed: " + coGameCenter.IsAchievementCompleted("JB_" + i));
		}

		Dictionary<string, object> vData;

		PlayGameServices.signIn();
		IDCloudWrapperAndroid.CloudAvailable = true;
		IDCloudWrapperAndroid.CloudEnabled = true;
		IDCloudWrapperAndroid.SetIntForCloud("Level", 7);
		IDCloudWrapperAndroid.SetFloatForCloud("Volume", 0.5f);
		IDCloudWrapperAndroid.SetStringForCloud("Player", "Jelly");
		IDCloudWrapperAndroid.PrintKeysForCloud();
		IDCloudWrapperAndroid.Save();
		IDCloudWrapperAndroid.Load();
		IDCloudWrapperAndroid.ConsumeCloudData(out vData);
		PrintCloudData("Android", vData);

		IDCloudWrapperEditor.CloudEnabled = true;
		IDCloudWrapperEditor.SetIntForCloud("Level", 3);
		IDCloudWrapperEditor.SetFloatForCloud("Volume", 0.75f);
		IDCloudWrapperEditor.SetStringForCloud("Player", "Editor");
		IDCloudWrapperEditor.PrintKeysForCloud();
		IDCloudWrapperEditor.Save();
		IDCloudWrapperEditor.Load();
		IDCloudWrapperEditor.ConsumeCloudData(out vData);
		PrintCloudData("Editor", vData);
	}

	private static void PrintCloudData(string strWrapper, Dictionary<string, object> vData)
	{
		foreach (KeyValuePair<string, object> vElement in vData)
		{
			Console.WriteLine(strWrapper + " cloud gave back " + vElement.Key + " = " + vElement.Value);
		}
	}
}
