/*
 * Holds per-level values behind static accessors that all read the most recently awakened
 * LevelData; calling any of them before an Awake has run dereferences a null singleton and throws.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
	public static LevelData singleton;
	bool grayscaleCapable = false;
	public Transform cameras;
	bool localWolfExists = false;

	public void Awake()
	{
		singleton = this;
	}

	public static bool getGrayscaleCapable()
	{
		return singleton.grayscaleCapable;
	}

	public static void SetGrayscaleCapable(bool flag)
	{
		singleton.grayscaleCapable = flag;
	}

	public static Transform getCameras()
	{
		return singleton.cameras;
	}

	public static void SetLocalWolfStatus(bool flag)
	{
		singleton.localWolfExists = flag;
	}

	public static bool getLocalWolfStatus()
	{
		return singleton.localWolfExists;
	}
}
