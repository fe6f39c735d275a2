// Stand-in for the Unity engine (UnityEngine), not a rebuild of it: only the members that the
// game's scripts call, so that they build and run on .NET. There is no scene, frame or rendering;
// PlayerPrefs and the Social achievements service are kept in memory for as long as the process runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>
	/// Base of the engine's objects; Destroy sends OnDestroy to a component at once.
	/// </summary>
	public class Object
	{
		internal bool m_bDestroyed = false;

		public static void Destroy(Object cObject)
		{
			if ((cObject != null) && (cObject.m_bDestroyed == false))
			{
				cObject.m_bDestroyed = true;
				Send(cObject, "OnDestroy");
			}
		}

		/// <summary>
		/// Calls a lifecycle method, which scripts declare private or protected, as the engine does.
		/// </summary>
		internal static void Send(Object cObject, string strMethod)
		{
			MethodInfo cMethod = cObject.GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

			if (cMethod != null)
			{
				cMethod.Invoke(cObject, null);
			}
		}
	}

	/// <summary>
	/// Base of the game's scripts.
	/// </summary>
	public class MonoBehaviour : Object
	{
	}

	/// <summary>
	/// Holds components; adding one sends it Awake, then Start unless it was destroyed in Awake.
	/// </summary>
	public class GameObject : Object
	{
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T coComponent = new T();
			Send(coComponent, "Awake");

			if (coComponent.m_bDestroyed == false)
			{
				Send(coComponent, "Start");
			}

			return coComponent;
		}
	}

	/// <summary>
	/// Stored settings, kept in memory.
	/// </summary>
	public class PlayerPrefs
	{
		private static Dictionary<string, int> m_vInts = new Dictionary<string, int>();
		private static Dictionary<string, float> m_vFloats = new Dictionary<string, float>();

		public static int GetInt(string strKey, int nDefaultValue)
		{
			int nValue;
			return (m_vInts.TryGetValue(strKey, out nValue) == true) ? nValue : nDefaultValue;
		}

		public static void SetInt(string strKey, int nValue)
		{
			m_vInts[strKey] = nValue;
		}

		public static float GetFloat(string strKey, float fDefaultValue)
		{
			float fValue;
			return (m_vFloats.TryGetValue(strKey, out fValue) == true) ? fValue : fDefaultValue;
		}

		public static void SetFloat(string strKey, float fValue)
		{
			m_vFloats[strKey] = fValue;
		}

		public static void DeleteAll()
		{
			m_vInts.Clear();
			m_vFloats.Clear();
		}
	}

	/// <summary>
	/// The engine's log, written to the console.
	/// </summary>
	public class Debug
	{
		public static void Log(object cMessage)
		{
			Console.WriteLine(cMessage);
		}

		public static void LogError(object cMessage)
		{
			Console.Error.WriteLine(cMessage);
		}
	}

	/// <summary>
	/// The running application.
	/// </summary>
	public class Application
	{
		/// <summary>
		/// A folder in this machine's temp directory, made when asked for.
		/// </summary>
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "UnityPersistentData")).FullName; }
		}
	}

	/// <summary>
	/// The platform's achievements service: the progress reported for each achievement.
	/// </summary>
	public class Social
	{
		private static Dictionary<string, double> m_vProgress = new Dictionary<string, double>();

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> vAchievements = new List<IAchievement>();

			foreach (KeyValuePair<string, double> vElement in m_vProgress)
			{
				vAchievements.Add(new Achievement(vElement.Key, vElement.Value));
			}

			callback(vAchievements.ToArray());
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			m_vProgress[achievementID] = progress;

			if (callback != null)
			{
				callback(true);
			}
		}

		/// <summary>
		/// For tests: forgets every reported achievement.
		/// </summary>
		public static void ResetAllAchievements()
		{
			m_vProgress.Clear();
		}

		private class Achievement : IAchievement
		{
			public Achievement(string strID, double fPercentCompleted)
			{
				id = strID;
				percentCompleted = fPercentCompleted;
			}

			public string id { get; set; }
			public double percentCompleted { get; set; }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// An achievement as the service hands it back.
	/// </summary>
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
	}
}
