/*
 * Turns mouse or touch drags inside registered screen areas into scroll offsets, with ten
 * independent slots chosen by index. SetScrollViewRect stores a slot's area in GUI coordinates.
 * UpdateMobileScrolling, called on every GUI pass, starts a drag when the button is pressed inside
 * that area. It then subtracts the pointer's movement from the scroll position until the button is
 * released. Reset ends every drag at once.
 */
using System;
using UnityEngine;

public static class MobileScrolling
{
    private static Rect[] touchAreas = new Rect[10];
    private static bool[] scrollingStates = new bool[10];
    private static Vector3[] previousMouseGUIPositions = new Vector3[10];
    private const int scrollbarPixels = 20;

    public static void Reset()
    {
        for (int i = 0; i < touchAreas.Length; i++)
        {
            scrollingStates[i] = false;
        }
    }

    public static void SetScrollViewRect(Rect scrollViewRectInWindow, Rect windowRect, int index=0)
    {
        if (scrollViewRectInWindow.width > 1f)
        {
            // The width leaves out scrollbarPixels on the right so that grabbing the scrollbar
            // does not start a drag. For example, x 10 in a window at x 100 with width 300 gives
            // an area at x 110 that is 280 wide.
            touchAreas[index] = new Rect(scrollViewRectInWindow.x + windowRect.x, scrollViewRectInWindow.y + windowRect.y, scrollViewRectInWindow.width - scrollbarPixels, scrollViewRectInWindow.height);
        }
    }

    public static Vector3 UpdateMobileScrolling(Vector3 scrollPosition, Rect touchAreaWithinWindow, int index=0)
    {
        return UpdateMobileScrolling(scrollPosition, index);
    }

    public static Vector3 UpdateMobileScrolling(Vector3 scrollPosition, int index=0)
    {
        var mousePosition = GUIScaleManager.ScreenToGUIPoint(Input.mousePosition);
		if (Input.GetMouseButtonDown(0) && touchAreas[index].Contains(mousePosition))
        {
            scrollingStates[index] = true;
            previousMouseGUIPositions[index] = mousePosition;
        }
		// A release anywhere, inside the area or not, ends the drag for this slot.
		if (!Input.GetMouseButton(0))
        {
            scrollingStates[index] = false;
        }
        if (scrollingStates[index])
        {
            var mouseDelta = mousePosition - previousMouseGUIPositions[index];
            previousMouseGUIPositions[index] = mousePosition;
            // Subtracting the delta makes the content follow the pointer: dragging down 15 pixels
            // lowers the scroll y by 15.
            return scrollPosition - mouseDelta;
        } else
        {
            return scrollPosition;
        }
    }
}
