/*
 * Shares one OnGUI among many callers. The static SetGuiEnabled adds or removes delegates on the
 * scene's single instance, which is found lazily and cached. The component is enabled only while
 * at least one callback is registered.
 */
using UnityEngine;  

public class InGameGuiHub : MonoBehaviour
{
	public delegate void DrawGuiDelegate();
	private DrawGuiDelegate drawGuiCallback;
		
	private static InGameGuiHub main;
	
	private static InGameGuiHub Main
	{
		get
		{
			if (main == null)
			{
				main = GameObject.FindObjectOfType<InGameGuiHub>();
			}

			return main;
		}
	}
	
	public void OnDisable()
	{
		// Clearing the cache makes the next access to Main search the scene again.
		main = null;
	}
	
	public void Awake()
 	{
		if(drawGuiCallback == null)
		{
			enabled = false; 	
		}
	}
	
	public static void SetGuiEnabled(DrawGuiDelegate callback, bool enabled)
	{
		if(enabled)
		{
			Main.drawGuiCallback += callback;
			Main.enabled = true;
		}
		else
		{
			Main.drawGuiCallback -= callback;
			
			// Removing the last handler leaves the multicast delegate null, which disables the
			// component.
			if(Main.drawGuiCallback == null)
			{
				Main.enabled = false;
			}
		}
	}
	
	public void OnGUI()
	{
		if (drawGuiCallback != null)
		{
			drawGuiCallback();
		}
	}
}
