// Stand-in for the SteamManager sample component of Steamworks.NET: the local Steam client starts when it wakes,
// and its Update runs the client's callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;

	public static bool Initialized
	{
		get { return instance != null; }
	}

	void Awake()
	{
		// One client for the whole run: a second manager (a reloaded scene) goes away.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		SteamClient.RunCallbacks();
	}
}
