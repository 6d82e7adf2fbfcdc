/*
 * Keeps a leaf particle emitter upwind of its parent and switches emission between a winter
 * particle system and a spring particle system.
 */
using UnityEngine;

public class LeafSpawner : MonoBehaviour {

    public float spawnDistanceFromCamera;
    public ParticleSystem defaultParticleSystem;
    public ParticleSystem springParticleSystem;
    
    private LandscapeQualityManager landscapeQualityManager;
    private ParticleSystem currentParticleSystem;
    
    // Use this for initialization
    public void Awake()
    {
        // Main is read in Awake. Start then chooses the system from IsSpring, so a level that is
        // already in spring starts with spring leaves.
        landscapeQualityManager = LandscapeQualityManager.Main;
    }
    
    public void Start()
    {
        RevertParticleSystem();
    }

    public void SwitchToSpring()
    {
        SetParticleSystem(springParticleSystem);
    }
    
    /// <summary>
    /// Only one system emits at a time: the previous one is stopped before the new one starts.
    /// Passing null just stops emission.
    /// </summary>
    public void SetParticleSystem(ParticleSystem particleSystem)
    {
        if (currentParticleSystem != null)
        {
            currentParticleSystem.enableEmission = false;
        }
        
        currentParticleSystem = particleSystem;
        
        if (currentParticleSystem != null)
        {
            currentParticleSystem.enableEmission = true;
        }
    }
    
    public void RevertParticleSystem()
    {
        SetParticleSystem(landscapeQualityManager.IsSpring() ? springParticleSystem : defaultParticleSystem);
    }

    // Update is called once per frame
    public void Update()
    {
        // The emitter sits spawnDistanceFromCamera units against the wind from its parent. For
        // example, wind (1,0,0) and a distance of 10 place it at parent − (10,0,0).
        transform.position = transform.parent.position - WindManager.GetWindDirection() * spawnDistanceFromCamera;
    }
}
