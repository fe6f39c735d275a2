using UnityEngine;

/// <summary>
/// A monster: a touch grabs it and lets it go, and it can go into a stage slot.
/// </summary>
public class Item : MonoBehaviour
{
	public delegate void TouchHandler(int nTouchID);
	public delegate void MonsterInTheSlotHandler(Item coMonster);

	public static event TouchHandler EventGrabbed;
	public static event TouchHandler EventPutDown;
	public static event MonsterInTheSlotHandler EventMonsterInTheSlot;

	private bool m_bInTheSlot = false;

	/// <summary>
	/// A monster grabbed out of its stage slot no longer counts on stage.
	/// </summary>
	public void Grab(int nTouchID)
	{
		if (m_bInTheSlot == true)
		{
			m_bInTheSlot = false;
			MonsterManager.singleton.RemoveMonsterFromStage();
		}

		if (EventGrabbed != null)
		{
			EventGrabbed(nTouchID);
		}
	}

	public void PutDown(int nTouchID)
	{
		if (EventPutDown != null)
		{
			EventPutDown(nTouchID);
		}
	}

	public void PutInTheSlot()
	{
		if (m_bInTheSlot == false)
		{
			m_bInTheSlot = true;
			MonsterManager.singleton.AddMonsterOnStage();
		}

		if (EventMonsterInTheSlot != null)
		{
			EventMonsterInTheSlot(this);
		}
	}
}
