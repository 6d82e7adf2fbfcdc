/*
 * Runs a one-off social encounter with a stranger wolf in this area. Entering as the player starts
 * the mission through MissionFSM. InstantiateCreature then spawns either a random pack member or,
 * sometimes, an opposite-sex dispersal wolf as a potential mate, and hands it to the SocialArena
 * child's SocialController. Only one stranger spawns until EnableStranger allows another. Leaving
 * with the same collider that entered runs EndEncounter, which cancels the mission. The whole
 * object is destroyed when networking is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrangerWolfTrigger : MonoBehaviour
{
    private GameObject triggerCreature;
    public NPCPackDefinition npcPackPrefab;
    public NPCPackDefinition dispersalPackPrefab;
    private GameObject npcInstance;
    private bool npcIsPotentialMate;
    private NPCPackDefinition npcPackInstance;
    private int npcsMet;
    private NPCPackDefinition dispersalPackInstance;
    public Transform npcExitTarget;
    public Transform pcExitTarget;
    public int dispersalXPThreshold = 10;
    private Collider storedCollider;
    private MissionFSM missionManager;
    private Transform socialArena;
    private SocialController socialController;
    private StrangerWolfTrigger[] strangerWolfTriggers;
    public float lifetimeCheckInterval = 20f;
    private bool hasSpawnedStranger;
    public float maxStayAliveDistance = 30f;
    public float dispersalProbability = 0.6f;
    private bool canSpawnStranger = true;
    private bool ep2Controller;
    private bool firstDispersal;
    private GameObject startColl;
    private QuestAlert dialogs;
    public bool forceDispersal = false;

    public StrangerWolfTrigger()
    {
    }

    /// <summary>
    /// Static, so this flag is shared by every trigger.
    /// </summary>
    public static bool firstMate = false;

    public void Awake()
    {
        // A child named SocialArena with a SocialController must exist; the controller stays off
        // until a stranger spawns.
        missionManager = GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM)) as MissionFSM;
        socialArena = transform.Find("SocialArena");
        socialController = socialArena.GetComponent(typeof(SocialController)) as SocialController;
        socialController.enabled = false;
    }

    public void Start()
    {
        if (GlobalState.DoNetworking)
        {
            Destroy(gameObject);
            return;
        }
        dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
        // Both packs are instantiated once per trigger at the world origin and reused for every
        // spawn.
        npcPackInstance = Instantiate(npcPackPrefab, Vector3.zero, Quaternion.identity) as NPCPackDefinition;
        dispersalPackInstance = Instantiate(dispersalPackPrefab, Vector3.zero, Quaternion.identity) as NPCPackDefinition;
        strangerWolfTriggers = (StrangerWolfTrigger[])FindObjectsOfType(typeof(StrangerWolfTrigger));
    }

    public bool DispersalThresholdExceeded()
    {
        // The comparison is inclusive: with a threshold of 10, a highest experience of exactly 10
        // already exceeds it.
        return Physiology.GetHighestExperience() >= dispersalXPThreshold;
    }

    public void IncrementNPCsMet()
    {
        npcsMet++;
        if (Application.isEditor)
        {
            print(npcsMet + " NPCs met in " + gameObject.name);
        }
    }

    public int GetNPCsMet()
    {
        return npcsMet;
    }

    public void SetNPCsMet(int met)
    {
        npcsMet = met;
    }

    public int GetDispersalXPThreshold()
    {
        return dispersalXPThreshold;
    }

    public void SetDispersalXPThreshold(int dt)
    {
        dispersalXPThreshold = dt;
    }

    public Transform GetSocialArena()
    {
        return socialArena;
    }

    public void DoInstantiate(bool doit)
    {
        StartCoroutine("InstantiateCreature", doit);
    }

    public void InstantiateCreature(bool doit)
    {
		if (doit)
		{
			Transform pos = socialArena.Find("NPCPos");
			if (Application.isEditor)
			{
				print("NPCs met this territory: " + npcsMet);
			}
			if (npcInstance == null && canSpawnStranger)
			{
				// A mate is picked when the player is unmarried, the threshold is reached and a
				// random roll passes, which is a 60% chance at the default 0.6; forceDispersal
				// skips all three checks. The mate's sex is the opposite of the player wolf's.
				if ((!MissionFSM.main.GetMaritalStatus() && DispersalThresholdExceeded() && Random.value < dispersalProbability) || forceDispersal)
				{
					npcIsPotentialMate = true;
					npcInstance = dispersalPackInstance.InstantiateRandomPackMember(pos, true, (WolfWalker.singleton.GetComponent<Physiology>().sex == Sex.Male) ? Sex.Female : Sex.Male, NPCWolfType.Social);
				}
				else
				{
					npcIsPotentialMate = false;
					npcInstance = npcPackInstance.InstantiateRandomPackMember(pos, NPCWolfType.Social);
				}
			}
			// This fires on every call while a potential mate exists, not only on the call that
			// spawned it.
			if (npcInstance != null && npcIsPotentialMate)
			{
				MissionFSM.main.RegisterEvent(MissionEvent.DispersalMateEncountered);
			}
			// Spawning stays blocked after this call, even if nothing spawned, until
			// EnableStranger runs.
			canSpawnStranger = false;
			if (npcInstance != null)
			{
				npcInstance.GetComponent<Physiology>().SetSWTrigger(gameObject);
				npcInstance.SendMessage("SetSocialEncounterExitTarget", npcExitTarget);
				// triggerCreature must already be set, by OnTriggerEnter or SetTriggerCreature.
				triggerCreature.SendMessage("SetSocialEncounterExitTarget", pcExitTarget);
				socialController.enabled = true;
				socialController.Init(npcInstance);
			}
		}
    }

    public void SetTriggerCreature(GameObject trig)
    {
        triggerCreature = trig;
    }

    public void SetCollider(Collider coll)
    {
        storedCollider = coll;
    }

    public void Ep2Controller()
    {
        ep2Controller = true;
    }

    /// <summary>
    /// Once the old stranger is destroyed, Unity's null check in InstantiateCreature treats
    /// npcInstance as absent, so a new one can spawn.
    /// </summary>
    public void EnableStranger()
    {
        canSpawnStranger = true;
        DestroyStranger();
        missionManager.RegisterEvent(MissionEvent.EnableLoadSave);
    }

    public void DestroyStranger()
    {
        if (npcInstance != null)
        {
            Destroy(npcInstance.gameObject);
        }
    }

    public void OnTriggerEnter(Collider coll)
    {
        // Entries and exits during a running social encounter are ignored.
        if (SocialController.IsSocialEncounterOn())
        {
            return;
        }
        if (coll.tag == "Player")
        {
            triggerCreature = coll.transform.root.gameObject;
            storedCollider = coll;

            // The mission starts only while GetLoadSaveLock returns true. Load and save are
            // disabled only when the player wolf has no mate.
            if (missionManager.GetLoadSaveLock())
            {
                missionManager.RegisterEvent(MissionEvent.StrangerWolfStarted);
                missionManager.OnStrangerWolfAreaTrigger(gameObject);
                
                if (!WolfWalker.singleton.mate) {
                    missionManager.RegisterEvent(MissionEvent.DisableLoadSave);
                }
                
                if (startColl)
                    startColl.active = true;
            }            
        }
    }

    public void OnTriggerExit(Collider coll)
    {
        if (SocialController.IsSocialEncounterOn())
        {
            return;
        }
        // Load and save are re-enabled on every local-player exit, even when the collider is not
        // the stored one.
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            missionManager.RegisterEvent(MissionEvent.EnableLoadSave);
        }
        if (coll == storedCollider)
        {
            StartCoroutine(EndEncounter(false));
            if (ep2Controller)
            {
                StrangerWolfController.TriggerExit(gameObject);
            }
        }
    }

    public static void SetFirstMateFound(bool found) {
      firstMate = found;
    }
    
    public void RegisterCollider(GameObject go)
    {
        // Only the first registered object is kept; SocialArenaTrigger sends this through
        // SendMessageUpwards.
        if (startColl == null) {
            startColl = go;
        }
    }

    /// <summary>
    /// In episode 1, an arena ending shows a dispersal dialog after 4 seconds. This happens at most
    /// once per trigger, and only while the threshold is reached and no mate is known. Other
    /// episodes show their dialog after every arena ending. A non-arena ending shuts the controller
    /// down and reactivates the start collider. The stranger is destroyed only after arena endings,
    /// and the mission is always cancelled last, after any wait.
    /// </summary>
    public IEnumerator EndEncounter(bool wasArena)
    {
        WolfWalker.singleton.GetComponent<WolfFSM>().FrozenSocialEncounter = false;
        if (GlobalStated.CurrentEpisode == WQEpisode.Ep1)
        {
            if (wasArena)
            {
                if (DispersalThresholdExceeded() && !firstDispersal && !firstMate && !socialController.hasMate)
                {
                    yield return new WaitForSeconds(4f);
                    StartCoroutine(dialogs.ShowDialog((Application.loadedLevel != 3) ? 1 : 36));
                    firstDispersal = true;
                }
            }
            else
            {
                socialController.Shutdown();
                socialController.enabled = false;
                if (startColl)
                {
                    startColl.active = true;
                }
            }            
        }
        else if (wasArena)
        {
            yield return new WaitForSeconds(4f);
            StartCoroutine(dialogs.ShowDialog(15));
        }
        else
        {
            socialController.Shutdown();
            socialController.enabled = false;
            if (startColl)
            {
                startColl.active = true;
            }
        }
        if (npcInstance && wasArena)
        {
            Destroy(npcInstance.gameObject);
        }
        missionManager.CancelStrangerWolfMission(gameObject);
    }
}
