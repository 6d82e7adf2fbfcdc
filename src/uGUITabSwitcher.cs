using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps one screen active per toggle; screens[i] belongs to toggles[i].
/// </summary>
public class uGUITabSwitcher : MonoBehaviour 
{
	public Toggle[] toggles;
	public GameObject[] screens;
	public int defaultTab;
	public delegate void TabSwitchDelegate( int newTab );
	public event TabSwitchDelegate tabSwitched;
	
	public void Awake()
	{
		for ( int i = 0; i < toggles.Length; i++ )
		{
			int index = i;	//	because if we pass along "i" in the closure, it will always evaluate to 2, because the lamda is not executed until the input event, and by then "i" will have been incremented over and over until it reached its end (2).
			toggles[i].onValueChanged.AddListener( ( bool toggledOn ) => { 	TabToggled( toggledOn, index ); } );
		}
    }
	
	/// <summary>
	/// Listeners hear the index even when a toggle turns off; a toggle turning off hides every
	/// screen.
	/// </summary>
	void TabToggled( bool toggledOn, int index )
	{
		if ( tabSwitched != null )
			tabSwitched( index );
		
		for ( int i = 0; i < screens.Length; i++ )
		{
			screens[i].SetActive( toggledOn && i == index );
		}
	}
	
	/// <summary>
	/// Sets the toggle and applies the screens directly, so the screens update even if the toggle
	/// was already on.
	/// </summary>
	public void Force( int index )
	{
		toggles[index].isOn = true;
		TabToggled( true, index ); 
	}
	
	public void Reset()
	{
		Force( defaultTab );
	}
}
