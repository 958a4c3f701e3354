/*
 * Builds one dungeon floor on the shared GameManager tilemaps and records its doors, encounters,
 * treasures, shop items and signs in LevelStateManager. GenerateNewFloor seeds Unity's Random,
 * fills a square from -19 to 19 with functional walls, and carves rooms and L-shaped corridors
 * into it. It then tidies walls and doors with a GameOfLife pass and paints floor, wall and door
 * art from the floor's tileset. Rooms get roles by list order: the first is the entrance, the next
 * is the shop on shop floors, and a furthest or last room becomes the exit or end room. The
 * leftover rooms get encounters, chests and breakable decorations, or fixed tutorial content;
 * later placements skip cells with a functional tile or an entry in LevelStateManager.Encounters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Tilemaps;
using DivineFavor;

public class FloorGeneration
{
    /// <summary>
    /// Created on the first read of Instance and reused after that, so rooms, shopkeeperRoom and
    /// the potion flag persist between floors until overwritten.
    /// </summary>
    private static FloorGeneration   _instance;
    /// <summary>
    /// Rebuilt by generateRooms for each floor in creation order. makeSpecialRooms takes index 0 as
    /// the entrance and the next room as the shop, and addTutorialContent addresses rooms 1 to 6 by
    /// index.
    /// </summary>
    List<Room> rooms;
    private Room shopkeeperRoom;
    /// <summary>
    /// Indexed by zero-based floor, so floors 2, 5 and 8 have a shop. The shop stocks a Health
    /// Potion, and GenerateNewFloor also marks the chest potion as already placed on these floors.
    /// </summary>
    private bool[] levelHasShopkeeper =
    {
        false, false, true, false, false, true, false, false, true, false,
    };

    /// <summary>
    /// While false, the next chest built by placeTreasureChest gets a Health Potion as its first
    /// card and sets this flag, so a floor gets at most one potion from chests.
    /// </summary>
    private bool alreadyPutHealthPotionInFloor;

    //Public
    public TileBase DoorTile;
    /// <summary>
    /// Null until LoadTilesetForCurrentFloor runs, so the tile properties below and doorsAndFloors
    /// need that call first.
    /// </summary>
    public TileSet currTileSet;
    /// <summary>
    /// Ten tilesets, one for each zero-based floor index. LoadTilesetForCurrentFloor indexes this
    /// list directly, so floor 10 or above throws.
    /// </summary>
    private List<TileSet> tilesets;

    public FloorGeneration()
    {
        rooms = new List<Room>();
        // Door art comes from FurnitureTileTypes and stays the same for every tileset;
        // doorsAndFloors paints it on the doors tilemap.
        DoorTile = FurnitureTileTypes.Instance.DoorClosedTile;
        tilesets = new List<TileSet>();
        tilesets.Add(new TileSet("BlueFloorTileset"));
        tilesets.Add(new TileSet("MossyBrownTileset"));
        tilesets.Add(new TileSet("BrownLibraryTileset"));
        tilesets.Add(new TileSet("FireTileset"));
        tilesets.Add(new TileSet("DarkBlueTileset"));
        tilesets.Add(new TileSet("HedgeMazeTileset"));
        tilesets.Add(new TileSet("GraveyardTileset"));
        tilesets.Add(new TileSet("SkullbrickTileset"));
        tilesets.Add(new TileSet("SandyTileset"));
        tilesets.Add(new TileSet("SnowyGrayTileset"));
    }

    public static  FloorGeneration Instance
    {
        get
        {
            if (_instance == null)
                _instance = new FloorGeneration();
            return _instance;
        }
    }

    /// <summary>
    /// Forwarded from currTileSet; reading these before a tileset is loaded throws
    /// NullReferenceException.
    /// </summary>
    public TileBase WallTile
    {
        get
        {
            return currTileSet.WallTile;
        }
    }
    public TileBase EntranceTile
    {
        get
        {
            return currTileSet.EntranceTile;
        }
    }
    public TileBase ExitTile
    {
        get
        {
            return currTileSet.ExitTile;
        }
    }
    public List<TileBase> FloorTiles
    {
        get
        {
            return currTileSet.FloorTiles;
        }
    }



    /// <summary>
    /// Called at the start of GenerateNewFloor, before any tile is painted.
    /// </summary>
    public void LoadTilesetForCurrentFloor()
    {
        int currentFloor = GameManager.Instance.CurrentGameState.CurrentFloor;
        currTileSet = tilesets[currentFloor];
    }

    //NUMBERS

    private int[] encountersPerFloor = { 3, 3, 3, 1, 3, 3, 1, 3, 3, 1 };


    /// <summary>
    /// Integer Random.Range excludes its upper bound, so room width and height each fall between 4
    /// and 6.
    /// </summary>
    public const int MIN_ROOM_SIZE = 4;
    public const int MAX_ROOM_SIZE = 7;
    /// <summary>
    /// Random room centres are drawn from -12 to 11, and the compass points of parseDirectionInt
    /// lie at most 13 cells out, all inside the 19-cell bound.
    /// </summary>
    public const int MAX_ROOM_LOCATION = 12;

    /// <summary>
    /// On normal floors generateRooms makes at least this many placement attempts per encounter.
    /// </summary>
    public const int ROOM_ATTEMPTS_MULTIPLIER = 3;

    /// <summary>
    /// Number of distinct items a shop stocks, its Health Potion included.
    /// </summary>
    public const int numItemsInShop = 12;

    //Cellular Automata
    public const int BirthLimit = 3;
    public const int DeathLimit = 2;

    /// <summary>
    /// Tutorial floors place one room at each compass direction from 0 to 6, and
    /// carveCorridorsInOrder and addTutorialContent index the rooms in that order.
    /// </summary>
    public const int NumTutorialRooms = 7;
    /// <summary>
    /// Half-width of the playable square: the loops run from -19 to 19 inclusive, 39 cells per
    /// side.
    /// </summary>
    public static int GetMaxBound()
    {
        return 19;
    }

    /// <summary>
    /// Order matters. Rooms must exist before corridors are carved, and the door cleanup must
    /// finish before roles are assigned. Roles come before encounters and decorations, which skip
    /// cells that are already taken.
    /// </summary>
    public void GenerateNewFloor()
    {
        // A non-zero DebugFloorGenSeed in debug mode is used as the seed, otherwise the clock's
        // milliseconds cast to int. The seed is logged and passed to Random.InitState, so the
        // Random calls that follow are driven by it.
        if (GameManager.Instance.IsDebugMode() && GameManager.Instance.DebugFloorGenSeed != 0)
        {
            LevelStateManager.Instance.seed = GameManager.Instance.DebugFloorGenSeed;
        }
        else
        {
            LevelStateManager.Instance.seed = (int)PlayerCharacterController.CurrentTimeMillis();
        }
        Debug.Log("seed: " + LevelStateManager.Instance.seed);
        Random.InitState(LevelStateManager.Instance.seed);

        // True on tutorial, boss and shop floors, so those floors get no guaranteed Health Potion
        // chest.
        alreadyPutHealthPotionInFloor = GameManager.isTutorial || isBossLevel() || levelHasShopkeeper[GameManager.Instance.CurrentGameState.CurrentFloor];
        AnalyticsEvent.LevelStart(GameManager.Instance.CurrentGameState.CurrentFloor);
        LoadTilesetForCurrentFloor();
        fillFloorSolid();
        generateRooms();
        doorsAndFloors();
        var remainingRooms = makeSpecialRooms();

        if(GameManager.isTutorial)
        {
            addTutorialContent();
        }
        else
        {
            addEncounters(remainingRooms);
            
            placeDecorations();
        }
    }

    /// <summary>
    /// Turns every cell of the square into a functional wall; generateRoomAt and the corridor
    /// carving later set cells to null to open them. row is used as x and col as y.
    /// </summary>
    void fillFloorSolid()
    {
        int SIZE = GetMaxBound();
        for (int row = -SIZE; row <= SIZE; row++)
        {
            for (int col = -SIZE; col <= SIZE; col++)
            {
                Vector3Int cell = new Vector3Int(row, col, 0);
                GameManager.FunctionalTilemap.SetTile(cell, FunctionalTileTypes.Instance.WallTile);
            }
        }
    }

    /// <summary>
    /// Floors 3, 6 and 9. Floor 9 is also the final floor by isFinalLevel, and each of these floors
    /// has one encounter in encountersPerFloor.
    /// </summary>
    private bool isBossLevel()
    {
        int currentFloor = GameManager.Instance.CurrentGameState.CurrentFloor;
        return currentFloor == 3 || currentFloor == 6 || currentFloor == 9; // floor is zero-indexed
    }

    /// <summary>
    /// The last index of encountersPerFloor, which is floor 9.
    /// </summary>
    private bool isFinalLevel()
    {
        return GameManager.Instance.CurrentGameState.CurrentFloor == encountersPerFloor.Count() - 1; // floor is zero-indexed
    }

    /// <summary>
    /// Three encounters on most floors, one on floors 3, 6 and 9.
    /// </summary>
    private int encountersThisFloor()
    {
        return encountersPerFloor[GameManager.Instance.CurrentGameState.CurrentFloor];
    }


    /* Fills floor between the walls with generated rooms. */
    void generateRooms()
    {
        rooms = new List<Room>();


        // Tutorial rooms are placed in direction order 0 to 6, so while none is rejected the list
        // index equals the direction number.
        if (GameManager.isTutorial)
        {
            for (int i = 0; i < NumTutorialRooms; i++)
            {
                generateRoomAt(parseDirectionInt(i));
            }
        }
        else if (isBossLevel())
        {
            // A room goes at a random compass point, one at the centre and one at the opposite
            // point: entrance 1 (north-east) gives (1 + 4) % 8 = 5 (south-west) for the third
            // room. With rooms[0] as the entrance, the single encounter lands in whichever room is
            // left after the exit or end room is taken.
            int entrance = Random.Range(0, 8);
            generateRoomAt(parseDirectionInt(entrance));
            generateRoomAt(0, 0);
            generateRoomAt(parseDirectionInt((entrance + 4) % 8));
        }
        else if (isFinalLevel())
        {
            int entrance = 0;
            generateRoomAt(parseDirectionInt(entrance));
            generateRoomAt(0, 0);
            generateRoomAt(parseDirectionInt((entrance + 4) % 8));
        }
        else
        {
            // Draws random centres for at least 3 × numEncs attempts and keeps going until numEncs
            // + 3 rooms exist, enough for entrance, shop, exit and one room per encounter. With 3
            // encounters that is at least 9 attempts and at least 6 rooms; rejected overlaps add
            // no room.
            int numEncs = encountersThisFloor();
            // attempt to generate rooms for both encounters and special rooms
            for (int i = 0; (!isBossLevel() && i < ROOM_ATTEMPTS_MULTIPLIER * numEncs) || rooms.Count < numEncs + 3; i++)
            {
                generateRoomAt(Random.Range(-MAX_ROOM_LOCATION, MAX_ROOM_LOCATION), Random.Range(-MAX_ROOM_LOCATION, MAX_ROOM_LOCATION));
            }
        }
    }

    /// <summary>
    /// Maps 0 to 7 to compass points clockwise from north. Axis points sit 12 cells out and
    /// diagonals at (±10, ±10). Each coordinate then gets a jitter of -1, 0 or 1, so direction 3
    /// can give (11, -9); any other value starts from the origin.
    /// </summary>
    Vector2Int parseDirectionInt(int direction)
    {
        int far = MAX_ROOM_LOCATION; int mid = MAX_ROOM_LOCATION - 2; int near = 1;
        int x = 0; int y = 0;
        switch (direction)
        {
            case 0: //north
                x = 0; y = far; break;
            case 1: //ne
                x = mid; y = mid; break;
            case 2: //east
                x = far; y = 0; break;
            case 3: //se
                x = mid; y = -mid; break;
            case 4: //south
                x = 0; y = -far; break;
            case 5: //sw
                x = -mid; y = -mid; break;
            case 6: //west
                x = -far; y = 0; break;
            case 7: //nw
                x = -mid; y = mid; break;
        }

        x += Random.Range(-near, near + 1);
        y += Random.Range(-near, near + 1);

        return new Vector2Int(x, y);
    }

    void doorsAndFloors()
    {
        //Cellular Automata rocessing
        if (GameManager.isTutorial)
        {
            // Tutorial rooms are joined in list order; other floors use a nearest-room chain.
            carveCorridorsInOrder();
        }
        else
        {
            carveCorridorsRandomly();    
        }
        // Cleanup must run after all corridors are carved and before doors are registered and
        // drawn. A result of 1 empties the cell and 2 turns it into a wall. Walls whose eight
        // neighbours are all non-empty become empty. Doors without exactly two non-empty
        // orthogonal neighbours also become empty. A door with a door above it (orthogonal index 0)
        // becomes a wall, so of two doors stacked in a wall the top one stays.
        GameOfLife.PlayGame(GameManager.FunctionalTilemap, GetMaxBound(), true, new GameOfLife.MutateTileToState(CleanupWallsAndDoors), new GameOfLife.GetNewTileFromState(GetCleanupWallsAndDoorsTiles));
        //Start Making stuff prettier

        foreach (var coord in GameManager.FunctionalTilemap.cellBounds.allPositionsWithin)
        {
            // Each door tile left after the cleanup gets a Door object keyed by its cell. The
            // ContainsKey check stops Dictionary.Add from throwing on a cell already registered.
            Tile t = (Tile)GameManager.FunctionalTilemap.GetTile(new Vector3Int(coord.x, coord.y, 0));
            var pos = new Vector2Int(coord.x, coord.y);
            if (t == FunctionalTileTypes.Instance.DoorTile && !LevelStateManager.Instance.Doors.ContainsKey(pos))
            {
                LevelStateManager.Instance.Doors.Add(pos, new Door());
            }
        }
        int SIZE = GetMaxBound();

        for (int x = -SIZE; x <= SIZE; x++)
        {
            for (int y = -SIZE; y <= SIZE; y++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                // With a two-tile set the floor is seeded as noise, 45% accent tile FloorTiles[1],
                // for the smoothing below. Otherwise 70% of cells get the base tile and the rest a
                // random tile from index 1 up.
                if (doFloorGameOfLife())
                {
                    if (Random.Range(0f, 1f) < 0.45f)
                    {
                        GameManager.FloorTilemap.SetTile(cell, currTileSet.FloorTiles[1]);
                    }
                    else
                    {
                        GameManager.FloorTilemap.SetTile(cell, currTileSet.FloorTiles[0]);
                    }
                }
                else if (Random.Range(0f, 1f) < 0.7f)
                {
                    GameManager.FloorTilemap.SetTile(cell, currTileSet.FloorTiles[0]);
                }
                else
                {
                    GameManager.FloorTilemap.SetTile(cell, currTileSet.FloorTiles[Random.Range(1, currTileSet.FloorTiles.Count)]);
                }

                // Wall and door art follows the functional tilemap as the cleanup left it; empty
                // functional cells get floor art only.
                TileBase functionalTile = GameManager.FunctionalTilemap.GetTile(cell);
                if(functionalTile == FunctionalTileTypes.Instance.WallTile)
                {
                    GameManager.WallsTilemap.SetTile(cell, currTileSet.WallTile);
                }
                else if(functionalTile == FunctionalTileTypes.Instance.DoorTile)
                {
                    GameManager.DoorsTilemap.SetTile(cell, DoorTile);
                }
            }
        }
        // Two rounds of FloorGameOfLife turn the 45% noise into patches of accent tiles.
        if (doFloorGameOfLife())
        {
            for (int i = 0; i < 2; i++)
                GameOfLife.PlayGame(GameManager.FloorTilemap, SIZE, false, new GameOfLife.MutateTileToState(FloorGameOfLife), new GameOfLife.GetNewTileFromState(GetFloorGameOfLifeTiles));
        }
    }


    /// <summary>
    /// Only tilesets with exactly two floor tiles get the noise and smoothing.
    /// </summary>
    bool doFloorGameOfLife()
    {
        return currTileSet.FloorTiles.Count == 2;
    }

    /// <summary>
    /// Joins room i to room i + 1 through their centres, with the corner at (a.x, b.y), giving a
    /// fixed route through six corridors. It needs at least seven rooms in the list.
    /// </summary>
    void carveCorridorsInOrder()
    {
        for (int i = 0; i < NumTutorialRooms - 1; i++)
        {
            carveCorridorBetween(rooms[i], rooms[i + 1], false);
        }
    }
    /// <summary>
    /// Starts at rooms[0] and repeatedly carves from the current room to the room Room.FindClosest
    /// picks from toAdd, then moves to it. A room leaves toAdd after it has been the current room,
    /// and the walk ends when toAdd is empty. Except on boss floors, a last corridor joins the
    /// final room back to the first, closing a loop.
    /// </summary>
    void carveCorridorsRandomly()
    {
        List<Room> toAdd = new List<Room>(rooms);
        Room first = toAdd[0];
        Room current = first;

        toAdd.RemoveAt(0);

        do
        {
            Room closest = current.FindClosest(toAdd);
            carveCorridorBetween(current, closest, true);
            toAdd.Remove(current);
            current = closest;
        } while (toAdd.Count > 0);

        if (!isBossLevel()) 
        {
            carveCorridorBetween(current, first, true);
        }
    }

    // List is THE REST OF THE ROOMS AFTER OCCUPIED ROOMS ARE REMOVED!!!
    List<Room> makeSpecialRooms()
    {
        // Works on a copy, so taking out role rooms leaves rooms whole for placeDecorations.
        List<Room> remainingRooms = new List<Room>(rooms);

        Room entranceR = remainingRooms[0];
        remainingRooms.Remove(entranceR);
        generateEntranceRoom(entranceR);

        // On shop floors the shop is the first room after the entrance, which is rooms[1].
        if (levelHasShopkeeper[GameManager.Instance.CurrentGameState.CurrentFloor])
        {
            Room shopkeepR = remainingRooms[0];
            remainingRooms.Remove(shopkeepR);
            generateShop(shopkeepR);
        }

        // Tutorial floors get no exit. Otherwise the exit is the room Room.FindFurthest picks from
        // the entrance among those left.
        if (!isFinalLevel() && !GameManager.isTutorial)
        {
            Room exitR = entranceR.FindFurthest(remainingRooms);
            remainingRooms.Remove(exitR);
            generateExitRoom(exitR);
        }
        else if(isFinalLevel())
        {
            //remove last room, which is the warp and success room
            Room warpR = remainingRooms.Last();
            // On the final floor the last remaining room holds the ender encounter and no exit is
            // made. Floor 9 is laid out as a boss floor, so this is the room opposite the
            // entrance, and the centre room is left for the single encounter.
            remainingRooms.Remove(warpR);
            generateEndRoom(warpR);
        }
        return remainingRooms; // Return the remaining rooms to possibly use
    }

    void addEncounters(List<Room> remainingRooms)
    {
        // Spawn infos and rooms are drawn without replacement, one pair per encounter. Both this
        // list and remainingRooms need at least encountersThisFloor() entries, or indexing an
        // empty list throws.
        List<MonsterSpawnInfo> allInfos = WanderingMonsters.Instance.GetEncountersForLevel(GameManager.Instance.CurrentGameState.CurrentFloor);
        for (int i = 0; i < encountersThisFloor(); i++)
        {
            MonsterSpawnInfo spawnInfo = allInfos[Random.Range(0, allInfos.Count)];
            allInfos.Remove(spawnInfo);
            Room room = remainingRooms[Random.Range(0, remainingRooms.Count)];
            remainingRooms.Remove(room);
            spawnEncounterInRoom(spawnInfo, room);
        }
    }

    public void generateEntranceRoom(Room room)
    {
        // Centre cell by integer halves: bottom-left (-2, -3) with width 5 and height 6 gives (0,
        // 0). Floor 0 gets no entrance tile, but the player is still placed here, and later
        // placements avoid PlayerCurrentCoords.
        Vector3Int loc = new Vector3Int(room.bottomLeft.x + room.width / 2, room.bottomLeft.y + room.height / 2, 0);
        if (GameManager.Instance.CurrentGameState.CurrentFloor != 0)
        {
            GameManager.FunctionalTilemap.SetTile(loc, FunctionalTileTypes.Instance.EntranceTile);
            GameManager.WallsTilemap.SetTile(loc, currTileSet.EntranceTile);
        }
        PlayerCharacterController.Instance.PlayerCurrentCoords = new Vector2Int(loc.x, loc.y);
    }

    public void generateExitRoom(Room room)
    {
        // Same centre rule as the entrance. The functional exit tile goes with the tileset's exit
        // art on the walls tilemap.
        Vector3Int loc = new Vector3Int(room.bottomLeft.x + room.width / 2, room.bottomLeft.y + room.height / 2, 0);
        GameManager.FunctionalTilemap.SetTile(loc, FunctionalTileTypes.Instance.ExitTile);
        GameManager.WallsTilemap.SetTile(loc, currTileSet.ExitTile);
    }

    public void generateShop(Room room)
    {
        // Kept so placeDecorations leaves the shop free of breakables.
        shopkeeperRoom = room;
        Vector3Int shopLoc = new Vector3Int(room.bottomLeft.x + room.width / 2, room.bottomLeft.y + room.height / 2, 0);
        GameManager.FunctionalTilemap.SetTile(shopLoc, FunctionalTileTypes.Instance.ShopkeeperTile);
        // The prefab spawns at the centre cell's world position plus FloorUtils.PrefabOffset, and
        // the instance is stored on LevelStateManager.
        LevelStateManager.Instance.shopkeepObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shopkeeper"), TilemapUtils.GridCoordsToWorldCoords(new Vector2(shopLoc.x, shopLoc.y)) + FloorUtils.PrefabOffset, Quaternion.identity) as GameObject;

        // Candidates are the room's outer ring and the ring one cell inside. For a 4 × 4 room at
        // (0, 0) that is 15 plus 8 cells, and neither set holds the centre (2, 2) where the
        // shopkeeper stands.
        var validSpacesToPlaceItems = getPlacesNSpacesFromWalls(room, 0);
        validSpacesToPlaceItems.UnionWith(getPlacesNSpacesFromWalls(room, 1));


        // The HashSet keeps names distinct: Health Potion first, then random unlockable cards
        // until 12 distinct names exist. A repeated draw adds nothing, and the loop draws again.
        var itemsToAdd = new HashSet<string>(new List<string>() { "Health Potion" });

        while (itemsToAdd.Count < FloorGeneration.numItemsInShop)
        {
            itemsToAdd.Add(Player.GetInstance().deck.GetRandomUnlockableCard());
        }
        foreach (var card in itemsToAdd)
        {
            // Each item takes a random free candidate cell, which is then removed so no two items
            // share it. When candidates run out, the remaining items are skipped with an error
            // log.
            var place = Random.Range(0, validSpacesToPlaceItems.Count);
            var placeV2 = validSpacesToPlaceItems.ElementAt(place);
            validSpacesToPlaceItems.Remove(placeV2);
            placeBuyableItem(card, placeV2);
            if (validSpacesToPlaceItems.Count == 0)
            {
                Debug.LogError("Ran out of spaces to place items. Remaining: " + itemsToAdd);
                break;
            }
        }


        //put shop floor everywhere
        List<Tile> shopFloors = new List<Tile>()
        {
            Resources.Load<Tile>("Tiles/Shopkeeper/ShopkeepFloor1"),
            Resources.Load<Tile>("Tiles/Shopkeeper/ShopkeepFloor2"),
            Resources.Load<Tile>("Tiles/Shopkeeper/ShopkeepFloor3")
        };
        // Uses the same inclusive bounds as generateRoomAt, so every carved cell is covered. It
        // runs after floor painting and overwrites the tileset floor there.
        for (int row = room.bottomLeft.x; row <= room.bottomLeft.x + room.width; row++)
        {
            for (int col = room.bottomLeft.y; col <= room.bottomLeft.y + room.height; col++)
            {
                Vector3Int cell = new Vector3Int(row, col, 0);
                GameManager.FloorTilemap.SetTile(cell, shopFloors[Random.Range(0, shopFloors.Count)]);
            }
        }
    }

    /// <summary>
    /// Collects the four edges of the rectangle inset by n. The left and bottom edges start at
    /// bottomLeft + n, the right edge sits at x = bottomLeft.x + width - n and the top at y =
    /// bottomLeft.y + height - n. Each edge stops one short of bottomLeft + width or + height, so
    /// for n = 0 the top-right corner is left out. The HashSet merges cells shared by two edges.
    /// </summary>
    private HashSet<Vector2Int> getPlacesNSpacesFromWalls(Room room, int n)
    {
        HashSet<Vector2Int> output = new HashSet<Vector2Int>();
        int x = room.bottomLeft.x + n;
        int y = room.bottomLeft.y + n;
        while (y < room.bottomLeft.y + room.height)
        {
            output.Add(new Vector2Int(x, y));
            y++;
        }
        x = room.bottomLeft.x + room.width - n;
        y = room.bottomLeft.y + n;
        while (y < room.bottomLeft.y + room.height)
        {
            output.Add(new Vector2Int(x, y));
            y++;
        }
        y = room.bottomLeft.y + n;
        x = room.bottomLeft.x + n;
        while (x < room.bottomLeft.x + room.width)
        {
            output.Add(new Vector2Int(x, y));
            x++;
        }
        y = room.bottomLeft.y + room.height - n;
        x = room.bottomLeft.x + n;
        while (x < room.bottomLeft.x + room.width)
        {
            output.Add(new Vector2Int(x, y));
            x++;
        }
        return output;
    }

    private void placeBuyableItem(string item, Vector2Int loc)
    {
        // The occupancy check only logs; the item is placed either way.
        if (GameManager.FunctionalTilemap.GetTile(new Vector3Int(loc.x, loc.y, 0)) != null)
        {
            Debug.LogError("Can't place item on top of something else!");
        }

        // The card's buyableTileName picks the sprite under Tiles/BuyableItems. Buyables maps the
        // cell to the card name and throws on a cell already listed, and the functional
        // BuyableItemTile marks the cell as taken.
        var file = Player.GetInstance().deck.library[item].buyableTileName;
        Tile tile = Resources.Load<Tile>("Tiles/BuyableItems/" + file);
        GameManager.FurnitureTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), tile);
        LevelStateManager.Instance.Buyables.Add(loc, item);
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), FunctionalTileTypes.Instance.BuyableItemTile);
    }

    public void generateEndRoom(Room room)
    {
        // On the final floor tryPlaceTreasureChest adds no chest, so the end room holds only the
        // ender group.
        spawnEncounterInRoom(WanderingMonsters.Instance.getEnder(), room);
    }

    public void spawnEncounterInRoom(MonsterSpawnInfo spawnInfo, Room room)
    {
        // The chest comes first, before monsters and even when ShouldGenerateMonsters is false, so
        // a monster-free room still gets its chest.
        tryPlaceTreasureChest(room);

        if (!GameManager.Instance.ShouldGenerateMonsters())
        {
            return;
        }

        Vector2Int location = room.RandomPointWithin();
        // If the random point is already taken, the group starts on a random empty neighbour
        // instead.
        if (GameManager.FunctionalTilemap.GetTile(new Vector3Int(location.x, location.y, 0)) != null)
        {
            location = getRandomEmptyPointNextTo(location);
        }
        // Each member after the first takes a free cell next to the one before it. All members
        // share one encounterMap, so each can reach its whole group. Encounters.Add throws if a
        // cell is already used.
        List<Encounter> encounters = WanderingMonsters.Instance.SpawnMonstersFromInfo(spawnInfo);
        var encounterMap = new Dictionary<Vector2Int, Encounter>();
        foreach (Encounter e in encounters)
        {
            e.OrigLocation = location;
            LevelStateManager.Instance.SpawnEncounterPrefab(location, e);
            LevelStateManager.Instance.Encounters.Add(location, e);
            encounterMap[location] = e;
            e.encounterSet = encounterMap;
            location = getRandomEmptyPointNextTo(location);
        }
    }

    private void tryPlaceTreasureChest(Room room)
    {
        // Chests are skipped on the final floor and in the tutorial; addTutorialContent places its
        // chests directly.
        if (!isFinalLevel() && !GameManager.isTutorial)
        {
            placeTreasureChest(room);
        }
    }

    private void placeTreasureChest(Room room)
    {
        // Takes up to ten steps, each to a random empty neighbour of the last point, and keeps the
        // first cell that is not the player's, has no tile or encounter and is not next to a door.
        // After ten failures no chest is placed.
        Vector2Int location = room.RandomPointWithin();
        int numRandomAttempts = 0;
        for (; numRandomAttempts < 10; numRandomAttempts++)
        {
            location = getRandomEmptyPointNextTo(location);
            if (location != PlayerCharacterController.Instance.PlayerCurrentCoords && GameManager.FunctionalTilemap.GetTile(new Vector3Int(location.x, location.y, 0)) == null && !LevelStateManager.Instance.Encounters.ContainsKey(location) && !isAdjacentToDoor(location))
            {
                break;
            }
        }
        if (numRandomAttempts == 10)
        {
            return;
        }
        string card1;
        // The first chest of a floor gets the potion unless GenerateNewFloor already set the flag.
        if (!alreadyPutHealthPotionInFloor)
        {
            card1 = "Health Potion";
            alreadyPutHealthPotionInFloor = true;
        }
        else
        {
            card1 = Player.GetInstance().deck.GetRandomUnlockableCard(); 
        }
        string card2 = Player.GetInstance().deck.GetRandomUnlockableCard();
        placeTreasureChestOnPoint(location, card1, card2);
    }

    private void placeTreasureChestOnPoint(Vector2Int point, string card1, string card2)
    {
        GameManager.FurnitureTilemap.SetTile(new Vector3Int(point.x, point.y, 0), FurnitureTileTypes.Instance.TreasureChestClosedTile);
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(point.x, point.y, 0), FunctionalTileTypes.Instance.TreasureTile);
        // Sparks are 2 to 7 plus the floor index, plus 10 on boss floors: a roll of 4 on floor 3
        // gives 4 + 3 + 10 = 17.
        int sparkAmount = Random.Range(2, 8) + GameManager.Instance.CurrentGameState.CurrentFloor;
        if (isBossLevel())
        {
            sparkAmount += 10;
        }
        // Draws the second card again until it differs from the first, so a chest's two cards are
        // always different.
        while (card1 == card2)
        {
            card2 = Player.GetInstance().deck.GetRandomUnlockableCard();
        }
        // Treasures.Add throws on a cell that already holds a treasure.
        LevelStateManager.Instance.Treasures.Add(new Vector2Int(point.x, point.y), new Treasure(sparkAmount, new string[] { card1, card2 }));
    }

    private Vector2Int getRandomEmptyPointNextTo(Vector2Int coords)
    {
        // Checks all eight surrounding cells. A cell counts as empty when it has no functional
        // tile and no encounter.
        List<Vector2Int> adjacentSquares = new List<Vector2Int>() {
            new Vector2Int(coords.x, coords.y + 1),
            new Vector2Int(coords.x, coords.y - 1),
            new Vector2Int(coords.x + 1, coords.y),
            new Vector2Int(coords.x - 1, coords.y),
            new Vector2Int(coords.x + 1, coords.y + 1),
            new Vector2Int(coords.x + 1, coords.y - 1),
            new Vector2Int(coords.x - 1, coords.y + 1),
            new Vector2Int(coords.x - 1, coords.y - 1)
        };
        List<Vector2Int> emptyAdjacentSquares = new List<Vector2Int>(adjacentSquares.Where(point => GameManager.FunctionalTilemap.GetTile(new Vector3Int(point.x, point.y, 0)) == null && !LevelStateManager.Instance.Encounters.ContainsKey(point)));
        // If all eight neighbours are taken, the search goes on from one of them at random, so the
        // returned cell can be two or more steps away.
        if (emptyAdjacentSquares.Count == 0)
        {
            return getRandomEmptyPointNextTo(adjacentSquares[Random.Range(0, adjacentSquares.Count)]);
        }
        return emptyAdjacentSquares[Random.Range(0, emptyAdjacentSquares.Count)];
    }

    /// <summary>
    /// Floor smoothing rule. Index 0 is the dead base tile, and any other tile counts as alive,
    /// including tiles not in FloorTiles. Only FloorTiles[1] neighbours count as live. An alive
    /// cell with fewer than two live neighbours returns 1, a dead cell with three or more returns
    /// 2, and any other cell returns 0.
    /// </summary>
    public int FloorGameOfLife(TileBase tile, List<TileBase> orthogonalNeighbors, List<TileBase> allNeighbors)
    {
        int originalTile = -1;
        for (int i = 0; i < currTileSet.FloorTiles.Count; ++i)
        {
            if(tile == currTileSet.FloorTiles[i])
            {
                originalTile = i;
            }
        }
        bool isAlive = originalTile != 0;
        int numOpenNeighbors = 0;
        foreach (TileBase t in allNeighbors)
        {
            if (t == currTileSet.FloorTiles[1])
            {
                numOpenNeighbors++;
            }
        }
        if (isAlive)
        {
            if (numOpenNeighbors < 2)
            {
                return 1;
            }
        }
        else
        {
            if (numOpenNeighbors >= 3)
            {
                return 2;
            }
        }
        return 0;
    }

    int findMostCommonTile(List<TileBase> tiles)
    {
        int[] numEachTile = new int[tiles.Count];
        foreach (TileBase t in tiles)
        {
            for (int i = 0; i < currTileSet.FloorTiles.Count; ++i)
            {
                if (t == currTileSet.FloorTiles[i])
                {
                    numEachTile[i]++;
                }
            }
        }
        int indexOfMax = 1;
        int maxAmt = 0;
        for (int i = 1; i < currTileSet.FloorTiles.Count; i++)
        {
            if (numEachTile[i] > maxAmt)
            {
                maxAmt = numEachTile[i];
                indexOfMax = i;
            }
        }
        return indexOfMax;
    }

    public TileBase GetFloorGameOfLifeTiles(int tile)
    {
        // Codes are one-based: 1 gives FloorTiles[0] and 2 gives FloorTiles[1].
        return currTileSet.FloorTiles[tile - 1];
    }

    private void generateRoomAt(Vector2Int vec)
    {
        generateRoomAt(vec.x, vec.y);
    }

    private void generateRoomAt(int xpos, int ypos)
    {
        // Centres the room on the given point by integer halves: width 5 at x = 0 gives
        // bottomLeft.x = -2.
        int width = Random.Range(MIN_ROOM_SIZE, MAX_ROOM_SIZE);
        int height = Random.Range(MIN_ROOM_SIZE, MAX_ROOM_SIZE);
        xpos = xpos - (width / 2);
        ypos = ypos - (height / 2);

        Room newRoom = new Room(new Vector2Int(xpos, ypos), width, height);
        // A copy grown by one cell on each side. The new room is dropped silently if any existing
        // room overlaps it, so callers can get fewer rooms than attempts.
        Room newRoomBuffer = new Room(new Vector2Int(newRoom.bottomLeft.x - 1, newRoom.bottomLeft.y - 1), newRoom.width + 2, newRoom.height + 2);

        foreach (Room room in rooms)
        {
            if (room.Overlaps(newRoomBuffer))
            {
                return;
            }
        }

        // The bounds are inclusive, so a room of width 5 at bottomLeft.x = -2 clears six columns,
        // x = -2 to 3.
        for (int row = newRoom.bottomLeft.x; row <= newRoom.bottomLeft.x + newRoom.width; row++)
        {
            for (int col = newRoom.bottomLeft.y; col <= newRoom.bottomLeft.y + newRoom.height; col++)
            {
                Vector3Int cell = new Vector3Int(row, col, 0);
                GameManager.FunctionalTilemap.SetTile(cell, null);
            }
        }
        rooms.Add(newRoom);
    }

    /// <summary>
    /// Joins the rooms with an L-shaped corridor whose corner shares one coordinate with each end
    /// point. Normal floors use random end points and a random corner side; the tutorial uses room
    /// centres and the corner (a.x, b.y).
    /// </summary>
    private void carveCorridorBetween(Room a, Room b, bool randomLocation)
    {
        Vector2Int bCoords, aCoords;
        if (randomLocation)
        {
            bCoords = b.RandomPointWithin();
            aCoords = a.RandomPointWithin();
        }
        else
        {
            bCoords = b.getCenterCoords();
            aCoords = a.getCenterCoords();
        }
        Vector2Int corner;
        if (randomLocation && Random.Range(0, 2) == 0)
        {
            corner = new Vector2Int(bCoords.x, aCoords.y);
        }
        else
        {
            corner = new Vector2Int(aCoords.x, bCoords.y);
        }
        carveHalfCorridor(bCoords, corner);
        carveHalfCorridor(aCoords, corner);
        // carveHalfCorridor stops short of its end, so the corner is cleared here.
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(corner.x, corner.y, 0), null);

    }

    /// <summary>
    /// Walks from start toward end along the one axis where they differ and never visits end. The
    /// first wall met becomes a door, later walls are cleared, and other cells are left alone. From
    /// (0, 0) to (5, 0) with walls at x = 2 to 4, (2, 0) becomes a door and (3, 0) and (4, 0) open.
    /// </summary>
    private void carveHalfCorridor(Vector2Int start, Vector2Int end)
    {
        bool added = false;
        Vector2Int direction;
        if (start.x < end.x)
        {
            direction = Vector2Int.right;
        }
        else if (start.x > end.x)
        {
            direction = Vector2Int.left;
        }
        else if (start.y < end.y)
        {
            direction = Vector2Int.up;
        }
        else
        {
            direction = Vector2Int.down;
        }
        Vector2Int iter = start;

        while (iter != end)
        {
            Tile t = (Tile)GameManager.FunctionalTilemap.GetTile(new Vector3Int(iter.x, iter.y, 0));

            if (t == FunctionalTileTypes.Instance.WallTile)
            {
                Tile newTile = null;
                if (!added)
                {
                    newTile = FunctionalTileTypes.Instance.DoorTile;
                    added = true;
                }
                GameManager.FunctionalTilemap.SetTile(new Vector3Int(iter.x, iter.y, 0), newTile);
            }

            iter += direction;
        }

    }

    public int CleanupWallsAndDoors(TileBase tile, List<TileBase> orthogonalNeighbors, List<TileBase> allNeighbors)
    {
        if (tile == FunctionalTileTypes.Instance.WallTile)
        {
            int count = 0;
            foreach (TileBase neighbor in allNeighbors)
            {
                if (neighbor != null)
                {
                    ++count;
                }
            }
            if (count == 8)
            {
                return 1;
            }
        }
        else if (tile == FunctionalTileTypes.Instance.DoorTile)
        {
            int count = 0;
            foreach (TileBase neighbor in orthogonalNeighbors)
            {
                if (neighbor != null)
                {
                    ++count;
                }
            }
            // A door cut through a horizontal wall, with walls left and right and open cells above
            // and below, counts 2 and stays. A door at the end of a wall, with one wall neighbour,
            // is cleared.
            if (count != 2)
            {
                return 1;
            }
            if (orthogonalNeighbors[0] == FunctionalTileTypes.Instance.DoorTile)
            {
                return 2;
            }
        }
        return 0;
    }


    public TileBase GetCleanupWallsAndDoorsTiles(int tileInt)
    {
        // Maps cleanup codes to tiles: 2 gives a functional wall and any other code null.
        if (tileInt == 2)
        {
            return FunctionalTileTypes.Instance.WallTile;
        }
        return null;
    }

    public bool isAdjacentToDoor(Vector2Int coords)
    {
        // Checks the four orthogonal neighbours; chests and decorations use it to keep off cells
        // next to doors.
        List<Vector2Int> adjacentSquares = FloorUtils.Instance.getOrthoAdjacentSquares(coords);
        foreach (Vector2Int adjacentSquare in adjacentSquares)
        {
            TileBase t = GameManager.FunctionalTilemap.GetTile(new Vector3Int(adjacentSquare.x, adjacentSquare.y, 0));
            if (t == FunctionalTileTypes.Instance.DoorTile)
            {
                return true;
            }
        }
        return false;
    }

    private void placeDecorations()
    {
        // Runs after encounters and chests so it can skip their cells. Each room except the shop
        // gets 2 to 5 attempts at a random point. Attempts that land on the player, a taken cell
        // or a cell next to a door are dropped, so a room can end up with no decoration.
        const int minDec = 2;
        const int maxDec = 6;

        foreach (Room room in rooms)
        {
            if (room == shopkeeperRoom)
                continue;
            int maxInRoom = Random.Range(minDec, maxDec);

            for (int i = 0; i < maxInRoom; i++)
            {
                Vector2Int loc = room.RandomPointWithin();
                if (loc == PlayerCharacterController.Instance.PlayerCurrentCoords || (GameManager.FunctionalTilemap.GetTile(new Vector3Int(loc.x, loc.y, 0)) != null) || LevelStateManager.Instance.Encounters.ContainsKey(loc) || isAdjacentToDoor(loc))
                    continue;

                // A random unbroken breakable tile goes on the furniture tilemap, with a
                // functional BreakableTile beneath it.
                TileBase decoration = BreakableTiles.GetInstance().UnbrokenTiles[Random.Range(0, BreakableTiles.GetInstance().UnbrokenTiles.Count)];
                GameManager.FurnitureTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), decoration);
                GameManager.FunctionalTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), FunctionalTileTypes.Instance.BreakableTile);
            }
        }
    }

    private void addTutorialContent()
    {
        // By room index: room 1 gets three signs on attacking, blocking and energy; room 2 the
        // first encounter; room 3 a fixed Fireball and Buckler chest plus two signs; room 4 signs
        // on consumable and exhaust cards plus a Health Potion and Sacrifice chest; room 5 a
        // second encounter and a random chest; room 6 a closing sign.
        List<MonsterSpawnInfo> allInfos = WanderingMonsters.Instance.GetEncountersForLevel(GameManager.Instance.CurrentGameState.CurrentFloor);

        placeSignpost(rooms[1].getCenterCoords() + new Vector2Int(-1, 1), "要攻击敌人，请将攻击卡牌(如剑)拖到敌人身上.");
        placeSignpost(rooms[1].getCenterCoords() + new Vector2Int(1, 1), "将防御牌（如盾牌）从手牌中拖出来以进行格挡。格挡就像是临时的血量，能保护你的安全.");
        placeSignpost(rooms[1].getCenterCoords() + new Vector2Int(1, -1), "每张卡都会消耗能量。当你精疲力尽时，按下时钟结束你的回合.");

        MonsterSpawnInfo spawnInfo = allInfos[Random.Range(0, allInfos.Count)];
        // The first spawn info is removed before the second draw, so the two tutorial encounters
        // use different entries.
        allInfos.Remove(spawnInfo);
        spawnEncounterInRoom(spawnInfo, rooms[2]);


        placeSignpost(rooms[3].getCenterCoords() + new Vector2Int(1, 1), "战利品归胜者所有。点击盒子打开它，并选择要添加到您桌面上的卡.");
        placeTreasureChestOnPoint(rooms[3].getCenterCoords() + new Vector2Int(-1, 0), "Fireball", "Buckler");

        placeSignpost(rooms[3].getCenterCoords() + new Vector2Int(1, -1), "点击左上角的玩家头像以查看人物统计和桌面的内容.");


        placeSignpost(rooms[4].getCenterCoords() + new Vector2Int(-1, -1), "\"消耗品\" 卡牌使用一次后会从桌面上消失.");
        placeSignpost(rooms[4].getCenterCoords() + new Vector2Int(1, -1), "\"力竭\" 卡牌每次战斗只能使用一次.");
        placeTreasureChestOnPoint(rooms[4].getCenterCoords() + new Vector2Int(0, 1), "Health Potion", "Sacrifice");

        spawnEncounterInRoom(allInfos[Random.Range(0, allInfos.Count)], rooms[5]);
        // spawnEncounterInRoom adds no chest in the tutorial, so room 5's chest is placed here.
        // The potion flag is already set, so both of its cards are random.
        placeTreasureChest(rooms[5]);

        placeSignpost(rooms[6].getCenterCoords(), "就是这样！点击左下角的图标回到主菜单并开始第一回合.");

        placeDecorations();
    }

    private void placeSignpost(Vector2Int loc, string content)
    {
        // The occupancy check only logs; the sign is placed anyway.
        if (GameManager.FunctionalTilemap.GetTile(new Vector3Int(loc.x, loc.y, 0)) != null)
        {
            Debug.LogError("Can't place sign on top of something else!");
        }
        // Signs.Add throws on a cell that already has a sign. The functional SignpostTile marks
        // the cell so later chests and decorations avoid it.
        LevelStateManager.Instance.Signs.Add(loc, content);
        GameManager.FurnitureTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), FurnitureTileTypes.Instance.SignpostTile);
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(loc.x, loc.y, 0), FunctionalTileTypes.Instance.SignpostTile);
    }
}
