/*
 * Describes a group to spawn: a name, an inclusive count range, a level offset and an optional pet
 * group spawned with it. The shorter constructors default the offset to 0 and give no pet.
 */
using UnityEngine;

public class MonsterSpawnInfo {
    public string Name;
    public int Min;
    public int Max;
    public int LevelModifier;
    public MonsterSpawnInfo Pet;
    public MonsterSpawnInfo(string name, int min, int max) : this(name, min, max, 0, null){}
    public MonsterSpawnInfo(string name, int min, int max, int lvlMod) : this(name, min, max, lvlMod, null){}
    public MonsterSpawnInfo(string name, int min, int max, int lvlMod, MonsterSpawnInfo pet){
        Name = name;
        Min = min;
        Max = max;
        LevelModifier = lvlMod;
        Pet = pet;
    }
}
