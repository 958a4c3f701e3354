/*
 * Checks the floor scene end to end: generation, path finding, monster turns, chests, pots, the
 * shop and shopkeeper, stairs, menus, the camera, and save and continue. Each test drives the
 * harness with Load, Tap, Click and Wait, then asserts on singleton state and on shown UI text.
 * Set-up helpers stack: NewRun loads the scene, OpenGround empties it and puts the player at
 * Origin, and ShopFloor regenerates the map as floor 3. Put and Monster then write tiles and
 * encounters straight into the tilemaps and LevelStateManager. Cells are always grid coordinates,
 * and TapCell turns them into world points before tapping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DivineFavor;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class FloorTests : GameTest
{
    /// <summary>
    /// These properties are re-evaluated on every access, so after a Load or scene change they
    /// reach the instance that is live then.
    /// </summary>
    private static PlayerCharacterController Controller => PlayerCharacterController.Instance;
    private static LevelStateManager Level => LevelStateManager.Instance;
    private static Player Hero => Player.GetInstance();
    /// <summary>
    /// At is read fresh each time, so tests copy it into a local such as start or here when they
    /// compare positions before and after a move.
    /// </summary>
    private static Vector2Int At => Controller.PlayerCurrentCoords;
    private static FunctionalTileTypes Types => FunctionalTileTypes.Instance;
    /// <summary>
    /// Origin is where OpenGround puts the player, and Right is the cell one step east of it, used
    /// as the adjacent target in many tests.
    /// </summary>
    private static readonly Vector2Int Origin = new Vector2Int(0, 0), Right = new Vector2Int(1, 0);

    /// <summary>A new run: floor 1 generated and the avatar placed.</summary>
    private static void NewRun() => Load("Floor", 0.5f);

    /// <summary>A new run whose floor is emptied to open ground, the player at (0, 0): the rules' test bed.</summary>
    private static void OpenGround()
    {
        NewRun();
        GameManager.Instance.Clear();
        MovePlayer(Origin);
    }

    /// <summary>The player put on a cell, as the stairs do.</summary>
    private static void MovePlayer(Vector2Int cell)
    {
        // The coordinates are stored before the move call, and later asserts compare the avatar
        // object with GridCoordsToWorldCoords of those coordinates plus PrefabOffset.
        Controller.PlayerCurrentCoords = cell;
        Controller.moveCharacterToInitialLocation();
    }

    /// <summary>
    /// thenWait is passed to Tap as the time to let pass after the tap. Short values like 0.1 let a
    /// test look mid-walk, and 0 lets it tap again at once.
    /// </summary>
    private static void TapCell(Vector2Int cell, float thenWait = 0.5f)
    {
        Vector3 w = TilemapUtils.GridCoordsToWorldCoords(cell);
        Tap(w.x, w.y, thenWait);
    }

    /// <summary>
    /// Only layer z = 0 is read. A null result means bare floor, which the tests treat as an open,
    /// walkable cell.
    /// </summary>
    private static TileBase Functional(Vector2Int c) => GameManager.FunctionalTilemap.GetTile(new Vector3Int(c.x, c.y, 0));

    /// <summary>
    /// Both tilemaps are written on every call, so leaving furniture as null also wipes any
    /// furniture already on that cell.
    /// </summary>
    private static void Put(Vector2Int c, Tile functional, TileBase furniture = null)
    {
        GameManager.FunctionalTilemap.SetTile(new Vector3Int(c.x, c.y, 0), functional);
        GameManager.FurnitureTilemap.SetTile(new Vector3Int(c.x, c.y, 0), furniture);
    }

    /// <summary>
    /// This builds a one-monster group whose encounterSet maps its own cell to itself, so counting
    /// distinct encounterSet references counts it as one group. Dictionary.Add throws on a
    /// duplicate key, so each cell can hold only one monster per test.
    /// </summary>
    private static Encounter Monster(Vector2Int c, MonsterState state = MonsterState.Sleeping)
    {
        Encounter e = new Encounter("老鼠", c) { level = 1, State = state };
        e.encounterSet = new Dictionary<Vector2Int, Encounter> { { c, e } };
        Level.SpawnEncounterPrefab(c, e);
        Level.Encounters.Add(c, e);
        return e;
    }

    /// <summary>
    /// Two objects count as overlapping when their world positions are within 0.01 units. Tests use
    /// this to see that a tapped card sits under the frame that marks a selection.
    /// </summary>
    private static bool Near(string a, string b) => (Engine.Find(a).transform.position - Engine.Find(b).transform.position).magnitude < 0.01f;

    /// <summary>A cell next to the player that is empty floor, in sight.</summary>
    private static Vector2Int FreeNeighbour() => FloorUtils.Instance.getOrthoAdjacentSquares(At)
        .First(c => Functional(c) == null && !Level.Encounters.ContainsKey(c));

    [Fact]
    public void TallyStartsFloorOneWithRoomsDoorsExitChestsPotsAndSleepingMonsters()
    {
        // The run is started from character select, through the Go and Tally buttons, rather than
        // loading the Floor scene directly.
        Load("CharacterSelect", 0.5f);
        Click("Go Button");
        Click("Tally Button", 1);
        Assert.Equal("Floor", Engine.ActiveScene);
        Assert.Equal("1/10", TextOf("Floor Text"));
        Assert.True(Logged("[music] Obsidian (looping)"));
        // Both axes cover -19 through 19, which is 39 values each and 1521 cells in all: the map
        // bounds assumed throughout the file.
        var cells = Enumerable.Range(-19, 39).SelectMany(x => Enumerable.Range(-19, 39).Select(y => new Vector2Int(x, y))).ToList();
        Assert.Single(cells, c => Functional(c) == Types.ExitTile);
        Assert.Contains(cells, c => Functional(c) == Types.BreakableTile);
        Assert.NotEmpty(Level.Doors);
        Assert.NotEmpty(Level.Treasures);
        // Monster groups are counted by distinct encounterSet references; floor 1 must have three.
        Assert.Equal(3, Level.Encounters.Values.Select(e => e.encounterSet).Distinct().Count());
        Assert.All(Level.Encounters.Values, e => Assert.Equal(MonsterState.Sleeping, e.State));
        // The corner cell (-19, -19) holds the wall tile of the floor's tileset, which is
        // BlueFloor on floor 1.
        Assert.Same(Resources.Load<TileBase>("Tiles/BlueFloorTileset/WallTile"), GameManager.WallsTilemap.GetTile(new Vector3Int(-19, -19, 0)));
        Assert.Null(Functional(At));
        Assert.Equal(TilemapUtils.GridCoordsToWorldCoords(At) + FloorUtils.PrefabOffset, Controller.playerCharacterObject.transform.position);
        // Rows of the Screen text start with their y padded to four characters. For y = -3 the row
        // starts "  -3", and that row must contain the "@".
        Assert.Contains("@", Screen.Split('\n').First(l => l.StartsWith(At.y.ToString().PadLeft(4))));
    }

    [Fact]
    public void ShopsAreOnFloors3_6And9AndBossesAloneOn4_7And10()
    {
        NewRun();
        // The array is indexed by CurrentFloor, which counts from 0. Index 0 is BlueFloor, the
        // tileset of the "1/10" floor.
        string[] tilesets = { "BlueFloor", "MossyBrown", "BrownLibrary", "Fire", "DarkBlue", "HedgeMaze", "Graveyard", "Skullbrick", "Sandy", "SnowyGray" };
        for (int floor = 1; floor < 10; floor++)
        {
            // Clearing before each generation means the counts reflect only the floor just
            // generated.
            GameManager.Instance.Clear();
            GameManager.Instance.CurrentGameState.CurrentFloor = floor;
            FloorGeneration.Instance.GenerateNewFloor();
            // A shop floor is one where CurrentFloor % 3 == 2, i.e. 2, 5 and 8, shown as 3, 6 and
            // 9. Each must have 12 buyables, and every other floor none.
            Assert.Equal(floor % 3 == 2 ? 12 : 0, Level.Buyables.Count);
            // Floors with CurrentFloor % 3 == 0 expect one group, except CurrentFloor 9, which
            // expects two; all others expect three. For example 3 gives 1, 9 gives 2, and 4 gives
            // 3.
            Assert.Equal(floor % 3 == 0 ? floor == 9 ? 2 : 1 : 3, Level.Encounters.Values.Select(e => e.encounterSet).Distinct().Count());
            Assert.Same(Resources.Load<TileBase>("Tiles/" + tilesets[floor] + "Tileset/WallTile"), GameManager.WallsTilemap.GetTile(new Vector3Int(-19, -19, 0)));
        }
    }

    [Fact]
    public void EveryGeneratedFloorLetsThePlayerReachTheExit()
    {
        NewRun();
        // Bare floor (null) and these interactive tiles may be crossed. The exit is left out
        // because it only has to be reached, not passed through.
        Tile[] passable = { null, Types.DoorTile, Types.BreakableTile, Types.TreasureTile, Types.BuyableItemTile, Types.SignpostTile };
        // The 100 generations cycle CurrentFloor through 0 to 8.
        for (int i = 0; i < 100; i++)
        {
            GameManager.Instance.Clear();
            GameManager.Instance.CurrentGameState.CurrentFloor = i % 9;
            FloorGeneration.Instance.GenerateNewFloor();
            var reached = new HashSet<Vector2Int> { At };
            var frontier = new Queue<Vector2Int>(reached);
            // The search stops as soon as any reached cell is the exit. It also stops when the
            // frontier runs dry, in which case the assert below fails.
            while (frontier.Count > 0 && !reached.Any(c => Functional(c) == Types.ExitTile))
                foreach (Vector2Int next in FloorUtils.Instance.getOrthoAdjacentSquares(frontier.Dequeue()))
                    if (System.Math.Abs(next.x) <= 19 && System.Math.Abs(next.y) <= 19 && reached.Add(next) && passable.Contains(Functional(next) as Tile)) frontier.Enqueue(next);
            // The bounds check keeps the search inside ±19. reached.Add runs before the
            // passability test, so walls and the exit get recorded as reached but are never
            // expanded.
            Assert.Contains(reached, c => Functional(c) == Types.ExitTile);
        }
    }

    [Fact]
    public void AGroupTooBigForItsRoomIsPlacedOnFreeCellsBeyondIt()
    {
        OpenGround();
        // Rows y = 4 and y = 6 are walled from x = -1 to 4, and the ends at (-1, 5) and (4, 5)
        // close them. That leaves a corridor of four cells, (0..3, 5), matching Room(0,5) with
        // width 4 and height 1.
        for (int x = -1; x <= 4; x++) { Put(new Vector2Int(x, 4), Types.WallTile); Put(new Vector2Int(x, 6), Types.WallTile); }
        Put(new Vector2Int(-1, 5), Types.WallTile);
        Put(new Vector2Int(4, 5), Types.WallTile);
        // Six monsters are asked for but the room holds four, so at least two must be placed
        // outside it. All six must still land on cells with no functional tile.
        FloorGeneration.Instance.spawnEncounterInRoom(new MonsterSpawnInfo("马蝇", 6, 6), new Room(new Vector2Int(0, 5), 4, 1));
        Assert.Equal(6, Level.Encounters.Count);
        Assert.All(Level.Encounters.Keys, c => Assert.Null(Functional(c)));
    }

    [Fact]
    public void ATapWalksToASeenTileAndATapWhileWalkingStopsButDarknessDoesNothing()
    {
        NewRun();
        Vector2Int start = At;
        List<Vector2Int> Path(Vector2Int c) => FloorUtils.Instance.FindPath(start, c);
        // The candidates lie within x ±3 and y ±2 of start. The target is the nearest one whose
        // path has at least three steps over bare floor, so a later tap can land while the walk is
        // still under way.
        Vector2Int target = Enumerable.Range(-3, 7).SelectMany(x => Enumerable.Range(-2, 5).Select(y => start + new Vector2Int(x, y)))
            .Where(c => Path(c).Count >= 3 && Path(c).All(p => Functional(p) == null)).OrderBy(c => Path(c).Count).First();
        // The short wait checks the destination indicator while the walk is still running. The
        // wait that follows lets the walk finish, and arrival must clear the indicator.
        TapCell(target, 0.1f);
        Assert.NotNull(GameManager.UIIndicatorsTilemap.GetTile(new Vector3Int(target.x, target.y, 0)));
        Wait(1.5f);
        Assert.Equal(target, At);
        Assert.Equal(TilemapUtils.GridCoordsToWorldCoords(target) + FloorUtils.PrefabOffset, Controller.playerCharacterObject.transform.position);
        Assert.Null(GameManager.UIIndicatorsTilemap.GetTile(new Vector3Int(target.x, target.y, 0)));
        Assert.True(Logged("[sound] footstep"));

        // The first tap starts a walk back to start and the second, 0.15 s later, stops it. The
        // player must then be on neither end of the path, i.e. partway along.
        TapCell(start, 0.15f);
        TapCell(start, 1);
        Assert.NotEqual(start, At);
        Assert.NotEqual(target, At);

        // Zooming out first brings unseen cells within the 17 by 17 search box around the player.
        Engine.Pinch(0.5f);
        Vector2Int here = At;
        // The chosen cell is the nearest one, by Manhattan distance, that is unseen, bare and
        // reachable. Tapping it must neither move the player nor leave an indicator.
        Vector2Int dark = Enumerable.Range(-8, 17).SelectMany(x => Enumerable.Range(-8, 17).Select(y => here + new Vector2Int(x, y)))
            .OrderBy(c => System.Math.Abs(c.x - here.x) + System.Math.Abs(c.y - here.y)).First(c => !LightingManager.Instance.PlayerCanSee(c) && Functional(c) == null && FloorUtils.Instance.FindPath(here, c).Count > 0);
        TapCell(dark, 0.5f);
        Assert.Equal(here, At);
        Assert.Null(GameManager.UIIndicatorsTilemap.GetTile(new Vector3Int(dark.x, dark.y, 0)));

        // A stop tap, then a new destination while the step under way still runs: that step ends first, then the walk goes on.
        Vector2Int goal = FloorUtils.Instance.FindPath(here, start).Count > FloorUtils.Instance.FindPath(here, target).Count ? start : target;
        // A high move speed lets the longer of the two routes, chosen as goal, finish within the
        // 2.5 s wait below.
        Controller.FloorMoveSpeed = 30;
        TapCell(goal, 0.1f);
        TapCell(goal, 0.1f);
        Vector2Int step = At;
        TapCell(goal, 0);
        Assert.Equal(step, At);
        Wait(2.5f);
        Assert.Equal(goal, At);
    }

    [Fact]
    public void PathsGoRoundWallsThroughUnlockedDoorsAndEndOnWhatWasTapped()
    {
        OpenGround();
        // A wall along x = 2 spans every row from -19 to 19, so the door at (2, 3) is the only way
        // east.
        for (int y = -19; y <= 19; y++) Put(new Vector2Int(2, y), Types.WallTile);
        Vector2Int door = new Vector2Int(2, 3), chest = new Vector2Int(4, 0);
        Put(door, Types.DoorTile);
        Put(chest, Types.TreasureTile);
        // Registering a Door object is what marks the cell as a door to path finding; Put only
        // sets the tile.
        Level.Doors[door] = new Door();
        List<Vector2Int> path = FloorUtils.Instance.FindPath(Origin, chest);
        // Paths leave out the start cell. Origin to the door is 2 + 3 = 5 steps and the door to
        // the chest another 2 + 3 = 5, so the count is 10.
        Assert.Equal(10, path.Count);
        Assert.Contains(door, path);
        Assert.Equal(chest, path.Last());
        // A chest may end a path but not be crossed, so the route to (5, 0) goes around it.
        Assert.DoesNotContain(chest, FloorUtils.Instance.FindPath(Origin, new Vector2Int(5, 0)));
        Assert.Equal(new[] { Right }, FloorUtils.Instance.FindPath(Origin, Right));
        // (25, 0) lies outside the ±19 map, so no path exists.
        Assert.Empty(FloorUtils.Instance.FindPath(Origin, new Vector2Int(25, 0)));
        // Once the door is locked there is no path at all, because the wall leaves no other gap.
        Level.Doors[door].locked = true;
        Assert.Empty(FloorUtils.Instance.FindPath(Origin, chest));
    }

    [Fact]
    public void AMonsterInSightWakesChasesAndStartsTheBattleWhenItReachesThePlayer()
    {
        OpenGround();
        // The rat starts three cells east. Tapping the player's own cell lets a turn pass: the
        // first wakes the rat, the second moves it to (2, 0), and the next two bring it up to the
        // player and start the battle.
        Encounter rat = Monster(new Vector2Int(3, 0));
        TapCell(At);
        Assert.Equal(MonsterState.Aggroed, rat.State);
        Assert.True(Logged("[sound] Voices 1-Audio") && Shown("awoken_symbol2(Clone)"));
        TapCell(At);
        Assert.Equal(new Vector2Int(2, 0), Level.Encounters.Single().Key);
        TapCell(At);
        TapCell(At, 2.5f);
        // The run must already be saved once the battle starts.
        Assert.True(File.Exists(GameManager.GetSaveFilePath()));
        Assert.True(Controller.battleOverlay.activeSelf && !Controller.floorCamera.activeSelf);
        Assert.True(Logged("EncounterStarted 老鼠=1"));
    }

    [Fact]
    public void MonstersWakeOnlyNearAndInSightGiveUpWhenBlockedGoHomeAndSleepThere()
    {
        OpenGround();
        // far sits five cells away and stays asleep. behindWall is only three away, but the wall
        // at (0, -1) blocks its sight.
        Encounter far = Monster(new Vector2Int(5, 0));
        Encounter behindWall = Monster(new Vector2Int(0, -3));
        Put(new Vector2Int(0, -1), Types.WallTile);
        // stuck is aggroed but walled in on all four sides. After three turns it must have given
        // up (Leashed), and after a fourth it must be asleep.
        Encounter stuck = Monster(new Vector2Int(-8, 8), MonsterState.Aggroed);
        foreach (Vector2Int c in FloorUtils.Instance.getOrthoAdjacentSquares(new Vector2Int(-8, 8))) Put(c, Types.WallTile);
        // leashed is two cells from its home at (10, -6). Within three turns it must walk there,
        // fall asleep, and be keyed under its home cell.
        Encounter leashed = Monster(new Vector2Int(8, -6), MonsterState.Leashed);
        leashed.OrigLocation = new Vector2Int(10, -6);
        for (int turn = 0; turn < 3; turn++) Level.TakeMonsterTurn();
        Assert.Equal(MonsterState.Sleeping, far.State);
        Assert.Equal(MonsterState.Sleeping, behindWall.State);
        Assert.Equal(MonsterState.Leashed, stuck.State);
        Assert.Equal(MonsterState.Sleeping, leashed.State);
        Assert.Same(leashed, Level.Encounters[new Vector2Int(10, -6)]);
        Level.TakeMonsterTurn();
        Assert.Equal(MonsterState.Sleeping, stuck.State);

        far.State = MonsterState.Aggroed;
        // far is put on the player's adjacent cell already aggroed. Tapping that cell then starts
        // a battle, which saves the run, instead of moving the player.
        Level.MoveEncounter(far, new Vector2Int(5, 0), Right);
        TapCell(Right, 0.2f);
        Assert.True(File.Exists(GameManager.GetSaveFilePath()));
        Assert.Equal(Origin, At);
    }

    [Fact]
    public void AChestGivesItsGoldAndOneOfTwoCardsConfirmAddsTheFramedOneSkipNoneAndBonesAreCleared()
    {
        OpenGround();
        // Each chest holds 5 gold and offers Fireball and Buckler. first is east of Origin and
        // second west.
        Vector2Int first = Right, second = new Vector2Int(-1, 0);
        foreach (Vector2Int c in new[] { first, second })
        {
            Put(c, Types.TreasureTile, FurnitureTileTypes.Instance.TreasureChestClosedTile);
            Level.Treasures.Add(c, new Treasure(5, new[] { "Fireball", "Buckler" }));
        }
        // The deck size is taken before any chest, so skipping the second chest can be checked as
        // adding nothing.
        int cards = Hero.deck.originalCards.Count;
        TapCell(first);
        Assert.Equal("5 金币碎片", TextOf("Chest Gold Text"));
        Assert.Equal(5, Hero.gold);
        Assert.Same(FurnitureTileTypes.Instance.TreasureChestOpenTile, GameManager.FurnitureTilemap.GetTile(new Vector3Int(1, 0, 0)));
        // Tapping a card moves the frame onto it, and Confirm adds exactly the framed card to the
        // end of the deck.
        Tap("Buckler");
        Assert.True(Near("Buckler", "Chest Frame"));
        Click("Confirm Button");
        Assert.False(Shown("Chest Canvas"));
        Assert.Equal("Buckler", Hero.deck.originalCards.Last().name);

        TapCell(second);
        // The gold comes on opening, before the card choice, so the total is 5 + 5 = 10 even
        // though this chest's card is skipped.
        Assert.Equal(10, Hero.gold);
        Click("Skip Button");
        Assert.Equal(cards + 1, Hero.deck.originalCards.Count);

        // Tapping an opened chest again clears its tile, furniture and Treasures entry and plays
        // the bone-pile sound; the player never moves off Origin.
        TapCell(first, 0.8f);
        Assert.False(Level.Treasures.ContainsKey(first));
        Assert.Null(Functional(first));
        Assert.Null(GameManager.FurnitureTilemap.GetTile(new Vector3Int(1, 0, 0)));
        Assert.True(Logged("[sound] bonepile"));
        Assert.Equal(Origin, At);
    }

    [Fact]
    public void WalkingIntoAPotBreaksItAndSometimesDropsACoinWithAPlusOneText()
    {
        OpenGround();
        Tile pot = BreakableTiles.GetInstance().UnbrokenTiles.First(t => t.name == "pot");
        // A coin drop is a chance event, so a fresh pot is put back each try, up to 30 tries. The
        // loop ends on the first drop, which is why gold is exactly 1 afterwards.
        for (int i = 0; i < 30 && Hero.gold == 0; i++)
        {
            Put(Right, Types.BreakableTile, pot);
            TapCell(Right, 0.5f);
            Assert.Null(Functional(Right));
            Assert.Null(GameManager.FurnitureTilemap.GetTile(new Vector3Int(1, 0, 0)));
            // Walking into a pot breaks it but leaves the player where they stood.
            Assert.Equal(Origin, At);
        }
        Assert.True(Logged("[sound] pot_"));
        // The coins after the steps sound at normal pitch.
        Assert.Contains("[sound] handleCoins", Engine.Log);
        Assert.Equal(1, Hero.gold);
        Assert.Equal("+1 金币! <sprite=1>", Engine.Find("WorldText(Clone)").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheTutorialFromThePlayPanelHasSignsChestsAndMonstersAndLeavesWithoutSaving()
    {
        Load("NewMenu", 0.5f);
        Click("Play Button", 1);
        Click("Tutorial Button", 1);
        Assert.Equal("Floor", Engine.ActiveScene);
        // The tutorial floor is expected to have 8 signs, at least 2 chests and 2 monster groups.
        Assert.Equal(8, Level.Signs.Count);
        Assert.True(Level.Treasures.Count >= 2);
        Assert.Equal(2, Level.Encounters.Values.Select(e => e.encounterSet).Distinct().Count());

        var sign = Level.Signs.First();
        // The player is put beside the first sign so that a single tap reaches it. Tapping the
        // sign moves the player onto its cell and shows its text.
        MovePlayer(FloorUtils.Instance.getOrthoAdjacentSquares(sign.Key).First(c => Functional(c) == null));
        TapCell(sign.Key);
        Assert.Equal(sign.Value, TextOf("Sign Text"));
        Assert.Equal(sign.Key, At);
        Click("Sign OK Button");
        Assert.False(Shown("Sign Dialog"));

        Tap("Settings Icon");
        // The save-and-exit button shows a different label here than in a normal run. Leaving must
        // write no save file and must set the hasPlayedTutorial preference.
        Assert.Equal("主菜单", TextOf("Save Exit Button Label"));
        Click("Save Exit Button", 1);
        Assert.Equal("NewMenu", Engine.ActiveScene);
        Assert.False(File.Exists(GameManager.GetSaveFilePath()));
        Assert.Equal("true", PlayerPrefs.GetString("hasPlayedTutorial", "false"));
    }

    /// <summary>A shop floor (floor 3), the player put beside a shop item, or beside the shopkeeper.</summary>
    private static Vector2Int ShopFloor(bool shopkeeper)
    {
        NewRun();
        GameManager.Instance.Clear();
        // CurrentFloor 2 is the third floor, a shop floor by the rule checked in
        // ShopsAreOnFloors3_6And9AndBossesAloneOn4_7And10.
        GameManager.Instance.CurrentGameState.CurrentFloor = 2;
        FloorGeneration.Instance.GenerateNewFloor();
        // The whole ±19 map is scanned for the shopkeeper tile; First throws if no such tile
        // exists.
        Vector2Int shop = Enumerable.Range(-19, 39).SelectMany(x => Enumerable.Range(-19, 39).Select(y => new Vector2Int(x, y))).First(c => Functional(c) == Types.ShopkeeperTile);
        // An item more than 1.5 cells from the shopkeeper is picked, so standing beside it does
        // not also mean standing beside the shopkeeper.
        Vector2Int target = shopkeeper ? shop : Level.Buyables.Keys.First(c => FloorUtils.RealDistBetween(c, shop) > 1.5f);
        // The player is put on an adjacent cell that is bare floor or another shop item.
        MovePlayer(FloorUtils.Instance.getOrthoAdjacentSquares(target).First(c => Functional(c) == null || Functional(c) == Types.BuyableItemTile));
        return target;
    }

    [Fact]
    public void SteppingOntoAShopItemOffersItAtItsPriceAndYesOnlyWhenTheGoldCoversIt()
    {
        Vector2Int item = ShopFloor(false);
        // Buyables maps each cell to a card name, which is looked up in the library to get the
        // price.
        PlayerCard card = Hero.deck.library[Level.Buyables[item]];
        // With gold one short of the price, the offer must show but the Yes button must stay
        // hidden.
        Hero.gold = card.shopCost - 1;
        TapCell(item);
        Assert.Equal(item, At);
        Assert.Equal(card.shopCost + " 金币碎片?", TextOf("Buy Price Text"));
        Assert.Equal("当前金币: " + (card.shopCost - 1), TextOf("Buy Gold Text"));
        Assert.False(Shown("Buy Yes Button"));
        Assert.True(Shown(card.name));
        Click("Buy No Button");

        // With gold exactly equal to the price, buying leaves 0 gold. The card is appended to the
        // deck and the cell's item and tile are removed.
        Hero.gold = card.shopCost;
        TapCell(item);
        Click("Buy Yes Button");
        Assert.False(Shown("Buy Dialog"));
        Assert.Equal(0, Hero.gold);
        Assert.Equal(card.name, Hero.deck.originalCards.Last().name);
        Assert.False(Level.Buyables.ContainsKey(item));
        Assert.Null(Functional(item));
    }

    [Fact]
    public void TheShopkeeperRemovesAPickedCardWithEnoughGoldAndMoreThanFourLastingCardsThenAsksTenMore()
    {
        Vector2Int shopkeeper = ShopFloor(true);
        // 49 is one below the 50-gold removal price, so Yes is hidden.
        Hero.gold = 49;
        TapCell(shopkeeper);
        Assert.Equal("50 金币碎片?", TextOf("Remove Price Text"));
        Assert.False(Shown("Remove Yes Button"));
        Click("Remove No Button");

        Hero.gold = 50;
        TapCell(shopkeeper);
        Assert.True(Shown("Remove Yes Button"));
        // Pressing Yes with no card picked removes nothing and takes no gold.
        Click("Remove Yes Button");
        Assert.Equal(50, Hero.gold);

        int cards = Hero.deck.originalCards.Count;
        TapCell(shopkeeper);
        Tap("Shield");
        Assert.True(Near("Shield", "Remove Frame"));
        Click("Remove Yes Button");
        Assert.Equal(cards - 1, Hero.deck.originalCards.Count);
        // Exactly one Shield is left afterwards, so the starting deck held two.
        Assert.Equal(1, Hero.deck.originalCards.Count(c => c.name == "Shield"));
        Assert.Equal(0, Hero.gold);
        // Each removal raises the price by ten, here from 50 to 60.
        Assert.Equal(60, Hero.nextRemoveCardCost);

        Hero.gold = 60;
        TapCell(shopkeeper);
        // With 60 gold but only four non-consumable cards left, removal is refused because it
        // needs more than four.
        Assert.Equal(4, Hero.deck.CountNonConsumableCards());
        Assert.False(Shown("Remove Yes Button"));
    }

    [Fact]
    public void TheShopkeepersDeckListScrollsToTheCardsBelowIt()
    {
        Vector2Int shopkeeper = ShopFloor(true);
        Hero.gold = 50;
        // Eight Swords, then Magic Missile, are appended so Magic Missile is listed below the
        // visible part of the deck view. Tapping it before scrolling must not select it.
        for (int i = 0; i < 8; i++) Hero.deck.originalCards.Add(Hero.deck.library["Sword"].Copy());
        Hero.deck.originalCards.Add(Hero.deck.library["Magic Missile"].Copy());
        TapCell(shopkeeper);
        Tap("Magic Missile");
        Assert.False(Shown("Remove Frame"));
        Bounds view = Engine.Find("Remove Deck View").GetComponent<BoxCollider2D>().bounds;
        // The drag runs near the view's right edge, one twentieth of its width inside. It goes
        // from a quarter of the height below centre to a quarter above, which scrolls the list up.
        float x = view.max.x - view.size.x / 20;
        Engine.DragWorld(new Vector2(x, view.center.y - view.size.y / 4), new Vector2(x, view.center.y + view.size.y / 4));
        Tap("Magic Missile");
        Assert.True(Near("Magic Missile", "Remove Frame"));
        Click("Remove Yes Button");
        Assert.DoesNotContain(Hero.deck.originalCards, c => c.name == "Magic Missile");
    }

    [Fact]
    public void StairsSaveAndGoDownToANewOrTheSavedFloorUpToTheSavedOneAndFloorFiveUnlocksTheViking()
    {
        NewRun();
        // The exit is put on a free cell beside the player, so one tap takes the stairs.
        Vector2Int start = At, exit = FreeNeighbour();
        Put(exit, Types.ExitTile);
        TapCell(exit, 2.5f);
        Assert.Equal("2/10", TextOf("Floor Text"));
        Assert.Equal(2, GameManager.Instance.CurrentGameState.Floors.Count);
        // Going down starts the player on the entrance tile of the new floor, and both floors are
        // kept in the game state.
        Assert.Same(Types.EntranceTile, Functional(At));
        int seed = Level.seed;

        // The player steps off the entrance and back on to take the stairs up. The return lands on
        // start with the placed exit still there, and going down again reuses the saved seed and
        // the cell the player left.
        Vector2Int entrance = At, off = FreeNeighbour();
        TapCell(off);
        TapCell(entrance, 2.5f);
        Assert.Equal("1/10", TextOf("Floor Text"));
        Assert.Equal(start, At);
        Assert.Same(Types.ExitTile, Functional(exit));

        TapCell(exit, 2.5f);
        Assert.Equal(seed, Level.seed);
        Assert.Equal(off, At);

        // Setting CurrentFloor to 3 makes the next descent produce floor 5, which must change the
        // music and unlock the Viking class.
        GameManager.Instance.CurrentGameState.CurrentFloor = 3;
        exit = FreeNeighbour();
        Put(exit, Types.ExitTile);
        TapCell(exit, 2.5f);
        Assert.Equal("5/10", TextOf("Floor Text"));
        Assert.True(Logged("[music] Advent (looping)"));
        Assert.Equal("THE VIKING", TextOf("Unlock Text"));
        Assert.True(Achievements.Instance().IsUnlocked(CharacterClass.Viking));
        Click("Unlock OK Button");
        Assert.False(Shown("Unlock Class Dialog"));
    }

    [Fact]
    public void TheAvatarIconOpensLevelClassHealthXpGoldAndTheDeckAndATapOutsideClosesThem()
    {
        NewRun();
        Tap("Player Icon");
        Assert.Equal("等级1 Crusader", TextOf("Level Stat"));
        Assert.Equal("血量: 25/25", TextOf("Health Stat"));
        Assert.Equal("经验: 0/4", TextOf("Exp Stat"));
        Assert.Equal("金币: 0", TextOf("Gold Stat"));
        // The deck panel shows 7 entries. Duplicates are grouped, as the first entry's name with a
        // count, "Sword  2", shows.
        Assert.Equal(7, Engine.Find("Deck Content").transform.childCount);
        Assert.Equal("Sword  2", TextOf("Name"));
        // A tap inside the menu keeps it open; only a tap outside, on the floor text, closes it.
        Tap("Stats Title");
        Assert.True(Shown("Player Menu"));
        Tap("Floor Text");
        Assert.False(Shown("Player Menu"));
    }

    [Fact]
    public void TheGearOpensSoundMusicSeedAndSaveAndExitWhichSavesAndReturnsToTheMenu()
    {
        NewRun();
        Tap("Settings Icon");
        Assert.Equal("声音: 开", TextOf("Sound Button Label"));
        Assert.Equal("音乐: 开", TextOf("Music Button Label"));
        Assert.Equal("种子: " + Level.seed + "\n版本: v1.0", TextOf("Seed Text"));
        Click("Sound Button");
        Click("Music Button");
        Assert.Equal("声音: 关", TextOf("Sound Button Label"));
        Assert.Equal("音乐: 关", TextOf("Music Button Label"));
        // The toggles are stored as PlayerPrefs isMuted = 1 and isMusicOn = 0, and turning music
        // off stops the track.
        Assert.Equal(1, PlayerPrefs.GetInt("isMuted", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("isMusicOn", 1));
        Assert.True(Logged("[music] stopped"));
        Tap("Floor Text");
        Assert.False(Shown("Settings Menu"));

        Tap("Settings Icon");
        Assert.Equal("保存并退出", TextOf("Save Exit Button Label"));
        // The brief wait catches the saving text before the scene changes to the menu.
        Click("Save Exit Button", 0.1f);
        Assert.Equal("保存中...", TextOf("Saving Text"));
        Wait(0.6f);
        Assert.Equal("NewMenu", Engine.ActiveScene);
        Assert.True(File.Exists(GameManager.GetSaveFilePath()));

        // The floor's new MusicMaker keeps the music off.
        Wait(0.5f);
        // The log is cleared so that no earlier start of the floor music can satisfy the check
        // below.
        Engine.Log.Clear();
        Click("Continue Button", 2);
        Tap("Settings Icon");
        Assert.Equal("音乐: 关", TextOf("Music Button Label"));
        Assert.False(Logged("[music] Obsidian"));
    }

    [Fact]
    public void PinchAndScrollZoomWithinLimitsALongPressPansAndTheIdleCameraGlidesBack()
    {
        NewRun();
        Camera camera = Controller.myCam;
        // Pinching in is capped at an orthographic size of 3 and pinching out at 8. A scroll of 10
        // gives 7, checked to 3 decimals.
        Engine.Pinch(2);
        Assert.Equal(3, camera.orthographicSize);
        Engine.Pinch(0.3f);
        Assert.Equal(8, camera.orthographicSize);
        Engine.Scroll(10);
        Assert.Equal(7, camera.orthographicSize, 3);
        Vector3 home = camera.transform.position;
        // Dragging the world 2 units right moves the camera more than 1 unit left. After 5 idle
        // seconds it must be back at home to 1 decimal.
        Engine.DragWorld(home, home + new Vector3(2, 0, 0));
        Assert.True(camera.transform.position.x < home.x - 1);
        Wait(5);
        Assert.Equal(home.x, camera.transform.position.x, 1);

        // Touches in quick succession start one glide back, not one each.
        Engine.DragWorld(home, home + new Vector3(2, 0, 0));
        Vector3 player = Controller.playerCharacterObject.transform.position;
        Engine.TapWorld(player);
        Engine.TapWorld(player);
        Wait(5);
        Assert.Equal(home.x, camera.transform.position.x, 1);
    }

    [Fact]
    public void AfterABattleEnoughXpLevelsUpWithTheDialogAndTheCameraPansAsBefore()
    {
        OpenGround();
        Camera camera = Controller.myCam;
        Vector3 home = camera.transform.position;
        // The pan from a one-unit drag is measured before the battle so it can be compared after
        // the level-up.
        Engine.DragWorld(home, home + new Vector3(1, 0, 0));
        float pan = home.x - camera.transform.position.x;
        Hero.level = 2;
        // At 7 of 8 experience, the experience from this battle brings the player from level 2 to
        // 3, which must raise max health to 28 and max energy to 5.
        Hero.experienceUntilNextLevel = 8;
        Hero.experience = 7;
        // The monster's group becomes the current battle. Switching to battle mode and back must
        // remove it from the floor.
        GameManager.Instance.CurrentEncounters = Monster(Right, MonsterState.Aggroed).encounterSet;
        Controller.SwitchToBattleMode();
        Wait(2);
        Controller.SwitchToFloorMode();
        Wait(0.5f);
        Assert.Empty(Level.Encounters);
        Assert.Equal(3, Hero.level);
        Assert.Equal(28, Hero.maxHealth);
        Assert.Equal(5, Hero.maxEnergy);
        Assert.Equal("等级 3", TextOf("Level Up Level Text"));
        Assert.True(Shown("Energy Increased Text"));
        Click("Level Up OK Button");
        Assert.False(Shown("Level Up Dialog"));
        home = camera.transform.position;
        Engine.DragWorld(home, home + new Vector3(1, 0, 0));
        // After the dialog closes, the same drag must pan by the same amount, to 2 decimals.
        Assert.Equal(pan, home.x - camera.transform.position.x, 2);
    }

    [Fact]
    public void ContinueRestoresTheSavedRunFloorMapDoorsChestsMonstersPlayerDeckAndGold()
    {
        NewRun();
        // The first door, chest and monster are changed, and gold and the deck altered, so the
        // snapshot holds values a fresh floor would not have.
        Level.Doors.Values.First().open = true;
        Level.Treasures.Values.First().open = true;
        Level.Encounters.Values.First().State = MonsterState.Leashed;
        Hero.gold = 17;
        Hero.deck.originalCards.RemoveAt(0);
        // One step is taken so the player's position also differs from where the floor starts
        // them.
        TapCell(FreeNeighbour(), 0.8f);
        // Fog is sampled over x and y from -19 through 18.
        var cells = Enumerable.Range(-19, 38).SelectMany(x => Enumerable.Range(-19, 38).Select(y => new Vector3Int(x, y, 0))).ToList();
        // The snapshot joins the player cell, floor, gold, deck size, seed, unfogged cells, door
        // states, chest states and gold, and each monster's name, state and offset from its cell.
        // Continue must restore every one of these unchanged.
        string Snapshot() => string.Join(";", At, GameManager.Instance.CurrentGameState.CurrentFloor, Hero.gold, Hero.deck.originalCards.Count, Level.seed,
            string.Join(",", cells.Where(c => GameManager.FogOfWarTilemap.GetTile(c) == null)),
            string.Join(",", Level.Doors.Select(d => d.Key + "" + d.Value.open)), string.Join(",", Level.Treasures.Select(t => t.Key + "" + t.Value.open + t.Value.goldPieces)),
            string.Join(",", Level.Encounters.Select(e => e.Key + e.Value.EnemyName + e.Value.State + (e.Value.FloorObject.transform.position - TilemapUtils.GridCoordsToWorldCoords(e.Key)))));
        string before = Snapshot();
        Tap("Settings Icon");
        Click("Save Exit Button", 1);
        Click("Continue Button", 1.5f);
        Assert.Equal("Floor", Engine.ActiveScene);
        Assert.Equal("1/10", TextOf("Floor Text"));
        Assert.Equal(before, Snapshot());
    }
}
