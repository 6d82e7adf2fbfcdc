/*
 * Picks the NPC creature the player's wolf is hovering over, using a trigger volume childed to the
 * WolfWalker. While no lock is held, the nearest NPCCreatures collider becomes
 * Cursor3D.hoverCreature, together with its closest action zone. A timer of timeoutDelay seconds
 * is refreshed while the tracked collider stays inside and is the lock target. When it expires,
 * Timeout clears the track, or restarts the timer if a lock is held. With networking on, only the
 * owned view reacts.
 */
using UnityEngine;

public class PreyDetection : MonoBehaviour
{
	public void Start()
	{
		this.ww = base.transform.parent.GetComponent<WolfWalker>();
		this.pc = this.ww.GetComponent<PlayerControlState>();
	}

	public void Update()
	{
		// The volume's world rotation is copied from the wolf every frame.
		base.transform.rotation = this.ww.transform.rotation;
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f && this.lastTracked != null)
		{
			this.Timeout();
		}
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (GlobalState.DoNetworking && !this.ww.photonView.isMine)
		{
			return;
		}
		if (this.lastTracked == coll.transform)
		{
			this.timer = this.timeoutDelay;
		}
		// The tracked creature is replaced only by a closer one. For example, if the tracked
		// creature is 8 units away, a newcomer at 5 units takes over and one at 10 units does not.
		if (this.lastTracked != coll.transform && coll.gameObject.layer == LayerMask.NameToLayer("NPCCreatures") && !this.pc.HasLock() && (!this.lastTracked || (coll.transform.position - base.transform.parent.position).magnitude < (this.lastTracked.position - base.transform.parent.position).magnitude))
		{
			Cursor3D.hoverCreature = coll.transform.root.gameObject.GetComponent<Physiology>();
			Cursor3D.singleton.activeActionZone = this.ww.GetClosestActionZone(coll.transform.root);
			this.lastTracked = coll.transform;
			this.timer = this.timeoutDelay;
		}
	}

	public void OnTriggerStay(Collider coll)
	{
		if (GlobalState.DoNetworking && !this.ww.photonView.isMine)
		{
			return;
		}
		if (this.lastTracked == coll.transform && this.pc.GetLockTarget() == coll.transform)
		{
			this.timer = this.timeoutDelay;
			Cursor3D.hoverCreature = coll.transform.root.gameObject.GetComponent<Physiology>();
			Cursor3D.singleton.activeActionZone = this.ww.GetClosestActionZone(coll.transform.root);
		}
	}

	public void OnTriggerExit(Collider coll)
	{
		if (GlobalState.DoNetworking && !this.ww.photonView.isMine)
		{
			return;
		}
	}

	public void ResetTrack()
	{
		Cursor3D.hoverCreature = null;
		Cursor3D.singleton.activeActionZone = null;
		this.lastTracked = null;
	}

	public void Timeout()
	{
		if (!this.pc.HasLock())
		{
			this.ResetTrack();
		}
		else
		{
			this.timer = this.timeoutDelay;
		}
	}

	private WolfWalker ww;

	private Transform lastTracked;

	private PlayerControlState pc;

	private float timer;

	public float timeoutDelay = 2f;
}
