/*
 * Drives an on-screen 2D cursor from mouse X and the horizontal key axis and shows an action-zone
 * icon on it. The shared static position is kept in screen pixels and copied to the transform in
 * viewport space. Update moves the cursor while Cursor3D reports recent movement. Otherwise it
 * snaps the cursor to the active action zone or resets it. LateUpdate decides whether the icon
 * texture is visible.
 */
using UnityEngine;



public class Cursor2D : MonoBehaviour
{
	/// <summary>
	/// Screen-pixel position shared by all users; z starts at 5.
	/// </summary>
	public static Vector3 position;
	public float edgeBorderWidth = 16.0f;
	public float movementSpeed = 10.0f;
	public float movementDetectionThreshold = 0.2f;
	public float breakActionZoneForce = 3.0f;
	public float breakLockTurnSpeedMobile = 0.5f;
	public float breakLockTurnSpeedStandalone;
	
	public Vector3 mouseMove = Vector3.zero;
	
	public GUITexture cursor;
	public static Cursor2D singleton;
	
	PlayerControlState pc;
	
	private bool cameraOrbiting = false;
	
	[HideInInspector]
	public bool pauseKeyInput = false;
	
	float horizontal = 0, lastHorizontal = 0;
	
	public float maxKeyForce = 0.5f;
	
	
	// Use this for initialization
	public void Start()
	{
		position = new Vector3( Screen.width / 2, Screen.height / 2, 5 );
		singleton = this;
	}
	
	public void SetCameraOrbiting( bool orbit )
	{
		cameraOrbiting = orbit;
	}

	public void ResetPC( PlayerControlState pc )
	{
		this.pc = pc;
	}
	
	// Update is called once per frame
	public void Update()
	{
		// The player control state is fetched lazily because the wolf may not exist yet when Start
		// runs.
		if( pc == null && WolfWalker.singleton != null)
			pc = WolfWalker.singleton.GetComponent<PlayerControlState>();
		
		
		// While windows need the normal cursor, the 2D cursor is hidden and not moved.
		if( !WindowManager.ShouldShowCursor() )
		{
			float horizontal;
			if( pauseKeyInput )
			{
				horizontal = 0;
			}
			else
			{
				horizontal = Input.GetAxis("Horizontal");
			}
			
			// Caps key input while it moves away from zero; with maxKeyForce 0.5, an axis of 0.8
			// becomes 0.5.
			if( (horizontal < 0.0f && horizontal < lastHorizontal) ||
				(horizontal > 0.0f && horizontal > lastHorizontal) )
			{
				horizontal = Mathf.Clamp( horizontal, -maxKeyForce, maxKeyForce );
			}
			
			lastHorizontal = horizontal;
			
			mouseMove = new Vector3( Input.GetAxis("Mouse X"), 0, 0 ) + new Vector3(horizontal, 0, 0);
			
			// Inside an action zone, a larger push (breakActionZoneForce) is needed to count as
			// movement, and it also clears the autopilot target.
			if( Cursor3D.singleton.activeActionZone )
			{
				if( mouseMove.magnitude >= breakActionZoneForce )
				{
					Cursor3D.singleton.mouseMovedTimer = Time.time;
					Cursor3D.autopilotTarget = null;
				}
			}
			else
			{
				if( mouseMove.magnitude >= movementDetectionThreshold )
				{
					Cursor3D.singleton.mouseMovedTimer = Time.time;	
				}
			}
			
			
			//Are we moving with the mouse?
			if( Time.time < Cursor3D.singleton.mouseMovedTimer + Cursor3D.singleton.mouseMovedTime )
			{
				position += mouseMove * movementSpeed;
			}
			else
			{
				if( Cursor3D.singleton.activeActionZone )
				{
					position = Camera.main.WorldToScreenPoint( Cursor3D.singleton.activeActionZone.transform.position );	
				}
				else
				{
					position = Vector3.zero;	
				}
			
			
				// When the icon is hidden, the position is pushed to at least 5 units from the
				// wolf's transform position.
				if( !cursor.enabled && WolfWalker.singleton )
				{
					Vector3 dirFromWolf = position - WolfWalker.singleton.transform.position;
					if( dirFromWolf.magnitude < 5.0f )
					{
						position = WolfWalker.singleton.transform.position + dirFromWolf.normalized * 5.0f;	
					}
				}
			}
			
			// Keeps the cursor inside the border; with width 1024 and border 16, x stays in 16 to
			// 1008.
			position.x = Mathf.Clamp( position.x, edgeBorderWidth, Screen.width - edgeBorderWidth );
			position.y = Mathf.Clamp( position.y, edgeBorderWidth, Screen.height - edgeBorderWidth );
			
			transform.position = Camera.main.ScreenToViewportPoint( position );
		}

		else
		{
			cursor.enabled = false;
		}
		
		
		
		
		
		// The comma key toggles the system cursor lock.
		if( Input.GetKeyDown(KeyCode.Comma) )
		{
			Screen.lockCursor = !Screen.lockCursor;
		}
	}
	
	
	public void LateUpdate()
	{
		if( cursor )
		{
			
			// The icon shows only for an active zone while the player holds a lock and no window
			// needs the cursor.
			if( Cursor3D.singleton.activeActionZone != null && Cursor3D.singleton.activeActionZone.Active && pc != null && pc.HasLock() && !WindowManager.ShouldShowCursor() )
			{
				cursor.enabled = true;
				cursor.texture = Cursor3D.singleton.activeActionZone.getIcon();
			}
			else
			{
				cursor.enabled = false;	
			}
		}
	}
}
