/*
 * Returns a unit vector pointing from the closest enemy toward this boid.
 */
using UnityEngine;

public class SteeringFlee
{
    public Vector3 CalculateForce(Transform closestEnemy, Boid self)
    {
        return (self.transform.position - closestEnemy.position).normalized;
    }
}
