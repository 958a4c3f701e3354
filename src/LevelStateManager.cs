/*
 * Holds the live state of the current floor, runs the monster turn, and tracks a crosshair square.
 * The live state is encounters, doors, treasures, buyables and signs, each keyed by grid square.
 * LoadFromFloorObject writes a Floor into tilemaps and prefabs, SaveToFloorObject captures one,
 * and Clear wipes tiles, spawned objects and dictionaries in between. Each TakeMonsterTurn removes
 * last turn's awoken markers, moves aggroed monsters toward the player and leashed ones home,
 * wakes sleeping groups in range and sight, then leashes aggroed monsters that stalled or strayed.
 * Other managers, such as LightingManager reading Doors, reach it through the static Instance
 * field.
 */
using DivineFavor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LevelStateManager : MonoBehaviour
{
    public static LevelStateManager Instance;

    /// <summary>
    /// Encounter at each occupied grid square; MoveEncounter rekeys entries as monsters walk, so
    /// keys follow each monster's current square.
    /// </summary>
    public Dictionary<Vector2Int, Encounter> Encounters;
    public Dictionary<Vector2Int, Door> Doors;
    public Dictionary<Vector2Int, Treasure> Treasures;
    public Dictionary<Vector2Int, string> Buyables;
    public Dictionary<Vector2Int, string> Signs;

    public GameObject shopkeepObj;

    /// <summary>
    /// World-space shift added on top of FloorUtils.PrefabOffset, placing the awoken marker up and
    /// to the right of the monster.
    /// </summary>
    public static Vector3 AwokenSymbolOffset = new Vector3(.2f, .3f, 0); 

    public int seed;

    private GameObject awokenSymbol;
    /// <summary>
    /// Markers spawned by wakeUpMonsterGroup; they stay until the next ClearAwokenSymbols call.
    /// </summary>
    private List<GameObject> awokenSymbols;

    /// <summary>
    /// Last square passed to SetCrosshair; only this one is remembered for removal.
    /// </summary>
    private Vector2Int currentCrosshairCoords;
    private TileBase crosshairTile;

    private void Awake()
    {
        // Any earlier instance has its component destroyed, so the newest LevelStateManager
        // becomes Instance.
        if (Instance != this)
        {
            Destroy(Instance);
        }

        Instance = this;
        awokenSymbol = Resources.Load("Prefabs/awoken_symbol2") as GameObject;
        awokenSymbols = new List<GameObject>();

        crosshairTile = Resources.Load("Tiles/Lighting/Crosshair") as TileBase;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (GameManager.Instance.IsDebugMode() && !GameManager.Instance.DebugMonstersAggro)
        {
            // A wake distance of zero means only a monster at zero distance could pass the range
            // check, so debug runs without aggro leave monsters asleep.
            MonsterWakeDistance = 0;
        }
    }

    public void Clear()
    {
        if (GameManager.Instance.GameGrid != null)
        {
            foreach (Tilemap tm in GameManager.Instance.GameGrid.GetComponentsInChildren<Tilemap>())
            {
                tm.ClearAllTiles();
            }
        }

        if (Encounters != null)
        {
            foreach (KeyValuePair<Vector2Int, Encounter> kv in Encounters)
            {
                // Monster objects are destroyed before the dictionary is replaced, since nothing
                // here references them afterwards.
                GameObject.Destroy(kv.Value.FloorObject);
            }
        }

        GameObject.Destroy(shopkeepObj);

        // Fresh dictionaries are assigned rather than the old ones cleared, so a Floor saved
        // earlier keeps its own contents.
        Encounters = new Dictionary<Vector2Int, Encounter>();
        Doors = new Dictionary<Vector2Int, Door>();
        Treasures = new Dictionary<Vector2Int, Treasure>();
        Buyables = new Dictionary<Vector2Int, string>();
        Signs = new Dictionary<Vector2Int, string>();
    }

    public Floor SaveToFloorObject()
    {
        // The Floor receives references to the live dictionaries, not copies, so changes made
        // before the next Clear also show up in it.
        return new Floor(GameManager.Instance.GameGrid, FloorGeneration.GetMaxBound())
        {
            PlayerCurrentCoords = PlayerCharacterController.Instance.PlayerCurrentCoords,
            Encounters = Encounters,
            Doors = Doors,
            Treasures = Treasures,
            Buyables = Buyables,
            Signs = Signs,
            seed = seed,
        };
    }

    public void LoadFromFloorObject(Floor f)
    {
        FloorGeneration.Instance.LoadTilesetForCurrentFloor();
        Encounters = f.Encounters;
        Doors = f.Doors;
        Treasures = f.Treasures;
        Buyables = f.Buyables;
        Signs = f.Signs;
        seed = f.seed;

        PlayerCharacterController.Instance.PlayerCurrentCoords = f.PlayerCurrentCoords;

        // GridEntries is stored offset by MaxBound: with MaxBound 50, square a = -50 reads index 0
        // and a = 49 reads index 99; the upper bound is exclusive, so square 50 is never read.
        for (int a = -f.MaxBound; a < f.MaxBound; a += 1)
        {
            for (int b = -f.MaxBound; b < f.MaxBound; b += 1)
            {
                GridEntry entry = f.GridEntries[f.MaxBound + a, f.MaxBound + b];
                Vector3Int set = new Vector3Int(a, b, 0);

                if (entry.Type != FunctionalType.None)
                {
                    // Every non-None square gets its functional tile, which LightingManager reads
                    // to decide what blocks sight; the branches below add the visible tile for
                    // that type.
                    GameManager.FunctionalTilemap.SetTile(set, FunctionalTileTypes.Instance.FunctionalTileFromType(entry.Type));

                    if (entry.Type == FunctionalType.Wall)
                    {
                        GameManager.WallsTilemap.SetTile(set, FloorGeneration.Instance.WallTile);
                    }
                    else if (entry.Type == FunctionalType.Door)
                    {
                        Door thisDoor;
                        // The door's open flag in Doors decides which door sprite is drawn.
                        Doors.TryGetValue(new Vector2Int(a, b), out thisDoor);

                        TileBase tile;
                        if (thisDoor.open)
                        {
                            tile = FurnitureTileTypes.Instance.DoorOpenTile;
                        }
                        else
                        {
                            tile = FurnitureTileTypes.Instance.DoorClosedTile;
                        }

                        GameManager.DoorsTilemap.SetTile(set, tile);
                    }
                    else if (entry.Type == FunctionalType.Entrance)
                    {
                        GameManager.WallsTilemap.SetTile(set, FloorGeneration.Instance.EntranceTile);
                    }
                    else if (entry.Type == FunctionalType.Exit)
                    {
                        GameManager.WallsTilemap.SetTile(set, FloorGeneration.Instance.ExitTile);
                    }
                    else if (entry.Type == FunctionalType.Shopkeeper)
                    {
                        // The shopkeeper instance is kept in shopkeepObj so Clear can destroy it.
                        shopkeepObj = Instantiate(Resources.Load("Prefabs/Shopkeeper"), TilemapUtils.GridCoordsToWorldCoords(new Vector2(a, b)) + FloorUtils.PrefabOffset, Quaternion.identity) as GameObject;
                    }
                }
                
                // A code of -1 means no floor tile at that square; furniture uses the same
                // convention below.
                if (entry.FloorTileCode != -1)
                {
                    GameManager.FloorTilemap.SetTile(set, TileCodeLookup.Instance.GetTileByCode(entry.FloorTileCode));
                }

                if (entry.FurnitureTileCode != -1)
                {
                    GameManager.FurnitureTilemap.SetTile(set, TileCodeLookup.Instance.GetTileByCode(entry.FurnitureTileCode));
                }

                if (entry.Explored)
                {
                    // Explored squares lose their fog tile so previously seen areas stay revealed.
                    GameManager.FogOfWarTilemap.SetTile(set, null);
                }
            }
        }

        // Monsters are spawned after the grid is rebuilt, each storing its new object in
        // FloorObject.
        foreach (KeyValuePair<Vector2Int, Encounter> kv in Encounters)
        {
            SpawnEncounterPrefab(kv.Key, kv.Value);
        }
    }

    public void SpawnEncounterPrefab(Vector2Int coords, Encounter e)
    {
        // Looks up the prefab by the encounter's enemy name and places it at the square's world
        // position plus PrefabOffset.
        string prefabName = Creatures.GetInstance().GetByName(e.EnemyName).prefab;
        GameObject enemyPrefab = Instantiate(Resources.Load("Prefabs/" + prefabName), TilemapUtils.GridCoordsToWorldCoords(coords) + FloorUtils.PrefabOffset, Quaternion.identity) as GameObject;

        // Some monsters can randomly face either left or right
        if (Random.Range(0, 2) == 1)
        {
            // Random.Range with int arguments excludes the upper bound, giving 0 or 1, so about
            // half of spawns negate their x scale.
            enemyPrefab.transform.localScale = new Vector3(-1 * enemyPrefab.transform.localScale.x, enemyPrefab.transform.localScale.y, enemyPrefab.transform.localScale.z);
        }

        e.FloorObject = enemyPrefab;
    }

    public void ClearAwokenSymbols()
    {
        if (awokenSymbols != null && awokenSymbols.Count > 0)
        {
            foreach (GameObject symbol in awokenSymbols)
            {
                GameObject.Destroy(symbol);
            }
        }

        // Always ends with an empty list, even when awokenSymbols was null.
        awokenSymbols = new List<GameObject>();
    }

    public void TakeMonsterTurn()
    {
        // Markers from the previous turn are removed first, so each one shows for a single monster
        // turn.
        ClearAwokenSymbols();

        // Moving first means a monster woken this turn waits until the next turn to move, and
        // leashing last judges positions after this turn's steps.
        MoveMonsters();
        wakeUpNearbyMonsters(PlayerCharacterController.Instance.PlayerCurrentCoords);
        leashMonsters();
    }

    /// <summary>
    /// Not const because Start may set it to zero in debug mode.
    /// </summary>
    private float MonsterWakeDistance = 4;
    private const float MonsterLeashLimit = 7;
    private const int MonsterPatience = 3;

    private void leashMonsters()
    {
        foreach (KeyValuePair<Vector2Int, Encounter> kv in Instance.Encounters)
        {
            var k = kv.Key;
            var v = kv.Value;

            if (v.State != MonsterState.Aggroed)
            {
                continue;
            }

            // Example: with patience 3, an aggroed monster that failed to step for three turns in
            // a row, or ends more than 7 from its origin, turns back. TurnsStandingStill rises
            // each MoveMonsters call and is reset only by a successful step.
            if (v.TurnsStandingStill >= MonsterPatience || FloorUtils.RealDistBetween(v.OrigLocation, k) > MonsterLeashLimit)
            {
                v.State = MonsterState.Leashed;
            }
        }
    }

    private void wakeUpNearbyMonsters(Vector2 coords)
    {
        foreach (KeyValuePair<Vector2Int, Encounter> kv in Instance.Encounters)
        {
            var k = kv.Key;
            var v = kv.Value;

            if (v.State != MonsterState.Sleeping)
            {
                continue;
            }

            // Player coordinates are truncated to ints before measuring.
            var dist = FloorUtils.RealDistBetween(new Vector2Int((int) coords.x, (int) coords.y), k);

            // LineOfSight also updates the vision and fog tilemaps as a side effect, through its
            // plotLineOfSight callback.
            if (dist <= MonsterWakeDistance && LightingManager.Instance.LineOfSight(PlayerCharacterController.Instance.PlayerCurrentCoords, k))
            {
                PlayerCharacterController.Instance.StopCharacterMoving();

                NoiseMaker.Instance.Play("Perk Up");

                // The whole group wakes, not only the monster that saw the player.
                wakeUpMonsterGroup(v);
            }
        }
    }

    private void wakeUpMonsterGroup(Encounter enc)
    {
        // Each member becomes Aggroed with its patience counter reset and gets an awoken marker
        // over its square.
        foreach (KeyValuePair<Vector2Int, Encounter> member in enc.encounterSet)
        {
            member.Value.State = MonsterState.Aggroed;
            member.Value.TurnsStandingStill = 0;

            awokenSymbols.Add(Instantiate(
                awokenSymbol,
                TilemapUtils.GridCoordsToWorldCoords(member.Key) 
                + AwokenSymbolOffset
                + FloorUtils.PrefabOffset,
                Quaternion.identity));
        }
    }

    public void MoveMonsters()
    {
        // Monsters are sorted into separate dictionaries first because moving one removes and
        // re-adds keys in Encounters, and changing a Dictionary while enumerating it throws.
        Dictionary<Vector2Int, Encounter> aggroed = new Dictionary<Vector2Int, Encounter>();
        Dictionary<Vector2Int, Encounter> leashed = new Dictionary<Vector2Int, Encounter>();

        foreach (KeyValuePair<Vector2Int, Encounter> ec in Encounters)
        {
            // Every encounter, sleeping ones too, counts a turn standing still here;
            // moveMonsterToSquare resets the count on an actual step.
            ec.Value.TurnsStandingStill++;
            switch(ec.Value.State)
            {
                case MonsterState.Aggroed:
                    aggroed.Add(ec.Key, ec.Value);
                    break;
                case MonsterState.Leashed:
                    leashed.Add(ec.Key, ec.Value);
                    break;
            }
        }

        // Aggroed monsters move before leashed ones, so they get first claim on contested squares.
        foreach (KeyValuePair<Vector2Int, Encounter> ec in aggroed)
        {
            moveMonsterAggro(ec.Key, ec.Value);
        }

        foreach (KeyValuePair<Vector2Int, Encounter> ec in leashed)
        {
            moveMonsterLeashed(ec.Key, ec.Value);
        }
    }

    private void moveMonsterAggro(Vector2Int coords, Encounter enc)
    {
        // Element 0 of the path is taken as the next square; an empty path leaves the monster in
        // place, which still counts toward its patience.
        List<Vector2Int> shortestPathToPlayer = FloorUtils.Instance.FindPath(coords, PlayerCharacterController.Instance.PlayerCurrentCoords);

        if (shortestPathToPlayer.Count == 0)
        {
            return;
        }

        Vector2Int moveTo = shortestPathToPlayer[0];

        // Reaching the player's square starts a battle against the whole group instead of moving.
        if (moveTo == PlayerCharacterController.Instance.PlayerCurrentCoords)
        {
            GameManager.Instance.CurrentEncounters = enc.encounterSet;
            PlayerCharacterController.Instance.SwitchToBattleMode();
            return;
        }

        moveMonsterToSquare(enc, coords, moveTo);
    }

    private void moveMonsterLeashed(Vector2Int coords, Encounter enc)
    {
        List<Vector2Int> shortestPathHome = FloorUtils.Instance.FindPath(coords, enc.OrigLocation);

        // An empty path home puts the monster back to Sleeping, so wakeUpNearbyMonsters can wake
        // it again.
        if (shortestPathHome.Count == 0)
        {
            enc.State = MonsterState.Sleeping;
            return;
        }

        Vector2Int moveTo = shortestPathHome[0];

        moveMonsterToSquare(enc, coords, moveTo);
    }

    private void moveMonsterToSquare(Encounter enc, Vector2Int src, Vector2Int dest)
    {
        // An occupied square blocks the step, so the monster's TurnsStandingStill keeps growing.
        if (Encounters.ContainsKey(dest))
        {
            return;
        }

        enc.TurnsStandingStill = 0;
        Vector3 destWorldCoords = TilemapUtils.GridCoordsToWorldCoords(dest) + FloorUtils.PrefabOffset;

        // The animation runs as a coroutine while the dictionaries are updated at once, so game
        // state is ahead of the drawn position.
        StartCoroutine(FloorUtils.Instance.MoveFloorObject(enc.FloorObject, destWorldCoords, PlayerCharacterController.Instance.FloorMoveSpeed + .1f));

        MoveEncounter(enc, src, dest);

        NoiseMaker.Instance.PlayMonsterWalkingSound();

        // A step right sets x scale to -1 and a step left to 1; vertical steps keep the current
        // facing. This replaces any spawn-time flip.
        if (dest.x - src.x == 1)
        {
            enc.FloorObject.transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (dest.x - src.x == -1)
        {
            enc.FloorObject.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void MoveEncounter(Encounter enc, Vector2Int src, Vector2Int dest)
    {
        // Dictionary.Add throws on an existing key, so callers must ensure dest is free;
        // moveMonsterToSquare checks Encounters beforehand.
        Encounters.Remove(src);
        Encounters.Add(dest, enc);

        // The group's own set is rekeyed too, so a battle started from moveMonsterAggro gets
        // current squares.
        enc.encounterSet.Remove(src);
        enc.encounterSet.Add(dest, enc);
    }

    public void SetCrosshair(Vector2Int coords)
    {
        currentCrosshairCoords = coords;
        GameManager.UIIndicatorsTilemap.SetTile(new Vector3Int(coords.x, coords.y, 0), crosshairTile);
    }

    public void RemoveCurrentCrosshair()
    {
        // Only the last crosshair square is cleared.
        GameManager.UIIndicatorsTilemap.SetTile(new Vector3Int(currentCrosshairCoords.x, currentCrosshairCoords.y, 0), null);
    }
}
