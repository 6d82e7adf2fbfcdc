/*
 * Holds shared inspector-set steering presets and move-towards tuning behind a static Main that
 * Start assigns. Main is null until this component's Start runs, and the last instance started
 * wins.
 */
using UnityEngine;

public class BoidDefaults : MonoBehaviour {

    public SteeringParameters playerMoveInDirection;
    public SteeringParameters moveInDirection;
    public SteeringParameters moveTowards;
    public SteeringParameters moveAwayFrom;
    public SteeringParameters rotateInDirection;
    public SteeringParameters rotateTowards;
    public SteeringParameters rotateAwayFrom;
    public SteeringParameters stayStill;
    public float moveTowardsMinSpeed;
    public float moveTowardsSlowDownDistance;
    private static BoidDefaults main;

    public static BoidDefaults Main {
        get {
            return main;
        }
    }

    public void Start () {
        main = this;
    }
}
