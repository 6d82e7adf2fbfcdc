/*
 * Holds static window state shared by UI scripts: a lock one window takes while open, an
 * otherIsOpen flag, and a count of windows needing a free cursor. Awake and each level load reset
 * all three.
 */
using UnityEngine;

public class WindowManager : MonoBehaviour {
	public static WindowManager singleton = null;
	
	private static bool locked = false;
	public static bool isLocked{
		get {
			return locked;
		}
		set {
			locked = value;
		}
	}
	public static bool otherIsOpen = false;
	
	private static int thingsNeedingCursors = 0;
	
	public void Awake()
	{
		singleton = this;
		isLocked = false;
		otherIsOpen = false;
		thingsNeedingCursors = 0;
	}
	
	public void OnLevelWasLoaded(int level)
	{
		ClearAll();
	}
	
	public static bool ShouldShowCursor()
	{
		return thingsNeedingCursors != 0;
	}
	
	public static void RelockCursor()
	{
		// The cursor locks again only when the last user releases it.
		thingsNeedingCursors--;
		Screen.lockCursor = thingsNeedingCursors == 0;
	}
	
	public static void UnlockCursor()
	{
		thingsNeedingCursors++;
		Screen.lockCursor = false;
	}
	
	public static void ClearAll()
	{
		isLocked = false;
		otherIsOpen = false;
		thingsNeedingCursors = 0;
	}
}
