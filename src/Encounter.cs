/*
 * Serializable record of one monster on a floor: its name, level, state, original grid location
 * and a turn counter. New encounters start sleeping with the counter at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Encounter{
    public string EnemyName;
    public MonsterState State;
    public Vector2Int OrigLocation;
    public int level;
    public Dictionary<Vector2Int, Encounter> encounterSet;
    [NonSerialized]
    public GameObject FloorObject;
    public int TurnsStandingStill;
    public Encounter(string enemyName, Vector2Int origLoc){
        this.EnemyName = enemyName;
        this.State = MonsterState.Sleeping;
        this.OrigLocation = origLoc;
        this.TurnsStandingStill = 0;
    }
}
