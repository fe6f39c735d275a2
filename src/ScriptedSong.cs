using UnityEngine;

/// <summary>
/// The song that the game plays by script; tells when its loop ends.
/// </summary>
public class ScriptedSong : MonoBehaviour
{
	public delegate void LoopEndedHandler();
	public static event LoopEndedHandler EventLoopEnded;

	public void EndLoop()
	{
		if (EventLoopEnded != null)
		{
			EventLoopEnded();
		}
	}
}
