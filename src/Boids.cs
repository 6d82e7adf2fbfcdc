/*
 * Steers a flocking creature by summing weighted steering forces into one movement direction.
 * SteeringParameters gives one weight per behaviour, and Boid creates one helper per behaviour in
 * Awake, initializing the seek and obstacle helpers again in Start. CalculateDirection adds each
 * weighted force and reports the normalized result both before and after obstacle avoidance.
 * Collision callbacks and death go to the obstacle helper, and death also notifies the flock set
 * through SetFlock.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Weights for one steering mode. Any weight of zero or less makes CalculateDirection skip that
/// force, except avoidObstaclesWeight, which is always applied as given.
/// </summary>
[Serializable]
public class SteeringParameters {
    public float alignmentWeight;
    public float cohesionWeight;
    public float separationWeight;
    public float seekWeight;
    public float walkInDirectionWeight;
    public float avoidObstaclesWeight;
    public float fleeWeight;
}

public class Boid : MonoBehaviour {

    public float flockMateDistanceLimit;
    public float cohesionMaximizedDistance;
    public float separationZeroedDistance;
    public bool avoidPlayer;
    public bool avoidStrangerTerritories;
    public float obstacleRaycastDistanceForSeek = 20f;
    public float moveAwayFromObstacleDistance = 5f;
    public float obstacleCirclingBufferTimeForSeek = 1f;
    public float obstacleAvoidanceRange = 20f;
    public float minimalObstaclePassingDistance = 1f;
    public float optimalObstaclePassingDistance = 2f;
    public float obstacleAvoidanceDamping = 0.5f;
    private CreatureMover creatureMover;
    private SteeringAlignment alignment;
    private SteeringCohesion cohesion;
    private SteeringSeparation separation;
    private SteeringSeek seek;
    private SteeringWalkInDirection walkInDirection;
    private SteeringAvoidObstacles avoidObstacles;
    private SteeringFlee flee;
    private Flock flock;

    public void SetFlock (Flock flock) {
        this.flock = flock;
    }

    public Flock GetFlock () {
        return flock;
    }

    public void Awake () {
        creatureMover = GetComponent<CreatureMover>();
        alignment = new SteeringAlignment();
        cohesion = new SteeringCohesion();
        separation = new SteeringSeparation();
        seek = new SteeringSeek();
        walkInDirection = new SteeringWalkInDirection();
        avoidObstacles = new SteeringAvoidObstacles();
        flee = new SteeringFlee();
    }

    /// <summary>
    /// avoidStrangerTerritories is handed to both helpers here, and the obstacle setup runs as a
    /// coroutine on this component.
    /// </summary>
    public void Start () {
        StartCoroutine(avoidObstacles.OnStart(avoidStrangerTerritories));	
        seek.OnStart(avoidStrangerTerritories);	
    }

    /// <summary>
    /// Flocking forces are added only while the boid has a flock. Seek and flee are added only when
    /// a target is given, and walk-in-direction uses directionOfInterest.
    /// </summary>
    public void CalculateDirection (Transform objectOfInterest, Vector3 directionOfInterest, SteeringParameters steeringParameters, out Vector3 directionWithoutObstacleAvoidance, out Vector3 directionWithObstacleAvoidance) {
        Vector3 direction = Vector3.zero;
        if (flock != null) {
            if (steeringParameters.alignmentWeight > 0f) {
                direction += alignment.CalculateForce(flock, this, flockMateDistanceLimit) * steeringParameters.alignmentWeight;
            }
            if (steeringParameters.cohesionWeight > 0f) {
                direction += cohesion.CalculateForce(flock, this, flockMateDistanceLimit, cohesionMaximizedDistance) * steeringParameters.cohesionWeight;
            }
            if (steeringParameters.separationWeight > 0f) {
                direction += separation.CalculateForce(flock, this, separationZeroedDistance) * steeringParameters.separationWeight;
            }
        }
        if (objectOfInterest != null && steeringParameters.seekWeight > 0f) {
            direction += seek.CalculateForce(objectOfInterest, this, obstacleRaycastDistanceForSeek, moveAwayFromObstacleDistance, obstacleCirclingBufferTimeForSeek) * steeringParameters.seekWeight;
        }
        if (steeringParameters.walkInDirectionWeight > 0f) {
            direction += walkInDirection.CalculateForce(directionOfInterest) * steeringParameters.walkInDirectionWeight;
        }
        if (objectOfInterest != null && steeringParameters.fleeWeight > 0f) {
            direction += flee.CalculateForce(objectOfInterest, this) * steeringParameters.fleeWeight;
        }
        // This direction is normalized before avoidance is added, so callers get the intended
        // heading and the corrected one. A zero sum stays a zero vector.
        directionWithoutObstacleAvoidance = direction.normalized;
        float obstacleAvoidanceRangeUsed = obstacleAvoidanceRange;
        // Obstacles beyond the target are not considered. E.g. a range of 20 with the target 8
        // units away limits the check to 8.
        if (objectOfInterest != null) {
            obstacleAvoidanceRangeUsed = Mathf.Min(obstacleAvoidanceRangeUsed, Vector3.Distance(transform.position, objectOfInterest.position));
        }
        // This force has no weight check, so it is computed on every call. A weight of 0 only
        // removes its effect.
        direction += avoidObstacles.CalculateForce(this, obstacleAvoidanceRangeUsed, optimalObstaclePassingDistance, minimalObstaclePassingDistance, obstacleAvoidanceDamping, avoidPlayer, objectOfInterest) * steeringParameters.avoidObstaclesWeight;
        directionWithObstacleAvoidance = direction.normalized;
    }

    /// <summary>
    /// All three collision callbacks pass straight through to the obstacle helper, and Boid keeps
    /// no collision state of its own.
    /// </summary>
    public void OnCollisionEnter (Collision collision) {
        avoidObstacles.OnCollisionEnter(collision);
    }

    public void OnCollisionExit (Collision collision) {
        avoidObstacles.OnCollisionExit(collision);
    }

    public void OnCollisionStay (Collision collision) {
        avoidObstacles.OnCollisionStay(collision);
    }

    public void Death () {
        avoidObstacles.Death();
        if (flock != null) {
            flock.MemberDied(this);
        }
    }
}
