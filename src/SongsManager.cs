using UnityEngine;

/// <summary>
/// Saves the player's songs, one a slot on each stage.
/// </summary>
public class SongsManager : MonoBehaviour
{
	public delegate void SaveSongSucceedHandler(int nStageID, int nSlot, float fDuration);
	public static event SaveSongSucceedHandler EventSaveSongSucceed;

	/// <summary>
	/// Stores the song's length as "SongLength_&lt;stage&gt;_&lt;slot&gt;", then raises the event.
	/// </summary>
	public void SaveSong(int nStageID, int nSlot, float fDuration)
	{
		PlayerPrefs.SetFloat("SongLength_" + nStageID + "_" + nSlot, fDuration);

		if (EventSaveSongSucceed != null)
		{
			EventSaveSongSucceed(nStageID, nSlot, fDuration);
		}
	}
}
