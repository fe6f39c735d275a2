/// <summary>
/// Counts the monsters that stand in stage slots.
/// </summary>
public class MonsterManager : TSingleton<MonsterManager>
{
	private int m_nMonstersOnStage = 0;

	public int NumMonstersOnStage { get { return m_nMonstersOnStage; } }

	public void AddMonsterOnStage()
	{
		m_nMonstersOnStage++;
	}

	public void RemoveMonsterFromStage()
	{
		m_nMonstersOnStage--;
	}
}
