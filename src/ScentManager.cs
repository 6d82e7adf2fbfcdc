using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the pieces of scent trail that creatures lay: trigger capsules on the scent layer, each
/// carrying a ScentInfo, which the scent camera's ray finds. A piece older than scentLifetime is
/// reused for the next one, and at most maxScents exist, the oldest being reused first. The scent
/// pieces and the trails' particles show only while the scent camera is on.
/// </summary>
public static class ScentManager
{
	public static float scentLifetime = 300f;
	public static int maxScents = 500;

	static readonly List<ScentInfo> scents = new List<ScentInfo>();
	static readonly List<ParticleRenderer> trailRenderers = new List<ParticleRenderer>();
	static bool scentsActive;

	/// <summary>
	/// Called when a scene starts: the pieces of the last scene went with it.
	/// </summary>
	public static void Init()
	{
		scents.Clear();
		trailRenderers.Clear();
		scentsActive = false;
	}

	/// <summary>
	/// Shows or hides every piece that is still fresh, and the trails' particles.
	/// </summary>
	public static void SetScentsActive(bool active)
	{
		scentsActive = active;
		scents.RemoveAll(s => s == null);
		trailRenderers.RemoveAll(r => r == null);
		foreach (ScentInfo scent in scents)
		{
			scent.gameObject.SetActive(active && !Expired(scent));
		}
		foreach (ParticleRenderer trail in trailRenderers)
		{
			trail.enabled = active;
		}
	}

	/// <summary>
	/// Lays one piece of trail: a capsule of the given length and radius at position, lying along
	/// the source's heading, under parent.
	/// </summary>
	public static ScentInfo GetScentObject(CreatureFSM owner, Vector3 position, string name, Transform source, Transform parent, float length, float radius, string description, float timestamp, ParticleRenderer renderer)
	{
		ScentInfo scent = FreeScent();
		if (scent == null)
		{
			GameObject piece = new GameObject(name);
			CapsuleCollider capsule = piece.AddComponent<CapsuleCollider>();
			capsule.isTrigger = true;
			capsule.direction = 2;
			scent = piece.AddComponent<ScentInfo>();
			scents.Add(scent);
		}

		GameObject go = scent.gameObject;
		go.name = name;
		go.layer = Layers.scent;
		go.transform.parent = parent;
		go.transform.position = position;
		go.transform.rotation = source.rotation;
		CapsuleCollider collider = go.GetComponent<CapsuleCollider>();
		collider.height = length;
		collider.radius = radius;

		scent.owner = owner;
		scent.description = description;
		scent.timestamp = timestamp;
		go.SetActive(scentsActive);

		if (renderer != null && !trailRenderers.Contains(renderer))
		{
			trailRenderers.Add(renderer);
			renderer.enabled = scentsActive;
		}
		return scent;
	}

	static bool Expired(ScentInfo scent)
	{
		return Time.time - scent.timestamp > scentLifetime;
	}

	// An expired piece, else the oldest when there are maxScents; null when a new one may be made.
	static ScentInfo FreeScent()
	{
		scents.RemoveAll(s => s == null);
		ScentInfo oldest = null;
		foreach (ScentInfo scent in scents)
		{
			if (Expired(scent))
			{
				return scent;
			}
			if (oldest == null || scent.timestamp < oldest.timestamp)
			{
				oldest = scent;
			}
		}
		return scents.Count >= maxScents ? oldest : null;
	}
}
