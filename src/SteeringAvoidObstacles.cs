/*
 * Computes a steering force that turns a boid away from trees and tagged obstacles on the active
 * terrain, from players, and from the last large obstacle met by its forward raycast or by
 * forwarded collisions. OnStart builds a static grid shared by all instances, where each cell
 * lists the world positions of the trees and obstacles inside it. As boids move between cells,
 * per-cell use counts decide when capsule colliders for a cell's trees are created and destroyed.
 * CalculateForce picks the nearest on-course candidate and returns a push that fades with distance
 * and clearance and is damped toward the previous result.
 */
using UnityEngine;
using System.Collections;

//It uses raycasts and collisions, and a nav mesh of nearby trees and obstacles to save performance
public class SteeringAvoidObstacles {
  /// <summary>
  /// One grid cell. trees holds world positions of the trees and tagged obstacles in the cell,
  /// colliders holds the capsule objects built for them, and useCount counts the boids currently
  /// registered in the cell.
  /// </summary>
  struct navCell {
    public ArrayList trees;
    public ArrayList colliders;

    public int useCount;
  }

  public float maxSpeed = 1000.0f;

  /// <summary>
  /// Radius within which a point counts as already covered by a cached wall point or by one of a
  /// cell's positions.
  /// </summary>
  private float wallCacheSpacing = 1;

  private ArrayList wallCache = new ArrayList();

  private bool debugNavMesh = false;

  private int maxWallCache = 20;

  /// <summary>
  /// Used as the edge length of a grid cell in world units, not as a count. For example, a 500-unit
  /// terrain gets 500 / 20 + 1 = 26 cells per side.
  /// </summary>
  private int meshDivisions = 20;

  private Vector3 currentObstacleToAvoid = new Vector3();

  private float updateFrequency = 0.1f;

  /// <summary>
  /// Layers hit by the forward raycast, set in OnStart. Until OnStart has run, the mask is zero and
  /// the raycast hits nothing.
  /// </summary>
  private int largeObstacleLayerMask;

  private static TerrainData tdata = null;

  /// <summary>
  /// Output of the previous call. Each new output is blended from it, so the force lags behind by
  /// an amount set by damping.
  /// </summary>
  private Vector3 previousSteeringForce;

  /// <summary>
  /// Static grid shared by every instance. It is rebuilt only when the active terrain differs from
  /// navTerrain.
  /// </summary>
  private static navCell[,] navMesh;

  private static Terrain navTerrain = null;

  private string debugText;

  /// <summary>
  /// Written by raycast hits and collision contacts. Vector3.zero means no large obstacle has been
  /// seen.
  /// </summary>
  private Vector3 lastSeenLargeObstaclePoint;

  private Vector3 lastSeenLargeObstacleNormal;

  private bool hasDied = false;

  /// <summary>
  /// Parent for the created tree colliders, looked up once by name.
  /// </summary>
  private static Transform mm;

  private Vector3 lastForce = new Vector3();
  private float nextUpdateTime;

  /// <summary>
  /// The cell the boid was in on the previous call. Its claim on that cell is released when the
  /// boid moves to another cell or dies.
  /// </summary>
  private Vector2 lastNavCoord;

  /// <summary>
  /// When true, the next CalculateForce call refreshes colliders even if the boid has not changed
  /// cell.
  /// </summary>
  private static bool navDirty = false;

  public SteeringAvoidObstacles() {
  }

  /// <summary>
  /// Returns true only when p is at least wallCacheSpacing away from every cached wall point and
  /// from every position stored in cell n. n must lie inside the grid.
  /// </summary>
  private bool CachePointClear(Vector3 p, Vector2 n) {
    for (int i = 0; i < wallCache.Count; i++) {
      if ((p - (Vector3)wallCache[i]).magnitude < wallCacheSpacing) {
        return false;
      }
    }
    ArrayList list = navMesh[(int)n.x, (int)n.y].trees;
    if (list != null) {
      for (int i = 0; i < list.Count; i++) {
        if ((p - (Vector3)list[i]).magnitude < wallCacheSpacing) {
          return false;
        }
      }
    }
    return true;
  }

  private void RecordObstacle(Vector3 contactPoint, Vector3 contactNormal) {
    lastSeenLargeObstaclePoint = contactPoint;
    lastSeenLargeObstacleNormal = contactNormal;
  }

  public void OnCollisionEnter(Collision coll) {
    if (LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") {
      // Each contact overwrites the previous one, so only the last contact of the collision is
      // kept.
      for (int i = 0; i < coll.contacts.Length; ++i) {
        RecordObstacle(coll.contacts[i].point, coll.contacts[i].normal);
      }
    }
  }

  public void OnCollisionStay(Collision coll) {
    if (LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") {
      for (int i = 0; i < coll.contacts.Length; ++i) {
        RecordObstacle(coll.contacts[i].point, coll.contacts[i].normal);
      }
    }
  }

  public void OnCollisionExit(Collision coll) {
    if (LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") {
      // Leaving any obstacle empties the entire wall cache.
      wallCache.Clear();
    }
  }

  /// <summary>
  /// Tree positions are normalized terrain coordinates from 0 to 1. Scaling by terrain size and
  /// dividing by cell size gives the cell, so x 0.5 on a 500-unit terrain is 250 units, which is
  /// cell 12.
  /// </summary>
  private Vector2 NavCoordFromTerrainPosition(Vector3 tpos) {
    //We're going to have some issues with terrains that aren't a square
    return new  Vector2((int)(tpos.x * tdata.size.x / meshDivisions), (int)(tpos.z * tdata.size.z / meshDivisions));
  }

  private Vector2 NavCoordFromWorldPosition(Vector3 wpos) {
    // Cell index is world x and z from the terrain's corner over cell size, e.g. x 45 with 20-unit
    // cells gives column 2.
    wpos -= TerrainUtility.ActiveTerrain.GetPosition();
    // The int cast truncates toward zero, so a point up to one cell west or south of the terrain
    // corner also maps to index 0.
    return new  Vector2((int)(wpos.x / (meshDivisions)), (int)(wpos.z / (meshDivisions)));
  }

  /// <summary>
  /// Inverse of the normalization: scales terrain coordinates by terrain size and adds the
  /// terrain's world position.
  /// </summary>
  private Vector3 TerrainToWorld(Vector3 tpos) {
    return TerrainUtility.ActiveTerrain.GetPosition() + new Vector3(tpos.x * tdata.size.x, tpos.y * tdata.size.y, tpos.z * tdata.size.z);
  }

  /// <summary>
  /// Coroutine: waits for an active terrain, then builds the shared grid for all instances, and again
  /// when the active terrain has changed.
  /// </summary>
  public IEnumerator OnStart(bool avoidStrangerTerritories) {
    // Yields one frame at a time until a terrain becomes active.
    while (TerrainUtility.ActiveTerrain == null) {
      yield return null;
    }
    if (avoidStrangerTerritories) {
      largeObstacleLayerMask = LayerMask.GetMask("Obstacles", "SC Stranger Territories");
    }
    else {
      largeObstacleLayerMask = LayerMask.GetMask("Obstacles");
    }
    if (GlobalStated.CurrentEpisode == WQEpisode.Ep1) {
    }
    else if (GlobalStated.CurrentEpisode == WQEpisode.Ep2) {
    }
    // The grid is built once and shared. Later instances starting on the same terrain only set
    // their layer mask.
    if (navMesh == null || navTerrain != TerrainUtility.ActiveTerrain) {
      // The old grid's tree colliders go with it, since its cells can no longer release them.
      if (navMesh != null) {
        foreach (navCell cell in navMesh) {
          if (cell.colliders != null) {
            foreach (GameObject c in cell.colliders) {
              GameObject.Destroy(c);
            }
          }
        }
      }
      navTerrain = TerrainUtility.ActiveTerrain;
      tdata = TerrainUtility.ActiveTerrain.terrainData;
      TreeInstance[] trees = tdata.treeInstances;
      // One extra cell per axis covers points on the far edge, so 500 / 20 + 1 gives 26 cells with
      // indices 0 to 25.
      navMesh = new navCell[(int)(tdata.size.x / meshDivisions + 1), (int)(tdata.size.z / meshDivisions + 1)];
      // Tagged obstacles are merged into the same per-cell position lists as trees, so later steps
      // treat both alike.
      GameObject[] allObstacles = GameObject.FindGameObjectsWithTag("Obstacle");
      for (int i = 0; i < trees.Length; i++) {
        TreeInstance tree = trees[i];
        bool useTree = true;
        if (useTree) {
          Vector2 mpos = NavCoordFromTerrainPosition(tree.position);
          if (navMesh[(int)mpos.x, (int)mpos.y].trees == null) {
            navMesh[(int)mpos.x, (int)mpos.y].trees = new ArrayList();
          }
          navMesh[(int)mpos.x, (int)mpos.y].trees.Add(TerrainToWorld(tree.position));
          // Counts start at zero; a fresh grid has no registered boids until CalculateForce
          // registers them.
          navMesh[(int)mpos.x, (int)mpos.y].useCount = 0;
        }
      }
      for (int i = 0; i < allObstacles.Length; i++) {
        GameObject obst = allObstacles[i];
        Vector2 mpos = NavCoordFromWorldPosition(obst.transform.position);
        if (navMesh[(int)mpos.x, (int)mpos.y].trees == null) {
          navMesh[(int)mpos.x, (int)mpos.y].trees = new ArrayList();
        }
        navMesh[(int)mpos.x, (int)mpos.y].trees.Add(obst.transform.position);
        navMesh[(int)mpos.x, (int)mpos.y].useCount = 0;
      }
    }
  }

  /// <summary>
  /// Returns a terrain-relative rectangle for a cell, with sides meshDivisions long.
  /// </summary>
  private Rect NavBoundsFromWorldPosition(Vector3 wpos) {
    Vector2 cpos = NavCoordFromWorldPosition(wpos);
    return new Rect(cpos.x * meshDivisions, cpos.y * meshDivisions, meshDivisions, meshDivisions);
  }

  private Rect NavBoundsFromNavPosition(Vector2 npos) {
    return new Rect(npos.x * meshDivisions, npos.y * meshDivisions, meshDivisions, meshDivisions);
  }

  /// <summary>
  /// A positive dot product of facing and offset puts the target in the front half-space. A target
  /// exactly beside the boid, or at its position, counts as not in front.
  /// </summary>
  public bool TargetInFront(Vector3 t, Boid self) {
    Vector3 toTarget = t - self.transform.position;
    Vector3 forward = self.transform.TransformDirection(Vector3.forward);
    if (Vector3.Dot(forward, toTarget) > 0) {
      return true;
    }
    else {
      return false;
    }
  }

  /// <summary>
  /// Releases this boid's claim on its last cell once; repeated calls do nothing. The cell's
  /// colliders are not destroyed here.
  /// </summary>
  public void Death() {
    if (hasDied) {
      return;
    }
    hasDied = true;
    if (InNav(lastNavCoord) && navMesh[(int)lastNavCoord.x, (int)lastNavCoord.y].colliders != null) {
      navMesh[(int)lastNavCoord.x, (int)lastNavCoord.y].useCount--;
    }
  }

  /// <summary>
  /// Returns the nearest position that lies ahead and closer than 999 units, or Vector3.zero when
  /// no position qualifies.
  /// </summary>
  private Vector3 ClosestObstacleInFront(ArrayList trees, Boid self) {
    Vector3 closestTarget = new Vector3();
    float shortestDistance = 999;
    for (int i = 0; i < trees.Count; i++) {
      Vector3 curPos = (Vector3)trees[i];
      float thisDistance = (self.transform.position - curPos).magnitude;
      if (thisDistance < shortestDistance && TargetInFront(curPos, self)) {
        shortestDistance = thisDistance;
        closestTarget = curPos;
      }
    }
    return closestTarget;
  }

  private float DistanceTo(Vector3 pos, Vector3 targ) {
    return (pos - targ).magnitude;
  }

  /// <summary>
  /// Bounds check on the truncated indices. It is also false while no grid has been built.
  /// </summary>
  private static bool InNav(Vector2 n) {
    return navMesh != null && (int)n.x >= 0 && (int)n.y >= 0 && (int)n.x < navMesh.GetLength(0) && (int)n.y < navMesh.GetLength(1);
  }

  /// <summary>
  /// Moves one boid's claim from cell de to cell act. The count of de drops, clamped at zero, and
  /// its colliders are destroyed when the count reaches zero. The count of act rises, and its tree
  /// colliders are built on the first claim. A cell is released only if it has colliders, and
  /// claimed only if it has positions.
  /// </summary>
  private static void UpdateColliders(Vector2 act, Vector2 de, bool debug) {
    ArrayList cde = InNav(de) ? navMesh[(int)de.x, (int)de.y].colliders : null;
    ArrayList cat = InNav(act) ? navMesh[(int)act.x, (int)act.y].trees : null;
    if (mm == null) {
      // Requires a GameObject named MissionManager in the scene, because the new colliders are
      // parented to it.
      mm = GameObject.Find("MissionManager").transform;
    }
    if (cde != null) {
      navMesh[(int)de.x, (int)de.y].useCount--;
      if (navMesh[(int)de.x, (int)de.y].useCount < 0) {
        navMesh[(int)de.x, (int)de.y].useCount = 0;
      }
      if (navMesh[(int)de.x, (int)de.y].useCount == 0) {
        for (int i = 0; i < cde.Count; i++) {
          if (cde[i] != null) {
            GameObject.Destroy((GameObject)cde[i]);
          }
        }
        navMesh[(int)de.x, (int)de.y].colliders = null;
      }
    }
    if (cat != null) {
      navMesh[(int)act.x, (int)act.y].useCount++;
      if (navMesh[(int)act.x, (int)act.y].useCount == 1) {
        //If it's null we need a cache of the relevant trees
        //By using a cache of cell group we can turn n computations into 1
        for (int i = 0; i < cat.Count; i++) {
          GameObject cap = new GameObject();
          cap.AddComponent("CapsuleCollider");
          cap.transform.position = (Vector3)cat[i];
          cap.transform.parent = mm;
          cap.name = "Treecollider";
          ((CapsuleCollider)(object)cap.collider).direction = 1;
          (((CapsuleCollider)(object)cap.collider)).height = 10;
          (((CapsuleCollider)(object)cap.collider)).radius = 0.3f;
          // Each capsule is vertical, 10 high with radius 0.3, and raised 3 units, so it spans
          // from 2 below to 8 above the stored position.
          cap.transform.position = new Vector3(cap.transform.position.x, cap.transform.position.y + 3, cap.transform.position.z);
          if (navMesh[(int)act.x, (int)act.y].colliders == null) {
            navMesh[(int)act.x, (int)act.y].colliders = new ArrayList();
          }
          navMesh[(int)act.x, (int)act.y].colliders.Add(cap);
        }
      }
    }
  }

  /// <summary>
  /// Records the hit point and normal of the first large-obstacle collider straight ahead within
  /// range. Hits on the exception transform are ignored, as are hits on colliders sharing the
  /// exception's parent.
  /// </summary>
  private void RaycastForObstacles(Boid self, float range, Transform exception) {
    RaycastHit hit = new RaycastHit();
    if (range > 0 && Physics.Raycast(self.transform.position, self.transform.forward, out hit, range, largeObstacleLayerMask)) {
      if (exception == null || (hit.collider.transform != exception && hit.collider.transform.parent != exception.parent)) {
        RecordObstacle(hit.point, hit.normal);
      }
    }
  }

  /// <summary>
  /// Measures the flat sideways clearance between the obstacle and the boid's heading line.
  /// Obstacles behind the boid get infinity, so they never count as on course.
  /// </summary>
  private float CalculatePassingDistance(Boid self, Vector3 obstacle) {
    if (Vector3.Dot(self.transform.forward, obstacle - self.transform.position) > 0) {
      return HelperFunctions.FlatPointDistanceFromLine(obstacle, self.transform.position, self.transform.forward);
    }
    else {
      return float.PositiveInfinity;
    }
  }

  /// <summary>
  /// Candidates are the cell's positions, the players when avoidPlayer is set, and the last large
  /// obstacle. Each candidate must be nearer than the current best and have a passing distance
  /// below optimalPassingDistance. Returns a zero force while no terrain is active.
  /// </summary>
  public Vector3 CalculateForce(Boid self, float range, float optimalPassingDistance, float minimalPassingDistance, float damping, bool avoidPlayer, Transform exception) {
    if (TerrainUtility.ActiveTerrain == null) {
      return Vector3.zero;
    }
    Vector3 force = Vector3.zero;
    Vector2 actual = NavCoordFromWorldPosition(self.transform.position);
    // Collider bookkeeping runs only when the boid changes cell, which keeps collider creation and
    // destruction out of most frames.
    if (actual != lastNavCoord || navDirty) {
      UpdateColliders(actual, lastNavCoord, self.name.Contains("Player"));
      navDirty = false;
    }
    lastNavCoord = actual;
    RaycastForObstacles(self, range, exception);
    // cacheSize is -1 outside the grid, 0 for an empty cell, and otherwise the number of
    // positions. Only a positive size scans the cell.
    int cacheSize = 0;
    if (InNav(actual) && navMesh[(int)actual.x, (int)actual.y].trees != null) {
      cacheSize = navMesh[(int)actual.x, (int)actual.y].trees.Count;
    } else if (!InNav(actual)) {
      cacheSize = -1;
    }
    Vector3 hitPos = Vector3.zero;
    float closestDist = Mathf.Infinity;
    bool reallyHit = false;
    if (cacheSize > 0) {
    ArrayList treeCache = navMesh[(int)actual.x, (int)actual.y].trees;
      for (int i = 0; i < cacheSize; i++) {
        if (HelperFunctions.FlatDistance(self.transform.position, (Vector3)treeCache[i]) < closestDist && CalculatePassingDistance(self, (Vector3)treeCache[i]) < optimalPassingDistance) {
          hitPos = (Vector3)treeCache[i];
          closestDist = HelperFunctions.FlatDistance(self.transform.position, (Vector3)treeCache[i]);
        }
      }
    }
    foreach (CreatureFSM player in PupManager.Players) {
      if (avoidPlayer && HelperFunctions.FlatDistance(self.transform.position, player.transform.position) < closestDist && CalculatePassingDistance(self, player.transform.position) < optimalPassingDistance) {
        hitPos = player.transform.position;
        closestDist = HelperFunctions.FlatDistance(self.transform.position, player.transform.position);
      }
    }
    // Only the large obstacle sets reallyHit, so it alone is steered by its surface normal rather
    // than by the offset from its point.
    if (lastSeenLargeObstaclePoint != Vector3.zero && HelperFunctions.FlatDistance(self.transform.position, lastSeenLargeObstaclePoint) < closestDist && CalculatePassingDistance(self, lastSeenLargeObstaclePoint) < optimalPassingDistance) {
      hitPos = lastSeenLargeObstaclePoint;
      reallyHit = true;
      closestDist = HelperFunctions.FlatDistance(self.transform.position, lastSeenLargeObstaclePoint);
    }
    // With no candidate within range, including when none was found, the force decays toward zero
    // by damping times frame time. For example, damping 5 at 50 fps moves 10 % of the way each
    // frame.
    if (closestDist > range) {
      force = Vector3.Lerp(previousSteeringForce, force, damping * Time.deltaTime);
      previousSteeringForce = force;
      return force;
    }
    if (reallyHit) {
      force = lastSeenLargeObstacleNormal;
    }
    else {
      force = self.transform.position - hitPos;
    }
    nextUpdateTime = updateFrequency;
    lastForce = force;
    force = force.normalized;
    // Two fades are applied. With range 10, an obstacle 4 away keeps 60 % of the unit push. Next,
    // clearance between the minimal and optimal passing distance scales that linearly: full
    // strength at or below the minimal distance, zero at the optimal one.
    force = Vector3.Lerp(force, Vector3.zero, closestDist/range);
    force = Vector3.Lerp(force, Vector3.zero, (CalculatePassingDistance(self, hitPos) - minimalPassingDistance) / (optimalPassingDistance - minimalPassingDistance));
    // Blends from the previous output so steering changes gradually. A t of 1 or more jumps
    // straight to the new force.
    force = Vector3.Lerp(previousSteeringForce, force, damping * Time.deltaTime);
    previousSteeringForce = force;
    return force;
  }
}
