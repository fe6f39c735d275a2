/*
 * Wraps Unity's Social achievements API and keeps a local table of percent progress for each
 * achievement id. The singleton fills the table from the service in Awake and raises
 * EventAchievementInitialized for each entry. ReportAchievement writes 100 both to the service and
 * to the table, while IsAchievementCompleted only reads the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Front to the platform's achievement service (Game Center, Play Games) through Unity's Social
/// API; keeps the progress of each achievement that it loaded or reported.
/// </summary>
public class IDGameCenterWrapper : TSingleton<IDGameCenterWrapper>
{
	public delegate void AchievementInitializedHandler(string strAchievementID, float fValue);
	public static event AchievementInitializedHandler EventAchievementInitialized;

	private Dictionary<string, double> m_vAchievementsProgress = new Dictionary<string, double>();

	#region MonoBehaviour Functions
	protected override void Awake()
	{
		base.Awake();

		// A duplicate instance is destroyed inside base.Awake, so only the surviving instance
		// loads achievements.
		if (singleton == this)
		{
			Social.LoadAchievements(EvAchievementsLoaded);
		}
	}
	#endregion

	public bool IsAchievementCompleted(string strAchievementID)
	{
		double fProgress;

		// An id that was never loaded or reported counts as not completed.
		return (m_vAchievementsProgress.TryGetValue(strAchievementID, out fProgress) == true) && (fProgress >= 100.0);
	}

	public void ReportAchievement(string strAchievementID)
	{
		Social.ReportProgress(strAchievementID, 100.0, null);
		m_vAchievementsProgress[strAchievementID] = 100.0;
	}

	private void EvAchievementsLoaded(IAchievement[] tAchievements)
	{
		foreach (IAchievement cAchievement in tAchievements)
		{
			m_vAchievementsProgress[cAchievement.id] = cAchievement.percentCompleted;

			if (EventAchievementInitialized != null)
			{
				EventAchievementInitialized(cAchievement.id, (float)cAchievement.percentCompleted);
			}
		}
	}
}
