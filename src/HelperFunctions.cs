using System.Collections.Generic;
using System.Net.Mail;
using UnityEngine;

/// <summary>
/// Geometry on the ground plane (the "Flat" functions ignore y), weighted picks, debug markers and
/// e-mail.
/// </summary>
public static class HelperFunctions
{
	/// <summary>
	/// The mail server that SendEmail uses, and the sender it gives.
	/// </summary>
	public static string smtpHost = "localhost";
	public static int smtpPort = 25;
	public static string emailFrom = "game@localhost";

	public static Vector3 Flatten(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static float FlatDistance(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(Flatten(a), Flatten(b));
	}

	/// <summary>
	/// The unsigned angle between two directions seen from above, in degrees.
	/// </summary>
	public static float FlatAngle(Vector3 from, Vector3 to)
	{
		return Vector3.Angle(Flatten(from), Flatten(to));
	}

	/// <summary>
	/// As FlatAngle, but positive when "to" lies clockwise of "from" seen from above (a right turn)
	/// and negative for a left turn.
	/// </summary>
	public static float FlatSignedAngle(Vector3 from, Vector3 to)
	{
		float cross = from.z * to.x - from.x * to.z;
		float dot = from.x * to.x + from.z * to.z;
		return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The distance of a point from an endless line, seen from above.
	/// </summary>
	public static float FlatPointDistanceFromLine(Vector3 point, Vector3 linePoint, Vector3 lineDirection)
	{
		Vector3 direction = Flatten(lineDirection).normalized;
		Vector3 toPoint = Flatten(point - linePoint);
		return (toPoint - direction * Vector3.Dot(toPoint, direction)).magnitude;
	}

	/// <summary>
	/// The nearest live item within maxDistance (seen from above), or null.
	/// </summary>
	public static T FlatGetClosest<T>(List<T> list, Vector3 position, float maxDistance) where T : Component
	{
		T closest = null;
		float closestDistance = maxDistance;
		foreach (T item in list)
		{
			if (item == null)
			{
				continue;
			}
			float distance = FlatDistance(item.transform.position, position);
			if (distance <= closestDistance)
			{
				closest = item;
				closestDistance = distance;
			}
		}
		return closest;
	}

	public static bool IsInsideBoxCollider(Vector3 point, BoxCollider box)
	{
		Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
		Vector3 half = box.size * 0.5f;
		return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y && Mathf.Abs(local.z) <= half.z;
	}

	/// <summary>
	/// Picks an index with a chance proportional to its weight.
	/// </summary>
	public static int RandomizeByWeight(params float[] weights)
	{
		float total = 0f;
		foreach (float weight in weights)
		{
			total += weight;
		}
		float pick = Random.value * total;
		for (int i = 0; i < weights.Length; i++)
		{
			if (pick < weights[i])
			{
				return i;
			}
			pick -= weights[i];
		}
		// Only a pick of exactly the total gets here.
		return weights.Length - 1;
	}

	/// <summary>
	/// Places a marker object of that name at the spot, making it the first time.
	/// </summary>
	public static void MarkSpot(Vector3 position, Quaternion rotation, string name)
	{
		GameObject marker = GameObject.Find(name);
		if (marker == null)
		{
			marker = new GameObject(name);
		}
		marker.transform.position = position;
		marker.transform.rotation = rotation;
	}

	/// <summary>
	/// Sends a plain-text mail through smtpHost:smtpPort; a failure is logged.
	/// </summary>
	public static void SendEmail(string to, string subject, string body)
	{
		try
		{
			using (MailMessage mail = new MailMessage(emailFrom, to, subject, body))
			using (SmtpClient client = new SmtpClient(smtpHost, smtpPort))
			{
				client.Send(mail);
			}
		}
		catch (SmtpException e)
		{
			Debug.LogError("Could not send e-mail to " + to + ": " + e.Message);
		}
	}
}
