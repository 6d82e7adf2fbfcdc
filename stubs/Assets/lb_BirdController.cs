// Stand-in for the Living Birds flock controller: it spawns no birds, so its flock is empty.
using UnityEngine;

public class lb_BirdController : MonoBehaviour
{
	public GameObject[] AllBirds
	{
		get { return new GameObject[0]; }
	}
}
