/*
 * Keeps static state that outlives scene loads: player stat counters, save category, current
 * episode and difficulty values. Assigning CurrentEpisode switches on or off every Behaviour
 * registered for episode two, so components must call RegisterBehaviour before the episode is set
 * to be affected. RuntimeWolfStats is a mutable copy of the save-game stat block, filled by
 * SetStats and written back through GetStats. HealthDropRate_ splits a health range into brackets:
 * Recalc gives each bracket its span, PointsPerSecond turns that span into a drain rate, and
 * GetCurrentHealthBracket picks the bracket for a health value.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Created to hold global variables in between multiple game loads.
/// </summary>
public class GlobalStated
{
    //singleton
    public static GlobalStated main;

    /// <summary>
    /// Stays null until PlayerStats is read or assigned.
    /// </summary>
    private static RuntimeWolfStats _wolfStats;

    private static SaveGameCategory saveCategory = SaveGameCategory.SinglePlayer;
    private static WQEpisode episode = WQEpisode.Ep1;
    private static List<Behaviour> ep1Components = new List<Behaviour>();
    private static List<Behaviour> ep2Components = new List<Behaviour>();

    /// <summary>
    /// Reading creates an empty stats object on first use, so callers of this property never see
    /// null.
    /// </summary>
    public static RuntimeWolfStats PlayerStats
    {
        get
        {
            if (_wolfStats == null)
                _wolfStats = new RuntimeWolfStats();

            return _wolfStats;
        }
        set
        {
            _wolfStats = value;
        }
    }

    /// <summary>
    /// Returns the field directly without the lazy creation, so this gives null if PlayerStats has
    /// never been read or assigned.
    /// </summary>
    public static RuntimeWolfStats GetStats()
    {
        return _wolfStats;
    }

    public static void DoSomething()
    {
    }

    #region Gameplay Attributes

    public static SaveGameCategory CurrentSaveCategory
    {
        get { return saveCategory; }
        set { saveCategory = value; }
    }

    public static WQEpisode CurrentEpisode
    {
        get { return episode; }
        set
        {
            episode = value;

            // Ep2 components are enabled only in episode two and only when networking is off or
            // the multiplayer type is RaisePups; for example Ep2 with networking on and any other
            // game type disables them, as does any other episode. Null entries are skipped, which
            // with Unity's overloaded comparison also covers destroyed components.
            if ((value == WQEpisode.Ep2) && (!GlobalState.DoNetworking || (NetworkController.multiplayerGameType == MultiplayerGameType.RaisePups)))
            {
                foreach (Behaviour c in ep2Components)
                    if (c != null) c.enabled = true;
            }
            else
            {
                foreach (Behaviour c in ep2Components)
                    if (c != null) c.enabled = false;
            }
        }
    }

    /// <summary>
    /// Any episode other than Ep2 goes to the first list; entries are appended without a duplicate
    /// check and never removed here.
    /// </summary>
    public static void RegisterBehaviour(Behaviour c, WQEpisode ep)
    {
        if (ep == WQEpisode.Ep2)
        {
            ep2Components.Add(c);
            return;
        }
        else
        {
            ep1Components.Add(c);
            return;
        }
    }

    /// <summary>
    /// Plain stored values with no clamping or range check on assignment.
    /// </summary>
    private static int difficultyLevel;
    private static int lowestDifficultyLevel;
    private static bool ignoreNextDifficultyChangeIfLoaded;

    public static int DifficultyLevel
    {
        get { return difficultyLevel; }
        set { difficultyLevel = value; }
    }

    public static int LowestDifficultyLevel
    {
        get { return lowestDifficultyLevel; }
        set { lowestDifficultyLevel = value; }
    }

    public static bool IgnoreNextDifficultyChangeIfLoaded
    {
        get { return ignoreNextDifficultyChangeIfLoaded; }
        set { ignoreNextDifficultyChangeIfLoaded = value; }
    }

    #endregion
}

public class RuntimeWolfStats
{
    public int elkHunts;
    public int cowElkKilled;
    public int bullElkKilled;
    public int coyotesKilled;
    public int haresKilled;
    public int carcassesFed;
    public int deaths; //grue and starving
    public int grizzliesChasedAway;
    public int cougarsChasedAway;
    public int pupKillersDefeated;
    public int grizzliesKilled;
    public int cougarsKilled;
    public int strangerWolfSurvivals;
    public int dispersalMateEncounters;
    public float timeInGame;

    public RuntimeWolfStats() { }

    /// <summary>
    /// Copies every counter from the save structure by value; this field list must stay in step
    /// with GetStats and ResetStats when a stat is added.
    /// </summary>
    public void SetStats(SaveGameFacade.WolfStats stats)
    {
        this.elkHunts = stats.elkHunts;
        this.cowElkKilled = stats.cowElkKilled;
        this.bullElkKilled = stats.bullElkKilled;
        this.coyotesKilled = stats.coyotesKilled;
        this.haresKilled = stats.haresKilled;
        this.carcassesFed = stats.carcassesFed;
        this.deaths = stats.deaths; //grue and starving
        this.grizzliesChasedAway = stats.grizzliesChasedAway;
        this.cougarsChasedAway = stats.cougarsChasedAway;
        this.pupKillersDefeated = stats.pupKillersDefeated;
        this.grizzliesKilled = stats.grizzliesKilled;
        this.cougarsKilled = stats.cougarsKilled;
        this.strangerWolfSurvivals = stats.strangerWolfSurvivals;
        this.dispersalMateEncounters = stats.dispersalMateEncounters;
        this.timeInGame = stats.timeInGame;
    }

    /// <summary>
    /// Builds a fresh save structure each call, so changing the returned object does not touch
    /// these counters.
    /// </summary>
    public SaveGameFacade.WolfStats GetStats()
    {
        return new SaveGameFacade.WolfStats
        {
            elkHunts = this.elkHunts,
            cowElkKilled = this.cowElkKilled,
            bullElkKilled = this.bullElkKilled,
            coyotesKilled = this.coyotesKilled,
            haresKilled = this.haresKilled,
            carcassesFed = this.carcassesFed,
            deaths = this.deaths,
            grizzliesChasedAway = this.grizzliesChasedAway,
            cougarsChasedAway = this.cougarsChasedAway,
            pupKillersDefeated = this.pupKillersDefeated,
            grizzliesKilled = this.grizzliesKilled,
            cougarsKilled = this.cougarsKilled,
            strangerWolfSurvivals = this.strangerWolfSurvivals,
            dispersalMateEncounters = this.dispersalMateEncounters,
            timeInGame = this.timeInGame
        };
    }

    /// <summary>
    /// Adds the given amount with no sign check, so a negative amount lowers the total.
    /// </summary>
    public void IncrementTimer(float amt)
    {
        this.timeInGame += amt;
    }

    public void ResetStats()
    {
        elkHunts = 0;
        cowElkKilled = 0;
        bullElkKilled = 0;
        coyotesKilled = 0;
        haresKilled = 0;
        carcassesFed = 0;
        deaths = 0;
        grizzliesChasedAway = 0;
        cougarsChasedAway = 0;
        pupKillersDefeated = 0;
        grizzliesKilled = 0;
        cougarsKilled = 0;
        strangerWolfSurvivals = 0;
        dispersalMateEncounters = 0;
        timeInGame = 0f;
    }
}


/// <summary>
/// One health bracket: a lower limit plus the time, in seconds, the bracket takes to drain from its
/// upper edge to its lower edge.
/// </summary>
[System.Serializable]
public class HealthDropRate_
{
    public float lowerHealthLimit;
    /// <summary>
    /// Zero until Recalc runs, so PointsPerSecond is zero before that.
    /// </summary>
    private float lowerUpperDelta;
    public float dropTimeInSecs = 30.0f;

    public float PointsPerSecond
    {
        get
        {
            // Example: a span of 25 with dropTimeInSecs 30 gives about 0.833 points per second; a
            // dropTimeInSecs of 0 gives infinity or NaN from float division.
            return lowerUpperDelta / dropTimeInSecs;
        }
        private set
        {
        } // nothing
    }

    /// <summary>
    /// The upper edge is the smallest lower limit in the list that is above this bracket's own,
    /// capped at maxHealth. Example with limits 0, 25, 50 and maxHealth 100: the 25 bracket gets
    /// upper 50 and span 25, the 50 bracket gets upper 100 and span 50. Brackets with an equal
    /// lower limit are ignored because the test is strict.
    /// </summary>
    public void Recalc(HealthDropRate_[] fullList, float maxHealth)
    {
        float myUpperLimit = maxHealth;
        foreach (HealthDropRate_ hdr in fullList)
        {
            if ((hdr.lowerHealthLimit > lowerHealthLimit) && (hdr.lowerHealthLimit < myUpperLimit))
                myUpperLimit = hdr.lowerHealthLimit;
        }
        lowerUpperDelta = myUpperLimit - lowerHealthLimit;
    }

    /// <summary>
    /// Picks the bracket with the highest lower limit strictly below health; with limits 0, 25, 50,
    /// health 30 gives the 25 bracket, health exactly 25 gives the 0 bracket, and health 0 gives
    /// null. Order in the array matters only for equal limits, where the first one wins.
    /// </summary>
    public static HealthDropRate_ GetCurrentHealthBracket(float health, HealthDropRate_[] healthDropBrackets)
    {
        float lastHighest = -1.0f;
        HealthDropRate_ best = null;
        foreach (HealthDropRate_ hdr in healthDropBrackets)
        {
            if ((health > hdr.lowerHealthLimit) && (hdr.lowerHealthLimit > lastHighest))
            {
                best = hdr;
                lastHighest = hdr.lowerHealthLimit;
            }
        }
        return best;
    }
}
