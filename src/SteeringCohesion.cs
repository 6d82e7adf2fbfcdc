/*
 * Produces a force that pulls a boid toward the mean position of the flock members within
 * flockMateDistanceLimit of it.
 */
using UnityEngine;

public class SteeringCohesion
{
    public Vector3 CalculateForce(Flock flock, Boid self, float flockMateDistanceLimit, float maximizedDistance)
    {
        int flockMembersWithinRange = 0;
        Vector3 averagePositionOfFlockMatesInRange = Vector3.zero;
        // No member is skipped as self, so self counts toward the average when it is in the list.
        for (int flockMemberIndex = 0; flockMemberIndex < flock.Members.Count; flockMemberIndex++)
        {
            Boid flockMember = flock.Members[flockMemberIndex];
            float distanceBetweenMembers = Vector3.Distance(flockMember.transform.position, self.transform.position);
            if (distanceBetweenMembers <= flockMateDistanceLimit)
            {
                flockMembersWithinRange++;
                averagePositionOfFlockMatesInRange += flockMember.transform.position;
            }
        }
        Vector3 cohesionVector = (averagePositionOfFlockMatesInRange / flockMembersWithinRange) - self.transform.position;
        // Normalizing and then multiplying by the magnitude gives back the offset, so the result
        // is offset / maximizedDistance: a centre 5 units away with maximizedDistance 10 gives
        // length 0.5.
        return cohesionVector.normalized * cohesionVector.magnitude / maximizedDistance;
    }
}
