/*
 * Computes an alignment steering direction: the sum of the forward vectors of flock mates within
 * the distance limit, excluding the boid itself, normalized to unit length.
 */
using UnityEngine;

public class SteeringAlignment {
  public SteeringAlignment() {

  }

  public Vector3 CalculateForce(Flock flock, Boid self, float flockMateDistanceLimit) {
    //forward vector flock average
    Vector3 fwd = Vector3.zero;
    //cacluate average forward vector
    for (int i = 0; i < flock.Members.Count; i++) {

      Boid flockMate = flock.Members[i];
      if (flockMate != self && Vector3.Distance(flockMate.transform.position, self.transform.position) <= flockMateDistanceLimit) {
        fwd += flockMate.transform.forward;
      }
    }
    // With no mate in range the sum is zero, and normalizing it gives a zero vector.
    return fwd.normalized;
  }
}
