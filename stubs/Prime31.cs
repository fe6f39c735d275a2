// Stand-in for the Prime31 Play Games plug-in (Google Play Games sign-in and saved games), not the
// service: only the members that the game's scripts call. Saved snapshots are kept in memory for as
// long as the process runs, and every call answers at once through GPGManager's events. Json hands
// on to the Newtonsoft.Json package.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Prime31
{
    public enum GPGSnapshotConflictPolicy
    {
        MOST_RECENTLY_MODIFIED
    }

    /// <summary>
    /// A saved game as the service hands it back.
    /// </summary>
    public class GPGSnapshot
    {
        public bool hasDataAvailable;
        public byte[] snapshotData;
    }

    /// <summary>
    /// The plug-in's answers to the saved-games calls.
    /// </summary>
    public class GPGManager
    {
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;

        internal static void AnswerSave(bool bSucceeded)
        {
            if ((bSucceeded == true) && (saveSnapshotSucceededEvent != null))
            {
                saveSnapshotSucceededEvent();
            }
            else if ((bSucceeded == false) && (saveSnapshotFailedEvent != null))
            {
                saveSnapshotFailedEvent("Not signed in");
            }
        }

        internal static void AnswerLoad(GPGSnapshot cSnapshot)
        {
            if ((cSnapshot != null) && (loadSnapshotSucceededEvent != null))
            {
                loadSnapshotSucceededEvent(cSnapshot);
            }
            else if ((cSnapshot == null) && (loadSnapshotFailedEvent != null))
            {
                loadSnapshotFailedEvent("Not signed in");
            }
        }
    }

    /// <summary>
    /// Sign-in and saved games; both saved-games calls fail while signed out.
    /// </summary>
    public class PlayGameServices
    {
        private static bool m_bSignedIn = false;
        private static Dictionary<string, byte[]> m_vSnapshots = new Dictionary<string, byte[]>();

        public static void signIn()
        {
            m_bSignedIn = true;
        }

        public static void signOut()
        {
            m_bSignedIn = false;
        }

        public static bool isSignedIn()
        {
            return m_bSignedIn;
        }

        public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy)
        {
            if (m_bSignedIn == true)
            {
                m_vSnapshots[snapshotName] = data;
            }

            GPGManager.AnswerSave(m_bSignedIn);
        }

        public static void loadSnapshot(string snapshotName)
        {
            GPGSnapshot cSnapshot = null;

            if (m_bSignedIn == true)
            {
                cSnapshot = new GPGSnapshot();
                cSnapshot.hasDataAvailable = m_vSnapshots.TryGetValue(snapshotName, out cSnapshot.snapshotData);
            }

            GPGManager.AnswerLoad(cSnapshot);
        }
    }

    /// <summary>
    /// JSON text to and from objects.
    /// </summary>
    public class Json
    {
        public static string encode(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T decode<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
