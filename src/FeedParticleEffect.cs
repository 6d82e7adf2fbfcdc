/*
 * Plays a feeding effect tied to a head transform. While the start delay runs, it follows the head
 * and drops the food onto the ground. Then it shows the food and emits particles for duration
 * seconds before stopping emission. SetHead must be called before the first Update, or the object
 * destroys itself.
 */
using UnityEngine;

public class FeedParticleEffect: MonoBehaviour
{
    public ParticleEmitter flowEmitter;
    public ParticleEmitter chunkEmitter;
    public Transform foodOnGround;
    public float delayBeforeStarting;
    public float duration;
    public float delayBeforeDestroying;

    private Renderer foodOnGroundRenderer;
    private Transform head;
    private bool hasStarted;
    private bool hasEnded;
    private float timer;

    public void Awake()        
    {
        foodOnGroundRenderer = foodOnGround.GetComponentInChildren<Renderer>();
    }

    public void Start() 
    {
        hasStarted = false;
        hasEnded = false;
        timer = this.delayBeforeStarting;
        foodOnGroundRenderer.enabled = false;
    }
    
    public void SetHead(Transform head)
    {
        this.head = head;
        foodOnGroundRenderer.enabled = false;
        flowEmitter.emit = false;
        chunkEmitter.emit = false;
    }

    public Vector3 GetFoodPosition()
    {
        return foodOnGround.position;
    }

    public void Update () 
    {
        if (head == null) 
        {
            StopEffect();
            return;
        } 
        
        // One timer serves both phases: it counts down the start delay, then is reset to duration.
        timer -= Time.deltaTime;       

        if (head != null && !hasStarted)
        {
            transform.position = head.position;
            transform.rotation = head.rotation;
            // Flattening forward to the ground plane keeps only the heading, so the effect stays
            // upright when the head tilts.
            transform.rotation = Quaternion.LookRotation(new Vector3(transform.forward.x, 0, transform.forward.z));
            foodOnGround.position = GroundHeightManager.GetGroundPoint(foodOnGround.position);
        }

        if (!hasStarted && timer <= 0)
        {
            foodOnGroundRenderer.enabled = true;
            flowEmitter.emit = true;
            chunkEmitter.emit = true;
            timer = this.duration;
            hasStarted = true;
        }

        // After emission stops, the food stays visible, and hasEnded keeps StopEffect from
        // destroying the object if the head is later lost.
        if (hasStarted && !hasEnded && timer <= 0) 
        {
            flowEmitter.emit = false;
            chunkEmitter.emit = false;
            hasEnded = true;
        }
    }

    public void StopEffect()
    {
        if (!hasEnded)
        {
            Destroy(gameObject);
        }
    }
}
