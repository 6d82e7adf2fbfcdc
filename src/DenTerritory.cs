/*
 * Models a den's territory as a circle around the den centre, split into wedges of at least 45
 * degrees between two perimeter directions. Each TerritoryWedge has left and right border
 * transforms and a dictionary of marking transforms mapped to the time they were placed. The
 * constructor builds helper GameObjects for the centre, the perimeter extents and the wedge
 * borders. Point queries find a wedge by testing which side of each border a location lies on.
 * Pee, howl and stranger marks are added to wedges, overall quality is the mean of wedge
 * qualities, and XP comes from the percentage change a mark causes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
	
public class DenTerritory {
	private Den den;
	private Vector3 territoryCenter;
	private float territoryRadius;
	
	/// <summary>
	/// Static, so every territory shares one value. CheckWedgeMarking divides by it.
	/// </summary>
	private static int markingsPerWedge;
	
	private Transform p1Extent;
	private Vector3 perimeter1Vector;
	private Transform p2Extent;
	private Vector3 perimeter2Vector;
	
	private List<TerritoryWedge> wedges = new List<TerritoryWedge>();
	
	public DenTerritory(Den den, Vector3 territoryCenter, float radius, Transform perimeter1, Transform perimeter2) {
		this.den = den;
		this.territoryCenter = territoryCenter;
		this.territoryRadius = radius;
		
		perimeter1Vector = perimeter1.TransformDirection(Vector3.forward);
		// This rotates the scene's Perimeter 2 transform itself, pointing it at a spot 10 units
		// behind Perimeter 1. Its forward direction is therefore derived rather than taken as
		// placed.
		perimeter2.LookAt(perimeter1.position - perimeter1Vector * 10);
		perimeter2Vector = perimeter2.TransformDirection(Vector3.forward);
		
		Transform centerTransform = null;
		GameObject go = new GameObject();
		go.name = den.gameObject.name + " Territory Center";
		go.transform.position = this.territoryCenter;
		centerTransform = go.transform;
		
		go = new GameObject();
		go.name = den.gameObject.name + " p1 extent";
		// The extents sit on the territory edge along each perimeter direction and keep that
		// perimeter's rotation. LeftBorderVector, RightBorderVector and WithinMarkers read them.
		go.transform.position = this.territoryCenter + perimeter1Vector * radius;
		go.transform.rotation = perimeter1.rotation;
		go.transform.parent = centerTransform;
		p1Extent = go.transform;
		
		go = new GameObject();
		go.name = den.gameObject.name + " p2 extent";
		go.transform.position = this.territoryCenter + perimeter2Vector * radius;
		go.transform.rotation = perimeter2.rotation;
		go.transform.parent = centerTransform;
		p2Extent = go.transform;
		
		float angle = Vector3.Angle(perimeter1Vector, perimeter2Vector);
		// Truncated whole degrees divided by 45. For example, 170 degrees gives 3 wedges and 180
		// gives 4. Because Vector3.Angle never exceeds 180, there are at most 4 wedges, and there
		// are none under 45 degrees.
		int wedgeCount = (int)angle / 45;
		TerritoryWedge prevWedge = null;
		for(int i = 0; i < wedgeCount; i++) {
			go = new GameObject();
			go.name = "Wedge" + (i+1) + " extent";
			go.transform.position = this.territoryCenter;
			// Interior borders start from Perimeter 1's rotation and turn about Y by equal shares.
			// For example, 3 wedges over 150 degrees put borders at +50 and +100. The last border
			// object copies Perimeter 2's rotation.
			if(i == wedgeCount-1) go.transform.rotation = perimeter2.rotation;
			else {
				go.transform.rotation = perimeter1.rotation;
				go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y + angle / wedgeCount * (i + 1), go.transform.eulerAngles.z );
			}
			go.transform.parent = centerTransform;
				
			TerritoryWedge wedge = new TerritoryWedge(this);
			// Neighbouring wedges share one border transform. With two or more wedges, the first
			// starts at Perimeter 1 and the last ends at Perimeter 2.
			if(i == 0) {
				wedge.leftBorder = perimeter1;
				wedge.rightBorder = go.transform;
			} else if (i == wedgeCount-1) {
				wedge.leftBorder = prevWedge.rightBorder;
				wedge.rightBorder = perimeter2;
			} else {
				wedge.leftBorder = prevWedge.rightBorder;
				wedge.rightBorder = go.transform;
			}
			Wedges.Add(wedge);
			prevWedge = wedge;
		}
	}
	
	public static SaveGameFacade.Ep2Territory SaveData {
		get {
			SaveGameFacade.Ep2Territory terr = new SaveGameFacade.Ep2Territory();
			// Markings from every wedge are merged into one dictionary keyed by marking transform.
			// With no den, a fresh record is returned without affinity or markings.
			if(PupManager.Den != null) {
				terr.affinity = PupManager.PackAffinity;
				for(int i = 0; i < PupManager.Den.Territory.Wedges.Count; i++) {
					foreach(KeyValuePair<Transform, float> pair in PupManager.Den.Territory.Wedges[i].Markings) {
						terr.wedgeMarkings.Add(pair.Key, pair.Value);
					}
				}
			}
			return terr;
		}
		set {
			if(value == null) return;
			PupManager.PackAffinity = value.affinity;
			if(value.wedgeMarkings != null && PupManager.Den != null) {
				int j = 0;
				// Each saved position becomes a new "Marking" object in the wedge that holds it.
				// Positions inside no wedge are skipped and do not advance the name counter.
				foreach(KeyValuePair<Vector3, float> pair in value.markingPositions) {
					if(PupManager.Den.Territory.GetWedge(pair.Key) != null) {
						GameObject go = new GameObject();
						go.name = "Marking " + j;
						go.transform.position = pair.Key;
						PupManager.Den.Territory.GetWedge(pair.Key).Markings[go.transform] = pair.Value;
						j++;
					}
				}
			}
		}
	}
	
	public static int MarkingsPerWedge {
		get {
			return markingsPerWedge;
		}
		set {
			markingsPerWedge = value;
		}
	}
	public Den Den {
		get {
			return den;
		}
		private set {}
	}
	public Vector3 Center {
		get {
			return territoryCenter;
		}
		private set {}
	}
	public float Radius {
		get {
			return territoryRadius;
		}
		private set {}
	}
	
	public List<TerritoryWedge> Wedges {
		get {
			return wedges;
		}
		private set {}
	}
	
	public void UpdateWedges() {
		foreach(TerritoryWedge wedge in Wedges) {
			wedge.Update();	
		}
	}
	
	public Vector3 LeftBorderVector {
		get {
			return p1Extent.TransformDirection(Vector3.forward);
		}
		private set { }
	}
	public Vector3 RightBorderVector {
		get {
			return p2Extent.TransformDirection(Vector3.forward);
		}
		private set { }
	}
	
	#region Debugging Helpers
	public void DebugVisualization() {
		if(p1Extent == null) return;
		
					
	}
	#endregion
	
	/// <summary>
	/// Distance from den center to the specified location as a ratio to the from the den center to the farthest point on the territory perimeter.
	/// </summary>
	public float DistanceRatioFromCenter(Vector3 loc) {
		float magnitude = (loc - territoryCenter).magnitude;
		// Clamped to the range 0–1. For example, a point 60 units out in a 40-unit territory gives
		// 1, the same as the edge.
		return Mathf.Clamp(magnitude / territoryRadius, 0f, 1f);
	}
	
	public float DistanceFromCenter(Vector3 loc) {
		float magnitude = (loc - territoryCenter).magnitude;
		return magnitude;
	}
	
	public bool WithinSafeRadius(Vector3 loc) {
		
		float max = Den.noStrangersDistanceAtAll;
		// Once any wedge has quality, the no-stranger radius grows from noStrangersDistanceAtAll
		// (default 15) to noStrangersDistanceIfMarked (default 30).
		if(TotalTerritoryQuality > 0) max = Den.noStrangersDistanceIfMarked;
		
		return DistanceFromCenter(loc) < max;
	}
	
	public bool OutsideTerritory(Vector3 loc) {
		float magnitude = (loc - territoryCenter).magnitude;
		return magnitude > territoryRadius;
	}
	
	public bool BetweenMarkers(Vector3 loc, Transform left, Transform right) {
		bool outside = false;
		
		Vector3 leftLocalPosition = left.position - loc;
		Vector3 rightLocalPosition = right.transform.position - loc;
		// The returned flag is true when loc lies to the right of the left border's facing, to the
		// left of the right border's facing, and strictly within the radius. A point exactly on a
		// border fails the strict test.
		if(Vector3.Dot(left.TransformDirection(Vector3.right), leftLocalPosition) < 0 &&
			Vector3.Dot(right.TransformDirection(Vector3.left), rightLocalPosition) < 0 &&
			DistanceRatioFromCenter(loc) < 1) {
			outside = true;
		}
		
		return outside;
	}
	
	public void ResetCalculationOptimisation() {
		foreach(TerritoryWedge wedge in Wedges) {
			wedge.ResetCalculationOptimisation();
		}
	}
	
	public float TotalTerritoryQuality {
		get {
			float wedgeTotal = 0;
			foreach(TerritoryWedge wedge in Wedges) {
				wedgeTotal += wedge.WedgeQuality;
			}
			return Mathf.Clamp(wedgeTotal / Wedges.Count, 0, 1);
		}
		private set { }
	}
	/// <summary>
	/// The same mean as TotalTerritoryQuality, on a 0–100 scale. The XP calculations and
	/// DefendDenMission's stranger cutoff read this form.
	/// </summary>
	public float TotalTerritoryQualityPercentage {
		get {
			float wedgeTotal = 0;
			foreach(TerritoryWedge wedge in Wedges) {
				wedgeTotal += wedge.WedgeQuality;
			}
			return Mathf.Clamp(wedgeTotal / Wedges.Count * 100, 0, 100);
		}
		private set { }
	}
	
	// for display in GUI text.
	// force ResetCalculationOptimisation() first in most cases
	public string PeeQualityString {
		get {
			string total = string.Empty;
			for(int i = 0; i < Wedges.Count; i++) {
				TerritoryWedge wedge = Wedges[i];
				total += "Wedge " + (i+1) + ": " + wedge.WedgeQuality.ToString("0%") + "\n";
			}
			total += "Total q: "+TotalTerritoryQuality.ToString("0.#%") + "\n";
			return total;
		}
		private set {}
	}
	public float[] WedgeQualities {
		get {
			float[] qualities = new float[Wedges.Count];
			for(int i = 0; i < Wedges.Count; i++) {
				qualities[i] = Wedges[i].WedgeQuality;
			}
			return qualities;
		}
		private set { }
	}
	
	/// <summary>
	/// Returns null for points beyond the radius or outside every wedge. When more than one wedge
	/// matches, the later one in the list wins.
	/// </summary>
	public TerritoryWedge GetWedge(Vector3 loc) {
		TerritoryWedge wedge = null;
		foreach(TerritoryWedge w in Wedges) {
			if(BetweenMarkers(loc, w.leftBorder, w.rightBorder)) {
				wedge = w;
			}
		}
		return wedge;
	}

	public void RegisterPee(Vector3 peePosition, int playerViewID, float xpDelay, bool isPlayer) {
		// pee them there
		GameObject go = new GameObject("Pee Marker");
		go.transform.position = peePosition;
		if(!isPlayer) {
			go.name = "matepee";
		}
		
		TerritoryWedge wedge = GetWedge(peePosition);
		if(wedge != null) {
			
			// calculate the quality change
			ResetCalculationOptimisation();
			float lastQ = TotalTerritoryQualityPercentage;
			
			wedge.Markings[go.transform] = Time.time;
			
			// calculate the quality change
			ResetCalculationOptimisation();
			float newQ = TotalTerritoryQualityPercentage;

			if(isPlayer) {
				int xpGained = Mathf.RoundToInt(newQ - lastQ);
				// DenTerritory is not a MonoBehaviour, so the delayed XP coroutine runs on the Den
				// component.
				den.StartCoroutine(GainXPCoroutine(xpGained, playerViewID, xpDelay));
			}
		}
	}
	
	IEnumerator GainXPCoroutine(int xp, int playerViewID, float delay) {
		yield return new WaitForSeconds(delay);
		if(!GlobalState.DoNetworking)
		{
			WolfWalker.singleton.GainXP(xp, WolfWalker.singleton.transform.position);
		}
		else{
			PhotonView playerView = PhotonView.Find(playerViewID);

			// In networked play the XP goes by RPC to the owner of the view with the given ID, and
			// that client applies it.
			playerView.RPC("GainXP", playerView.owner, xp, playerView.transform.position);
		}
	}
	
	public void RegisterStrangerSuccess(Transform s) {
		TerritoryWedge wedge = GetWedge(s.position);
		if(wedge != null) {
			// The stranger's own transform is the key, so a repeat success by the same stranger
			// only refreshes its time.
			wedge.Markings[s] = Time.time;
		}
	}
	
	public void RegisterHowl(Vector3 howlPosition, int playerViewID) {
		GameObject go = new GameObject("howl");
		go.transform.position = howlPosition;
		
		TerritoryWedge wedge = GetWedge(howlPosition);
		if(wedge != null) {
			// A howl marks every wedge at the same distance from the centre. The howl object goes
			// to the wedge it fell in, and copies are placed along each other wedge's
			// CenterVector. For example, a howl 20 units out marks 20 units out in every wedge. XP
			// follows at once, without the delay used for pee.
			Vector3 centerToHowl = (Center - howlPosition);
			float magnitude = centerToHowl.magnitude;
			centerToHowl = centerToHowl.normalized;
			
			// calculate the quality change
			ResetCalculationOptimisation();
			float startQ = TotalTerritoryQualityPercentage;
			
			foreach(TerritoryWedge w in Wedges) {
				Transform trans = go.transform;
				if(w != wedge) {
					trans = (Transform)GameObject.Instantiate(go.transform);
					trans.name = "howl";
					
					trans.transform.position = Center + w.CenterVector * magnitude;
				}
				w.Markings[trans] = Time.time;
				
			}
			
			// calculate the quality change
			ResetCalculationOptimisation();
			float newQ = TotalTerritoryQualityPercentage;
			
			int xpGained = Mathf.RoundToInt(newQ - startQ);
			if(!GlobalState.DoNetworking)
			{
				WolfWalker.singleton.GainXP(xpGained, WolfWalker.singleton.transform.position);
			}
			else{
				PhotonView playerView = PhotonView.Find(playerViewID);
				playerView.RPC("GainXP", playerView.owner, xpGained, playerView.transform.position);
			}
		}
	}
	
	public float CheckWedgeMarking(Vector3 loc) {
		TerritoryWedge wedge = GetWedge(loc);
		// Fraction of MarkingsPerWedge already placed in the wedge at loc, not capped at 1. For
		// example, 3 markings against 6 gives 0.5.
		return (float)wedge.Markings.Count / MarkingsPerWedge;
	}
	
	
	
	public bool WithinMarkers(Vector3 loc) {
		bool outside = false;
		
		Vector3 leftLocalPosition = p1Extent.position - loc;
		Vector3 rightLocalPosition = p2Extent.position - loc;
		// Uses the same half-plane test as BetweenMarkers, but against the outer perimeter
		// extents, so it checks the whole territory arc and radius at once.
		if(Vector3.Dot(p1Extent.TransformDirection(Vector3.right), leftLocalPosition) < 0 &&
			Vector3.Dot(p2Extent.TransformDirection(Vector3.left), rightLocalPosition) < 0 &&
			DistanceRatioFromCenter(loc) < 1) {
			outside = true;
		}
		
		return outside;
	}
}
