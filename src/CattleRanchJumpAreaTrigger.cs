using UnityEngine;

public class CattleRanchJumpAreaTrigger : MonoBehaviour
{
	private SimpleWolfController wolf;

	public void Awake()
	{
		wolf = FindObjectOfType<SimpleWolfController>();
	}

	/// <summary>
	/// Any collider entering notifies the single wolf found at Awake.
	/// </summary>
	public void OnTriggerEnter(Collider triggeredBy)
	{
		if ((bool)triggeredBy.gameObject && (bool)wolf.gameObject)
		{
			wolf.JumpAreaEntered();
		}
	}

	public void OnTriggerExit(Collider triggeredBy)
	{
		if ((bool)triggeredBy.gameObject && (bool)wolf.gameObject)
		{
			wolf.JumpAreaExited();
		}
	}
}
