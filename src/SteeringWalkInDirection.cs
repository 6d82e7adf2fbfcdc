/*
 * Returns the given walking direction unchanged as the steering force.
 */
using UnityEngine;

public class SteeringWalkInDirection
{
    public Vector3 CalculateForce(Vector3 walkingDirection)
    {
        return walkingDirection;
    }
}
