using UnityEngine;

/// <summary>
/// Unlocks the crystals and tells the game that they are available.
/// </summary>
public class CrystalsManager : MonoBehaviour
{
	public delegate void ShowCrystalsAvailableHandler();
	public static event ShowCrystalsAvailableHandler EventShowCrystalsAvailable;

	/// <summary>
	/// Stores the unlock, so that what starts later still sees it, then raises the event.
	/// </summary>
	public void UnlockCrystals()
	{
		PlayerPrefs.SetInt("CrystalsEnabled", 1);

		if (EventShowCrystalsAvailable != null)
		{
			EventShowCrystalsAvailable();
		}
	}
}
