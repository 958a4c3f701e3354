/*
 * Lazily created singleton holding a table of wandering monster groups per level, plus the code
 * that turns a group into Encounter objects. The constructor registers the groups level by level.
 * GetEncountersForLevel hands out a copy of one level's list. SpawnMonstersFromInfo rolls a count
 * for a group, sets each monster's level from the current floor, then recurses into the group's
 * pet chain.
 */
using System.Collections.Generic;
using UnityEngine;

public class WanderingMonsters{
    static WanderingMonsters _instance;
    /// <summary>
    /// Keys are the levels registered in the constructor, 0 to 9. Each list keeps its insertion
    /// order.
    /// </summary>
    public Dictionary<int, List<MonsterSpawnInfo>> encounters;
    /// <summary>
    /// Pets can nest several deep, and every member of a chain is spawned along with its leader.
    /// </summary>
    public WanderingMonsters(){
        encounters = new Dictionary<int, List<MonsterSpawnInfo>>();
        // Level 0 encounters
        this.addEncounter(0, new MonsterSpawnInfo("马蝇", 5, 6));
        this.addEncounter(0, new MonsterSpawnInfo("老鼠", 4, 5));
        this.addEncounter(0, new MonsterSpawnInfo("野狗", 3, 4));
        this.addEncounter(0, new MonsterSpawnInfo("小鬼", 3, 3, 1));
        this.addEncounter(0, new MonsterSpawnInfo("小偷", 2, 2, 1));
        // Level 1 encounters
        this.addEncounter(1, new MonsterSpawnInfo("强盗", 1, 1, 3));
        this.addEncounter(1, new MonsterSpawnInfo("乌鸦", 4, 5, 0));
        this.addEncounter(1, new MonsterSpawnInfo("豺狼野蛮人", 2, 2, 0, new MonsterSpawnInfo("老鼠", 3, 4, -1)));
        this.addEncounter(1, new MonsterSpawnInfo("狼人勇士", 1, 1, 2, new MonsterSpawnInfo("豺狼野蛮人", 1, 1, 1)));
        this.addEncounter(1, new MonsterSpawnInfo("豺狼萨满", 1, 1, 1, new MonsterSpawnInfo("狼人勇士", 2, 3)));
        // Level 2 encounters
        this.addEncounter(2, new MonsterSpawnInfo("石鼠", 5, 6));
        this.addEncounter(2, new MonsterSpawnInfo("小鬼隐士", 1, 1, 2, new MonsterSpawnInfo("闪现犬", 2, 3, -1)));
        this.addEncounter(2, new MonsterSpawnInfo("狼", 4, 5));
        this.addEncounter(2, new MonsterSpawnInfo("小鬼弓箭手", 1, 2, 0, new MonsterSpawnInfo("小鬼仆从", 2, 3, -1)));
        this.addEncounter(2, new MonsterSpawnInfo("皮吉翁", 2, 2, 0));
        // Level 3 encounters
        this.addEncounter(3, new MonsterSpawnInfo("岩浆巨魔", 1, 1, 2, new MonsterSpawnInfo("熔岩蜘蛛", 2, 2, 1)));
        this.addEncounter(3, new MonsterSpawnInfo("魔鬼", 1, 1, 5, new MonsterSpawnInfo("天使", 1, 1, 3)));
        // Level 4 encounters
        this.addEncounter(4, new MonsterSpawnInfo("红斗蓬", 1, 1, 0, new MonsterSpawnInfo("土匪", 2, 3, -1)));
        this.addEncounter(4, new MonsterSpawnInfo("格纳西流氓", 1, 1, 1, new MonsterSpawnInfo("格纳西暴徒", 2, 3, 0)));
        this.addEncounter(4, new MonsterSpawnInfo("吸血蝙蝠", 5, 6, -1));
        this.addEncounter(4, new MonsterSpawnInfo("黑寡妇", 4, 5, -1));
        this.addEncounter(4, new MonsterSpawnInfo("法老王", 1, 2, 0, new MonsterSpawnInfo("木乃伊", 2, 3)));
        // Level 5 encounters
        this.addEncounter(5, new MonsterSpawnInfo("蓝色软泥", 1, 1, 10));
        this.addEncounter(5, new MonsterSpawnInfo("妖怪", 1, 1));
        this.addEncounter(5, new MonsterSpawnInfo("褐牛头怪", 2, 3, 0, new MonsterSpawnInfo("灰牛头怪", 1, 1, 1)));
        this.addEncounter(5, new MonsterSpawnInfo("幽灵", 3, 4));
        this.addEncounter(5, new MonsterSpawnInfo("眼镜蛇", 3, 4, 0));
        // Level 6 encounters
        this.addEncounter(6, new MonsterSpawnInfo("火焰石魔", 1, 1, 4, new MonsterSpawnInfo("石魔像", 2, 2, 1)));
        this.addEncounter(6, new MonsterSpawnInfo("亡灵巫师", 1, 1, 4, new MonsterSpawnInfo("骷髅", 3, 3)));
        // Level 7 encounters
        this.addEncounter(7, new MonsterSpawnInfo("绿泥", 2, 3, 1));
        this.addEncounter(7, new MonsterSpawnInfo("动画树", 1, 1, 4));
        this.addEncounter(7, new MonsterSpawnInfo("波利萨满", 1, 1, 0, new MonsterSpawnInfo("波利妈妈", 1, 1, 0, new MonsterSpawnInfo("波利战士", 2, 2))));
        this.addEncounter(7, new MonsterSpawnInfo("水滴", 5, 6, 1));
        this.addEncounter(7, new MonsterSpawnInfo("僵尸", 4, 5, 1));
        // Level 8 encounters
        this.addEncounter(8, new MonsterSpawnInfo("密客", 1, 1));
        this.addEncounter(8, new MonsterSpawnInfo("火滴", 5, 6, 1));
        this.addEncounter(8, new MonsterSpawnInfo("黑暗幽灵", 1, 1, 1));
        this.addEncounter(8, new MonsterSpawnInfo("女巫", 1, 1, 0, new MonsterSpawnInfo("蓝女巫", 1, 1, 0)));
        this.addEncounter(8, new MonsterSpawnInfo("旁观者", 1, 1, 1, new MonsterSpawnInfo("眼球群", 3, 4)));
        // Level 9 encounters
        this.addEncounter(9, new MonsterSpawnInfo("亡灵领主", 1, 1, 6, new MonsterSpawnInfo("狰狞收割者", 1, 1, 6, new MonsterSpawnInfo("骷髅战士", 1, 1, 2, new MonsterSpawnInfo("骷髅弓箭手", 1, 1, 2)))));
    }

    public static WanderingMonsters Instance {
        get {
            if(_instance == null){
                _instance = new WanderingMonsters();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Creates a level's list the first time that level is used.
    /// </summary>
    void addEncounter(int level, MonsterSpawnInfo spawnInfo){
        if( !this.encounters.TryGetValue(level, out List<MonsterSpawnInfo> existingSpawns) ){
            existingSpawns = new List<MonsterSpawnInfo>();
            this.encounters.Add(level, existingSpawns);
        }
        existingSpawns.Add(spawnInfo);
    }

    /// <summary>
    /// Returns a new list, so callers can reorder or remove entries without changing the table. The
    /// MonsterSpawnInfo objects themselves are shared. An unregistered level yields an empty list
    /// rather than null.
    /// </summary>
    public List<MonsterSpawnInfo> GetEncountersForLevel(int level){
        if(this.encounters.ContainsKey(level)){
            if(this.encounters.TryGetValue(level, out List<MonsterSpawnInfo> result)){
                return new List<MonsterSpawnInfo>(result);
            }
        }
        return new List<MonsterSpawnInfo>();
    }

    /// <summary>
    /// Returns a fresh one-member group that is not stored in the table.
    /// </summary>
    public MonsterSpawnInfo getEnder(){
        return new MonsterSpawnInfo("Card Crusader", 1, 1);
    }

    public List<Encounter> SpawnMonstersFromInfo(MonsterSpawnInfo msi){
        List<Encounter> result = new List<Encounter>();
        // Int Random.Range excludes its maximum, so the +1 makes Max inclusive: Min 4 and Max 5
        // roll either 4 or 5.
        int howMany = Random.Range(msi.Min, msi.Max+1);
        for(int i=0; i<howMany; i++){
            // OrigLocation is left at (0,0) here.
            Encounter e = new Encounter(msi.Name, new Vector2Int(0,0));
            // On floor 2 with modifier -1 the level is 2. On floor 0 with modifier -1 it would be
            // 0, which the next line clamps to 1.
            e.level = GameManager.Instance.CurrentGameState.CurrentFloor + msi.LevelModifier + 1;
            if(e.level < 1){ e.level = 1; }
            result.Add(e);
        }
        // A pet's own LevelModifier is applied to the floor, not added to its leader's. The
        // level-9 chain of four single-count groups yields four encounters, leader first.
        if(msi.Pet != null){
            result.AddRange(SpawnMonstersFromInfo(msi.Pet));
        }
        return result;
    }
}
