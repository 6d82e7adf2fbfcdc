/*
 * Wraps a creature's finite state machine and gives it a numeric ID, its transform, and its
 * Physiology and Boid components. States are changed by name through StateMap. The seek target is
 * read and written only through two delegates, which must be assigned before SeekTarget is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class Brains  {

    protected CreatureFSM fsm;
    public Transform transform;
    public Physiology phys;
    public Boid boid;
    protected GoalThink thinking;
    public delegate Transform GetSeekCallback();
    public delegate void SeekCallback(Transform t);
    public SeekCallback seekCallback;
    public GetSeekCallback getSeekCallback;
    /// <summary>
    /// Counter shared by all instances; Reset puts it back to 1, so IDs restart and can repeat.
    /// </summary>
    static int idBase = 1;
    protected int id = 1;
    public Dictionary<string, StateBase> StateMap = new Dictionary<string, StateBase>();

    public Brains(CreatureFSM fsm)
    {
        this.fsm = fsm;
        transform = fsm.transform;
        phys = (Physiology)fsm.gameObject.GetComponent(typeof(Physiology));
        boid = (Boid)fsm.gameObject.GetComponent(typeof(Boid));
        // The first creature built gets ID 1 and " 1" is appended to its name; the next gets 2.
        id = idBase;
        fsm.gameObject.name += " " + id;
        idBase++;
    }

    public CreatureFSM FSM {
        get { return fsm; }
        private set { ; }
    }
    
    public static void Reset()
    {
        idBase = 1;
    }

    public GoalThink Thinking {
        get { return thinking; }
        private set { ; }
    }

    public int ID {
        get { return id; }
        private set { ; }
    }

    public Vector3 Position {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// Change to the state registered under the given name.
    /// </summary>
    /// <param name="state"></param>
    public void ChangeState(string state) {
        // Throws KeyNotFoundException if no state is registered under that name.
        fsm.ChangeState(StateMap[state]);
    }

    public StateBase CurrentState() {
        return fsm.CurrentState();
    }

    public void DisableBehavior(string behavior) {

    }

    public Transform SeekTarget {
        get { return getSeekCallback(); }
        set { seekCallback(value); }
    }
}
