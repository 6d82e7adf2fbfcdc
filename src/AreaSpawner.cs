/*
 * Spawns a prefab near a player who stays inside this object's trigger, checking at most once
 * every checkInterval seconds whether or not a spawn happens. OnTriggerStay only records that a
 * player was present and which transform; Update reads that flag and clears it every frame. A
 * spawn also needs a weather-based random roll, the matching season and night flags, and no elk
 * hunt or social encounter under way.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AreaSpawner : MonoBehaviour {

    private MissionFSM missionFSM;
    public GameObject prefab;
    public bool spawnAtWinter;
    public bool spawnOutsideWinter;
    public bool spawnAtNight;
    public float probability;
	public float probabilitySunny = 1f;
	public float probabilityRain = 1f;
    public float checkInterval;
    public float spawnDistance;
    public float maxSpawnAngle;
    public float spawnHeight;
    private bool triggeredSinceLastUpdate;
    private Transform triggeredBy;
    private float checkTimer;

    public void Awake() {
        missionFSM = FindObjectOfType<MissionFSM>();
    }

    public void OnTriggerStay (Collider triggeredBy) {
        if (triggeredBy.tag == "Player") {
            triggeredSinceLastUpdate = true;
            this.triggeredBy = triggeredBy.transform;
        }
    }

    public void Update () {
        checkTimer -= Time.deltaTime;
        if (checkTimer <= 0f) {
			float p = WeatherManager.IsRaining ? probabilityRain : probabilitySunny;
            if (triggeredSinceLastUpdate && Random.value < p) {
                if (LandscapeQualityManager.Main.IsTerrainSnowy() ? spawnAtWinter : spawnOutsideWinter) {
                    if (spawnAtNight || TimeOfDayManager.currentDayTime != TimeOfDayManager.DayTime.midnight) {
                        if (!missionFSM.GetElkHuntStatus() && !SocialController.IsSocialEncounterOn()) {
                            // The point starts from the player's facing turned by a random yaw
                            // within plus or minus maxSpawnAngle and lies spawnDistance ahead. It
                            // is snapped to the ground and raised by spawnHeight. E.g. distance 30
                            // and angle 20 give a point on a 40-degree arc 30 units out.
                            GameObject deer = (GameObject) Instantiate(prefab, GroundHeightManager.GetGroundPoint(triggeredBy.position + Quaternion.Euler(0f, Random.Range(-maxSpawnAngle, maxSpawnAngle), 0f) * triggeredBy.forward * spawnDistance) + Vector3.up * spawnHeight, Quaternion.identity);
                        }
                      }
                    }
                  }
              checkTimer = checkInterval;
        }
        triggeredSinceLastUpdate = false;
    }

}
