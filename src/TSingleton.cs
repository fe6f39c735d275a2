using UnityEngine;

/// <summary>
/// MonoBehaviour that lives once: the first instance becomes the singleton, a second one is
/// destroyed in its Awake.
/// </summary>
public class TSingleton<T> : MonoBehaviour where T : TSingleton<T>
{
	public static T singleton = null;

	#region MonoBehaviour Functions
	protected virtual void Awake()
	{
		if (singleton == null)
		{
			singleton = (T)this;
		}
		else if (singleton != this)
		{
			Destroy(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
	#endregion
}
