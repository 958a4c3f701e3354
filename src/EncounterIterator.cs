/*
 * Hands out the wandering-monster encounters for the current floor in random order without
 * repeats, refilling the pool from WanderingMonsters once every entry has been drawn. The floor is
 * read when the shared instance is first created and again at each refill, not on every call to
 * Next.
 */
using System.Collections.Generic;
using UnityEngine;

public class EncounterIterator {
    private static EncounterIterator _instance;

    private List<MonsterSpawnInfo> encountersInfo;

    public EncounterIterator() {
        this.encountersInfo = WanderingMonsters.Instance.GetEncountersForLevel(GameManager.Instance.CurrentGameState.CurrentFloor);
    }

    public static EncounterIterator Instance {
        get {
            if(_instance == null) {
               _instance = new EncounterIterator();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Next needs a non-empty pool, since Range(0, Count) has an exclusive upper bound and the
    /// result is used as an index.
    /// </summary>
    public MonsterSpawnInfo Next() {
        MonsterSpawnInfo nextEncounter = encountersInfo[Random.Range(0, encountersInfo.Count)];
        // Remove takes out the first equal entry, so one draw consumes one entry even if the pool
        // holds duplicates.
        encountersInfo.Remove(nextEncounter);

        if(encountersInfo.Count == 0) {
            encountersInfo = WanderingMonsters.Instance.GetEncountersForLevel(GameManager.Instance.CurrentGameState.CurrentFloor);
        }

        return nextEncounter;
    }
}
