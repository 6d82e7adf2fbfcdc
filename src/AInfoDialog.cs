using UnityEngine;
using System.Collections.Generic;

public abstract class AInfoDialog : MonoBehaviour {
	private List<GameObject> not = new List<GameObject>();

	private static int dialogSemaphore = 0;
	
	public static bool DialogOpen {
		get {return dialogSemaphore > 0;}
	}
	
	/**
	 * This not for Start() or awake(); not guaranteed order. Used as dialog on/off function that manages open dialog count.
	 */
	public void Init() {
		// Each Init should be matched by one DialogIsFinished; the count is shared by every
		// dialog.
		dialogSemaphore++;
	}
	
	/***
	 * register a class for notification
	 */
	public void RegisterNotify(GameObject not)
	{
		this.not.Add(not);	
	}

	public void DialogIsFinished()
	{
		dialogSemaphore--;
		
		foreach(GameObject listener in not)
		{
			// Calls DialogFinished on each registered object, passing this dialog's GameObject.
			listener.SendMessage("DialogFinished", gameObject);	
		}	
	}

	public abstract void ShowDialog(string infoText);
}
