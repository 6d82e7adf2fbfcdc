// Stand-in for the lightning-bolt effect script on the thunder prefab: it holds the stats it is given and goes
// away when its time is out; nothing is drawn.
using UnityEngine;

public class Thunderbolt : MonoBehaviour
{
	public Color color;
	public float width;
	public float jump;
	public int maxDistance;
	public bool sparks;
	public float spread;
	public float timeOut;
	public bool glow;
	public bool createLight;
	public Transform player;

	public void SetStats(Color color, float width, float jump, int maxDistance, bool sparks, float spread, float timeOut, bool glow, bool createLight, Transform player)
	{
		this.color = color;
		this.width = width;
		this.jump = jump;
		this.maxDistance = maxDistance;
		this.sparks = sparks;
		this.spread = spread;
		this.timeOut = timeOut;
		this.glow = glow;
		this.createLight = createLight;
		this.player = player;
		Destroy(gameObject, timeOut);
	}
}
