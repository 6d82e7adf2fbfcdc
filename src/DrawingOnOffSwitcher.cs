using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RendererGroup
{
	/// <summary>
	/// Names to match exactly; an empty string matches every object.
	/// </summary>
	public string[] rootNameParts;

	/// <summary>
	/// When true, the match uses the name of the object's root transform instead of the object's
	/// own name.
	/// </summary>
	public bool lookInRoot;

	public List<Renderer> renderers;

	public List<Terrain> terrains;

	public List<Camera> cameras;
}

public class DrawingOnOffSwitcher : MonoBehaviour
{
	public RendererGroup[] rendererGroups;

	public int touchAreaHeight;

	public bool switchCameraClearFlags;

	/// <summary>
	/// One toggle state per group, all starting false, so the first tap on a group enables its
	/// members and the second disables them.
	/// </summary>
	private bool[] groupStates;

	public void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		groupStates = new bool[rendererGroups.Length];
	}

	private bool FitsOneRootName(RendererGroup rendererGroup, string objectName, string rootName)
	{
		string nameToCheck = ((!rendererGroup.lookInRoot) ? objectName : rootName);
		string[] rootNameParts = rendererGroup.rootNameParts;
		foreach (string rootNamePart in rootNameParts)
		{
			if (rootNamePart == string.Empty || nameToCheck == rootNamePart)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Groups claim objects in array order, and a claimed object leaves the pool, so each object
	/// lands in at most the first matching group; a group with an empty name part takes whatever
	/// earlier groups left. Only enabled objects on active game objects are collected, so anything
	/// switched off before a rebuild drops out of every group.
	/// </summary>
	private void RegenerateGroups()
	{
		Object[] foundRenderers = Object.FindObjectsOfType(typeof(Renderer));
		Object[] foundTerrains = Object.FindObjectsOfType(typeof(Terrain));
		Object[] foundCameras = Object.FindObjectsOfType(typeof(Camera));
		List<Object> remainingRenderers = new List<Object>(foundRenderers);
		List<Object> remainingTerrains = new List<Object>(foundTerrains);
		List<Object> remainingCameras = new List<Object>(foundCameras);
		foreach (RendererGroup rendererGroup in rendererGroups)
		{
			if (rendererGroup.renderers == null)
			{
				rendererGroup.renderers = new List<Renderer>();
			}
			if (rendererGroup.terrains == null)
			{
				rendererGroup.terrains = new List<Terrain>();
			}
			if (rendererGroup.cameras == null)
			{
				rendererGroup.cameras = new List<Camera>();
			}
			rendererGroup.renderers.Clear();
			rendererGroup.terrains.Clear();
			rendererGroup.cameras.Clear();
			for (int j = 0; j < remainingRenderers.Count; j++)
			{
				Renderer renderer = remainingRenderers[j] as Renderer;
				if (renderer.enabled && renderer.gameObject.activeInHierarchy && FitsOneRootName(rendererGroup, renderer.name, renderer.transform.root.name))
				{
					rendererGroup.renderers.Add(renderer);
					remainingRenderers.RemoveAt(j);
					// Stepping back keeps the loop on the element that slid into the removed slot.
					j--;
				}
			}
			for (int k = 0; k < remainingTerrains.Count; k++)
			{
				Terrain terrain = remainingTerrains[k] as Terrain;
				if (terrain.enabled && terrain.gameObject.activeInHierarchy && FitsOneRootName(rendererGroup, terrain.name, terrain.transform.root.name))
				{
					rendererGroup.terrains.Add(terrain);
					remainingTerrains.RemoveAt(k);
					k--;
				}
			}
			for (int l = 0; l < remainingCameras.Count; l++)
			{
				Camera camera = remainingCameras[l] as Camera;
				if (camera.enabled && camera.gameObject.activeInHierarchy && FitsOneRootName(rendererGroup, camera.name, camera.transform.root.name))
				{
					rendererGroup.cameras.Add(camera);
					remainingCameras.RemoveAt(l);
					l--;
				}
			}
		}
	}

	public void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// Mouse y is measured from the bottom of the screen, so this test selects the top
			// strip.
			if (Input.mousePosition.y >= (float)(Screen.height - touchAreaHeight))
			{
				// With a 1000 px wide screen and 4 groups, each column is 250 px wide, so a click
				// at x = 600 picks group 2.
				int groupWidth = Screen.width / rendererGroups.Length;
				int groupIndex = (int)Input.mousePosition.x / groupWidth;
				if (groupIndex < 0 || groupIndex >= rendererGroups.Length)
				{
					return;
				}
				groupStates[groupIndex] = !groupStates[groupIndex];
				RendererGroup rendererGroup = rendererGroups[groupIndex];
				foreach (Renderer renderer in rendererGroup.renderers)
				{
					if (renderer != null)
					{
						renderer.enabled = groupStates[groupIndex];
					}
				}
				foreach (Terrain terrain in rendererGroup.terrains)
				{
					if (terrain != null)
					{
						terrain.enabled = groupStates[groupIndex];
					}
				}
				foreach (Camera camera in rendererGroup.cameras)
				{
					if (camera != null)
					{
						if (switchCameraClearFlags)
						{
							// With clear-flag switching on, cameras stay enabled and only swap
							// between skybox and solid-colour clearing.
							camera.clearFlags = ((!groupStates[groupIndex]) ? CameraClearFlags.SolidColor : CameraClearFlags.Skybox);
						}
						else
						{
							camera.enabled = groupStates[groupIndex];
						}
					}
				}
			}
			else if (Input.mousePosition.y >= (float)(Screen.height - touchAreaHeight * 2))
			{
				RegenerateGroups();
			}
		}
	}
}
