using UnityEngine;

/// <summary>
/// Dialog audio; unlocks the moonwalk.
/// </summary>
public class DialogAudioFilters : MonoBehaviour
{
	public delegate void MoonwalkUnlockedHandler();
	public static event MoonwalkUnlockedHandler EventMoonwalkUnlocked;

	/// <summary>
	/// Stores the unlock, so that what starts later still sees it, then raises the event.
	/// </summary>
	public void UnlockMoonwalk()
	{
		PlayerPrefs.SetInt("MoonwalkEnabled", 1);

		if (EventMoonwalkUnlocked != null)
		{
			EventMoonwalkUnlocked();
		}
	}
}
