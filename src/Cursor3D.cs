/*
 * Holds targeting state shared across the game. The static hoverCreature is set by PreyDetection,
 * and highlightedCreature by setTarget; GetActiveTarget prefers the highlighted one. Up to five
 * transforms can have their lock disabled. In the editor, two keypad keys deal damage to the
 * creature that owns the active action zone.
 */
using UnityEngine;

public class Cursor3D : MonoBehaviour
{
	public void SetPlayerWolf(GameObject go)
	{
		this.playerWolf = go;
	}

	/// <summary>
	/// A null tcheck matches any empty slot, so the method returns true while a slot is free.
	/// </summary>
	public bool IsLockDisabled(Transform tcheck)
	{
		foreach (Transform transform in this.disableLocksFor)
		{
			if (transform == tcheck)
			{
				return true;
			}
		}
		return false;
	}

	public void DisableLock(Transform specFor)
	{
		// Fills the first empty slot. The same transform added twice uses two slots, and a request
		// is dropped when all five slots are taken.
		for (int i = 0; i < this.disableLocksFor.Length; i++)
		{
			if (this.disableLocksFor[i] == null)
			{
				this.disableLocksFor[i] = specFor;
				break;
			}
		}
	}

	public void EnableLock(Transform enableFor)
	{
		// Clears every matching slot, so duplicates added by DisableLock are all removed.
		for (int i = 0; i < this.disableLocksFor.Length; i++)
		{
			if (this.disableLocksFor[i] == enableFor)
			{
				this.disableLocksFor[i] = null;
			}
		}
	}

	public void Awake()
	{
		// The first instance to wake keeps the singleton; later instances never replace it.
		if (!Cursor3D.singleton)
		{
			Cursor3D.singleton = this;
		}
	}

	public void Start()
	{
		// Static fields outlive scene loads, so a highlight from an earlier scene is cleared here.
		Cursor3D.highlightedCreature = null;
		this.missionManager = (GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM)) as MissionFSM);
	}

	public bool IsTrackingCreature()
	{
		// Returns false when there is no player wolf, and true when the cursor is anchored to any
		// other transform.
		return this.playerWolf && this.localToTransform != this.playerWolf.transform;
	}

	public void Update()
	{
		// The component is looked up lazily, once WolfWalker.singleton exists, and then cached.
		if (!this.pc && WolfWalker.singleton)
		{
			this.pc = WolfWalker.singleton.GetComponent<PlayerControlState>();
		}
		if (Application.isEditor)
		{
			if (Input.GetKeyDown("[.]") && Cursor3D.singleton.activeActionZone)
			{
				Cursor3D.singleton.activeActionZone.transform.root.GetComponent<Physiology>().Damage(500f);
			}
			else if (Input.GetKeyDown("[0]") && Cursor3D.singleton.activeActionZone)
			{
				Cursor3D.singleton.activeActionZone.transform.root.GetComponent<Physiology>().Damage(5f);
			}
		}
	}

	public static void setTarget(Physiology phys)
	{
		Cursor3D.highlightedCreature = phys;
	}

	public static Physiology GetActiveTarget()
	{
		// The highlighted creature wins. The hovered creature is the fallback, and the result is
		// null when neither is set.
		return (!Cursor3D.highlightedCreature) ? Cursor3D.hoverCreature : Cursor3D.highlightedCreature;
	}

	public Vector3 positionRelativeToWolf = Vector3.zero;

	public float interfaceMaxRange = 40f;

	public float maxTargetRange = 30f;

	public float arrowTiltRange = 15f;

	public float cursorScale = 0.5f;

	public float touchRadius = 1f;

	public float hoverPersistence = 1f;

	private float hoverPersistenceTimer = -500f;

	public Camera camObj;

	public AttackZone wolfAttackZone;

	public ActionZone activeActionZone;

	public float mouseMovedTime = 1f;

	public float activeAZTime = 1f;

	private Vector3 localPosition;

	public Transform localToTransform;

	public static Physiology hoverCreature;

	public static Physiology highlightedCreature = null;

	public float mouseMovedTimer;

	public float activeAZTimer;

	public static Vector3 wolfMovementTarget;

	private Transform[] disableLocksFor = new Transform[5];

	public static float speed;

	public float rigidityOnNoCursorMove = 5f;

	public float minCursorBubble = 2f;

	public float maxCursorBubble = 70f;

	private float playerSetDistance = 10f;

	public static Cursor3D singleton;

	public static GameObject autopilotTarget;

	private int disableLockCounter;

	public GameObject playerWolf;

	public MissionFSM missionManager;

	private PlayerControlState pc;

	private RaycastHit positionHit;

	private Vector3 terrainPoint;
}
