/*
 * Steers a boid toward a target and goes around obstacles that a raycast finds on the layers
 * chosen in OnStart, which must run first. When the line to the target is clear, the result is the
 * unit direction to the target. When the line is blocked, the result is a sideways circling
 * direction, and that direction is kept for obstacleBufferDuration seconds after the obstacle is
 * last seen.
 */
using UnityEngine;

public class SteeringSeek
{
    private LayerMask obstaclesMask;

    private Vector3 obstacleCirclingDirection;
    /// <summary>
    /// Negative infinity makes the buffer check fail until an obstacle has been seen once.
    /// </summary>
    private float lastObstacleCirclingTime = float.NegativeInfinity;
    private bool wasCirclingLastFrame;
    private bool shouldTurnLeft;

    public void OnStart(bool avoidStrangerTerritories)
    {
        if (avoidStrangerTerritories)
        {
            obstaclesMask = LayerMask.GetMask("Obstacles", "SC Stranger Territories");
        }
        else
        {
            obstaclesMask = LayerMask.GetMask("Obstacles");
        }
    }

    public Vector3 CalculateForce(Transform target, Boid self, float obstacleRaycastDistance, float moveAwayFromObstacleDistance, float obstacleBufferDuration)
    {
        if (target == null)
        {
            return Vector3.zero;
        }
        Vector3 toTarget = target.position - self.transform.position;
        RaycastHit raycastHit;
        // The ray never reaches past the target, so objects behind it are not obstacles.
        bool sawObstacle = Physics.Raycast(self.transform.position, toTarget, out raycastHit, Mathf.Min(obstacleRaycastDistance, toTarget.magnitude), obstaclesMask);
        // Hits on the target itself, or on anything that shares the target's parent, are ignored.
        if (sawObstacle && raycastHit.collider.transform != target && raycastHit.collider.transform.parent != target.parent)
        {
            Vector3 toObstacle = raycastHit.point - self.transform.position;
            if (!wasCirclingLastFrame)
            {
                // The turn side is chosen only on the first frame of circling and then stays fixed
                // while circling, including buffered frames, continues.
                shouldTurnLeft = HelperFunctions.FlatSignedAngle(raycastHit.transform.position - self.transform.position, toTarget) > 0;
            }
            float degreesPerpindicularToTargetTowardsObstacle = shouldTurnLeft ? (-90f) : 90f;
            lastObstacleCirclingTime = Time.time;
            // When the obstacle is farther than moveAwayFromObstacleDistance, the boid goes at
            // right angles to the target direction. When it is nearer, the inward surface normal
            // is turned by the same angle, so the boid moves along the obstacle face.
            if (toObstacle.magnitude > moveAwayFromObstacleDistance)
            {
                obstacleCirclingDirection = (Quaternion.Euler(0, degreesPerpindicularToTargetTowardsObstacle, 0) * toTarget).normalized;
            }
            else
            {
                obstacleCirclingDirection = Quaternion.Euler(0, degreesPerpindicularToTargetTowardsObstacle, 0) * -raycastHit.normal;
            }
            wasCirclingLastFrame = true;
            return obstacleCirclingDirection;
        }
        // For obstacleBufferDuration seconds after the last sighting, the previous circling
        // direction is returned even though the ray is clear.
        if (Time.time < lastObstacleCirclingTime + obstacleBufferDuration)
        {
            wasCirclingLastFrame = true;
            return obstacleCirclingDirection;
        }
        wasCirclingLastFrame = false;
        return toTarget.normalized;
    }
}
