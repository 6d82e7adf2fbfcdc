/*
 * Adds up pushes away from each other flock member closer than zeroedDistance, then caps the total
 * length at 1.
 */
using UnityEngine;

public class SteeringSeparation
{
    public Vector3 CalculateForce(Flock flock, Boid self, float zeroedDistance)
    {
        Vector3 calculatedVector = Vector3.zero;
        for (int memberIndex = 0; memberIndex < flock.Members.Count; memberIndex++)
        {
            Boid member = flock.Members[memberIndex];
            if (member == self)
            {
                continue;
            }
            Vector3 direction = self.transform.position - member.transform.position;
            // A mate 2 units away with zeroedDistance 5 pushes with weight 3; a mate 5 or more
            // units away adds nothing.
            calculatedVector += direction.normalized * Mathf.Max(0, zeroedDistance - direction.magnitude);
        }
        return calculatedVector.normalized * Mathf.Min(1, calculatedVector.magnitude);
    }
}
