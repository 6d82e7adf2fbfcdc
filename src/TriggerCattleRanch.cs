/*
 * Starts the cattle ranch through Ep2MissionManager when a Player-tagged collider enters while
 * triggerable. IgnoreNextEntrance skips one start. That skip is cleared by any triggerable player
 * entry and by any player exit.
 */
using UnityEngine;

public class TriggerCattleRanch : MonoBehaviour
{
	public void SetTriggerable(bool triggerable)
	{
		this.triggerable = triggerable;
	}

	public void IgnoreNextEntrance()
	{
		this.ignoreNextEntrance = true;
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (this.triggerable && coll.tag == "Player")
		{
			if (!this.ignoreNextEntrance)
			{
				Ep2MissionManager.StartCattleRanch();
			}
			this.ignoreNextEntrance = false;
		}
	}

	public void OnTriggerExit(Collider coll)
	{
		if (coll.tag == "Player")
		{
			this.ignoreNextEntrance = false;
		}
	}

	private bool triggerable;

	private bool ignoreNextEntrance;
}
