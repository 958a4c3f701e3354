/*
 * Build creates every Floor object in code, in a fixed order, and wires it straight into the
 * fields of PlayerCharacterController, GameManager, CameraController and LightingManager instead
 * of having them search for it. Each menu helper adds one panel under the menu canvas, leaves it
 * inactive, and returns what the controller keeps, so the order of the helper calls sets each
 * panel's child index. BattleObjects.Build fills the player's battle fields through out
 * parameters. Describe writes a text map of the cells around the player, with Cell picking one
 * character per cell from lighting, encounters, the functional tilemap and then the indicator
 * tilemap.
 */
using System.Globalization;
using System.Text;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The Floor scene, where a run happens: the grid of tilemaps and the managers that generate,
/// light and save the floor; the player controller, the floor camera and gestures; the menu canvas
/// (HUD, settings, player menu and dialogs, in the child order PlayerCharacterController reads),
/// the treasure canvas, the world canvas for floating texts, and the battle objects. Roots are in
/// Start order: LightingManager finds its tilemaps before GameManager clears them, and the
/// controller and GameManager start before the HUD's LevelController reads the new player.
/// </summary>
public static class FloorScene
{
    /// <summary>
    /// Each name becomes a Tilemap under the grid, named "&lt;name&gt; Tilemap" and given that tag,
    /// in this order. Unity throws when a tag is not defined in the project, so every name here
    /// must be a project tag.
    /// </summary>
    private static readonly string[] TilemapTags = { "Functional", "Floors", "Walls", "Doors", "Furniture", "FogOfWar", "CurrentVision", "UIIndicators" };

    public static void Build()
    {
        // The one floor camera is shared: the player controller, the menu canvas and the chest
        // canvas all take this same camera.
        Camera camera = Make.Camera("Floor Camera", CameraController.startingOrthoSize);
        CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
        cameraController.myCam = camera;

        LightingManager lighting = Make.Object<LightingManager>("Lighting Manager");
        // Both tiles are made in code with only a name set, and are handed to LightingManager
        // before anything else reads them.
        lighting.BlurredTile = new Tile { name = "Blurred" };
        lighting.FogOfWarTile = new Tile { name = "FogOfWar" };

        // Taps on the map hit this collider, which covers the floor and the dark around it.
        Grid grid = Make.Object<Grid>("Grid");
        // A single 60 by 60 collider on the grid object, not one per tile.
        Make.Collider(grid.gameObject, 60, 60);
        foreach (string tag in TilemapTags) Make.Object<Tilemap>(tag + " Tilemap", grid.transform).tag = tag;

        // The gesture script from the DigitalRubyShared package.
        Make.Object<FingersScript>("Fingers");
        // The same sound and music pair that AfterRun.Sounds and AfterRun.Music build, made inline
        // here with an AudioSource each.
        NoiseMaker noise = Make.Object<NoiseMaker>("Noise Maker");
        noise.efxSource = noise.gameObject.AddComponent<AudioSource>();
        MusicMaker music = Make.Object<MusicMaker>("Music Maker");
        music.musicSource = music.gameObject.AddComponent<AudioSource>();
        Make.Object<LevelStateManager>("Level State Manager");

        PlayerCharacterController player = Make.Object<PlayerCharacterController>("Player Controller");
        player.myCam = camera;
        player.floorCamera = camera.gameObject;
        player.FloorMoveSpeed = 10;
        // Writes the battle overlay and the battle camera straight into the player's fields; both
        // come back inactive.
        BattleObjects.Build(out player.battleOverlay, out player.battleCamera);

        GameManager manager = Make.Object<GameManager>("Game Manager");
        manager.GameGrid = grid;

        // The order of the calls below fixes the child indices PlayerCharacterController reads:
        // HUD 0, settings 1, level up 2, player menu 3, unlock 4, sign 5, breaker 6, then buy and
        // remove. Inserting a panel earlier shifts every later index.
        GameObject menu = Make.Canvas("Menu Canvas", camera);
        player.menuCanvas = menu;
        Hud(menu.transform, player, manager);
        SettingsMenu(menu.transform);
        player.levelUpDialog = LevelUpDialog(menu.transform);
        PlayerMenu(menu.transform);
        player.unlockClassDialog = UnlockClassDialog(menu.transform);
        player.SignDialog = SignDialog(menu.transform);
        // BreakerDialog returns the component, not its GameObject, unlike the other dialog
        // helpers.
        player.breakerDialog = BreakerDialog(menu.transform);
        player.BuyDialog = BuyDialog(menu.transform);
        player.RemoveDialog = RemoveDialog(menu.transform);
        // Added last, so the loading screen is the last sibling and UGUI draws it over every panel
        // above.
        manager.LoadingScreen = NewMenuScene.LoadingScreen(menu.transform);

        // The chest gets its own canvas on the floor camera, outside the menu canvas's child
        // order.
        player.treasureCanvas = TreasureCanvas(camera);
        // Made without a camera and then switched to world space, so floating texts are placed in
        // world coordinates over the floor.
        player.worldCanvas = Make.Canvas("World Canvas");
        player.worldCanvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
    }

    /// <summary>Child 0: the avatar icon with level and health bar (top left), the settings gear (bottom left), the floor number.</summary>
    private static void Hud(Transform menu, PlayerCharacterController player, GameManager manager)
    {
        GameObject hud = Make.Stretch(menu, "HUD");
        // SafeArea sits on the HUD only, so the dialogs below are not fitted by it.
        hud.AddComponent<SafeArea>();
        GameObject panel = Make.Rect(hud.transform, "Player Panel", -300, 850, 400, 180);
        GameObject status = Make.Rect(panel.transform, "Player Status", 100, 0, 260, 160);
        Text level = Make.Text(status.transform, "Level Text", "", 0, 40, 260, 60, 36);
        GameObject bar = Make.Image(status.transform, "Health Bar Frame", 0, -30, 260, 40).gameObject;
        // The bar is its own object under the frame; the player keeps its SimpleHealthBar and
        // feeds it directly.
        player.FloorHealthBar = Make.Object<SimpleHealthBar>("Health Bar", bar.transform);
        GameObject icon = Make.Rect(panel.transform, "Player Icon", -130, 0, 160, 160);
        Make.Sprite(icon);
        Make.Collider(icon, 160, 160);
        // LevelController lives on the level text and is handed the icon, which gets a sprite and
        // a collider but no picture here.
        level.gameObject.AddComponent<LevelController>().playerSprite = icon;

        // The gear gets a collider but no Button or listener here, so taps on it are read by its
        // collider.
        Make.Collider(Make.Image(hud.transform, "Settings Icon", -450, -840, 140, 140).gameObject, 140, 140);
        // GameManager owns the floor number text and sets its content; it starts empty.
        manager.floorText = Make.Text(hud.transform, "Floor Text", "", 420, 870, 200, 80, 44).gameObject;
    }

    /// <summary>Child 1: sound and music toggles, seed and version, Save &amp; Exit; a tap outside closes it.</summary>
    private static void SettingsMenu(Transform menu)
    {
        GameObject panel = Make.Image(menu, "Settings Menu", 0, 0, 800, 1000).gameObject;
        // The collider covers the whole panel, so taps inside it reach the panel rather than the
        // floor below.
        Make.Collider(panel, 800, 1000);
        Settings settings = panel.AddComponent<Settings>();
        // Sound, music, save and seed go in this group; the saving text is added to the panel
        // itself, so turning the group off leaves the saving text in place.
        settings.buttonsGroup = Make.Rect(panel.transform, "Settings Buttons", 0, 0, 800, 1000);
        Transform buttons = settings.buttonsGroup.transform;
        // The button labels start empty.
        settings.toggleSoundButton = Make.Button(buttons, "Sound Button", "", settings.ToggleSoundClicked, 0, 300).gameObject;
        settings.toggleMusicButton = Make.Button(buttons, "Music Button", "", settings.ToggleMusicClicked, 0, 120).gameObject;
        settings.saveExitButton = Make.Button(buttons, "Save Exit Button", "", settings.SaveExitClicked, 0, -60).gameObject;
        // SeedController sits on the seed text, which starts empty.
        Make.Text(buttons, "Seed Text", "", 0, -300, 700, 120, 32).gameObject.AddComponent<SeedController>();
        settings.savingText = Make.Text(panel.transform, "Saving Text", "", 0, 0).gameObject;
        panel.SetActive(false);
    }

    /// <summary>Child 2: shown when a battle's xp levels the player up.</summary>
    private static GameObject LevelUpDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Level Up Dialog", 0, 0, 800, 900).gameObject;
        LevelUpDialog levelUp = dialog.AddComponent<LevelUpDialog>();
        Make.Text(dialog.transform, "Level Up Title", "升级!", 0, 350, 700, 100, 60);
        levelUp.LevelText = Make.Text(dialog.transform, "Level Up Level Text", "", 0, 230).gameObject;
        levelUp.MaxHealthGainText = Make.Text(dialog.transform, "Max Health Gain Text", "", 0, 50, 700, 200).gameObject;
        // The only dialog text with fixed content; the level and the health gain start empty and
        // are set through the fields.
        levelUp.EnergyIncreased = Make.Text(dialog.transform, "Energy Increased Text", "+1 能量上限", 0, -100).gameObject;
        Make.Button(dialog.transform, "Level Up OK Button", "好的", levelUp.OkayButtonPressed, 0, -330);
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>Child 3: level and class, avatar, health, xp, gold and the deck; a tap outside closes it.</summary>
    private static void PlayerMenu(Transform menu)
    {
        GameObject panel = Make.Image(menu, "Player Menu", 0, 0, 1000, 1600).gameObject;
        Make.Collider(panel, 1000, 1600);
        PlayerMenu playerMenu = panel.AddComponent<PlayerMenu>();
        GameObject stats = Make.Rect(panel.transform, "Stats", 0, 550, 900, 400);
        playerMenu.characterAvatar = Make.Image(stats.transform, "Avatar", -300, 0, 200, 200).gameObject;
        Make.Text(stats.transform, "Stats Title", "角色", 150, 170, 500, 60);
        // Four texts named "Level Stat", "Health Stat", "Exp Stat" and "Gold Stat", 70 apart
        // downward from y 100: 100, 30, -40 and -110. StatsController on the same parent fills
        // them.
        for (int i = 0; i < 4; i++) Make.Text(stats.transform, new[] { "Level", "Health", "Exp", "Gold" }[i] + " Stat", "", 150, 100 - i * 70, 500, 60);
        stats.AddComponent<StatsController>();
        // The deck's thumbnails hang from the content's top left corner, one under the other.
        GameObject deck = Make.Rect(panel.transform, "Deck View", 0, -200, 900, 1100);
        // Starts with height 0; DeckDisplayController on it adds the thumbnails, and the
        // ScrollRect on the view scrolls it.
        GameObject deckContent = Make.Rect(deck.transform, "Deck Content", -205, 540, 410, 0);
        deckContent.AddComponent<DeckDisplayController>();
        deck.AddComponent<ScrollRect>().content = (RectTransform)deckContent.transform;
        panel.SetActive(false);
    }

    /// <summary>Child 4: tells which class was unlocked.</summary>
    private static GameObject UnlockClassDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Unlock Class Dialog", 0, 0, 800, 700).gameObject;
        UnlockClassDialog unlock = dialog.AddComponent<UnlockClassDialog>();
        Make.Text(dialog.transform, "Unlock Title", "新职业解锁!", 0, 220, 700, 100, 50);
        unlock.UnlockText = Make.Text(dialog.transform, "Unlock Text", "", 0, 60, 700, 150).gameObject;
        Make.Button(dialog.transform, "Unlock OK Button", "好的", unlock.OkayButtonPressed, 0, -220);
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>Child 5: a signpost's text.</summary>
    private static GameObject SignDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Sign Dialog", 0, 0, 800, 700).gameObject;
        SignDialog sign = dialog.AddComponent<SignDialog>();
        // ContentText keeps the Text component itself, where the other dialogs keep GameObjects.
        sign.ContentText = Make.Text(dialog.transform, "Sign Text", "", 0, 80, 700, 400);
        Make.Button(dialog.transform, "Sign OK Button", "好的", sign.OkayButtonPressed, 0, -220);
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>Child 6: what searching a junk pile gave (its child 1 holds the message).</summary>
    private static BreakerDialog BreakerDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Breaker Dialog", 0, 0, 800, 700).gameObject;
        BreakerDialog breaker = dialog.AddComponent<BreakerDialog>();
        Make.Text(dialog.transform, "Breaker Title", "垃圾堆", 0, 250, 700, 100, 50);
        Make.Text(dialog.transform, "Breaker Text", "", 0, 50, 700, 250);
        Make.Button(dialog.transform, "Breaker Close Button", "关闭", breaker.CloseWindow, 0, -220);
        dialog.SetActive(false);
        return breaker;
    }

    /// <summary>A shop item's price and the gold (children 2 and 3), its card thumbnail at the centre.</summary>
    private static GameObject BuyDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Buy Dialog", 0, 0, 800, 1000).gameObject;
        // The collider covers the dialog, like the settings and player menu panels.
        Make.Collider(dialog, 800, 1000);
        BuyDialog buy = dialog.AddComponent<BuyDialog>();
        Make.Text(dialog.transform, "Buy Title", "购买这张卡牌?", 0, 400, 700, 80, 50);
        Make.Image(dialog.transform, "Buy Gold Icon", -300, 250, 60, 60);
        Make.Text(dialog.transform, "Buy Price Text", "", 0, 250, 500, 70);
        Make.Text(dialog.transform, "Buy Gold Text", "", 0, 170, 500, 70);
        // Only Yes is kept on BuyDialog; No is reached only through its click listener.
        buy.yesButton = Make.Button(dialog.transform, "Buy Yes Button", "是", buy.YesButtonPressed, -180, -350, 300).gameObject;
        Make.Button(dialog.transform, "Buy No Button", "否", buy.NoButtonPressed, 180, -350, 300);
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>The shopkeeper's offer: price and gold in a header, the deck in a scroll view to pick from.</summary>
    private static GameObject RemoveDialog(Transform menu)
    {
        GameObject dialog = Make.Image(menu, "Remove Dialog", 0, 0, 1000, 1900).gameObject;
        RemoveDialog remove = dialog.AddComponent<RemoveDialog>();
        // The header is nested in a panel of its own at the dialog's top, with the title and the
        // price and gold texts inside it.
        GameObject header = Make.Rect(Make.Rect(dialog.transform, "Remove Panel", 0, 830, 1000, 200).transform, "Remove Header", 0, 0, 1000, 200);
        Make.Text(header.transform, "Remove Title", "移除一张卡牌?", 0, 50, 900, 60, 44);
        Make.Text(header.transform, "Remove Price Text", "", 0, -10, 900, 50, 36);
        Make.Text(header.transform, "Remove Gold Text", "", 0, -60, 900, 50, 36);
        // The view scrolls the deck list: 12 cards fit in it at a time.
        GameObject view = Make.Rect(dialog.transform, "Remove Deck View", 0, 0, 900, 1500);
        // A collider over the whole list view, so a drag on the list lands on it.
        Make.Collider(view, 900, 1500);
        GameObject content = Make.Stretch(Make.Stretch(view.transform, "Remove Viewport").transform, "Remove Deck Content");
        view.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        ChooseFromDeckController chooser = content.AddComponent<ChooseFromDeckController>();
        // The chooser gets the scroll view and a 420 by 140 frame, the size of the chest's frame,
        // made as a child of the list content.
        chooser.parentScrollView = view;
        chooser.frame = Make.Image(content.transform, "Remove Frame", 0, 0, 420, 140).gameObject;
        remove.chooseFromDeckController = chooser;
        remove.yesButton = Make.Button(dialog.transform, "Remove Yes Button", "是", remove.YesButtonPressed, -180, -850, 300, 120).gameObject;
        Make.Button(dialog.transform, "Remove No Button", "否", remove.NoButtonPressed, 180, -850, 300, 120);
        dialog.SetActive(false);
        return dialog;
    }

    /// <summary>An opened chest: its gold (child 2), two cards to pick from with a frame (child 6), Confirm and Skip.</summary>
    private static GameObject TreasureCanvas(Camera camera)
    {
        GameObject canvas = Make.Canvas("Chest Canvas", camera);
        // The collider is 700 by 900, smaller than the canvas, so it does not cover the full
        // screen.
        Make.Collider(canvas, 700, 900);
        TreasureMenu treasure = canvas.AddComponent<TreasureMenu>();
        Transform t = canvas.transform;
        Make.Text(t, "Chest Title", "宝箱!", 0, 350, 600, 100, 60);
        Make.Image(t, "Chest Gold Icon", -250, 230, 60, 60);
        Make.Text(t, "Chest Gold Text", "", 0, 230, 400, 70);
        Make.Text(t, "Chest Choose Text", "选择一张卡牌:", 0, 120, 600, 70);
        Make.Button(t, "Confirm Button", "确认", treasure.ConfirmButtonPressed, -160, -330, 280);
        Make.Button(t, "Skip Button", "跳过", treasure.SkipButtonPressed, 160, -330, 280);
        Make.Image(t, "Chest Frame", 0, 0, 420, 140);
        canvas.SetActive(false);
        return canvas;
    }

    /// <summary>
    /// One entry for each character Cell can return, plus '@' for the player.
    /// </summary>
    private const string Legend = "legend: @ you, m monster asleep, M monster awake, # wall, + closed door, / open door, C chest, c opened chest, o pot, ? sign, < stairs up, > stairs down, $ shop item, S shopkeeper, x target, . floor, blank: dark";

    /// <summary>What show adds on the Floor: the map around the player while it is on screen (not in a battle), as a grid of characters, top row first.</summary>
    public static void Describe(StringBuilder sb)
    {
        // The map spans 2 * 10 + 1 = 21 cells each way, centred on the player.
        const int radius = 10;
        PlayerCharacterController player = PlayerCharacterController.Instance;
        // Returns nothing while another scene is active, the floor camera is off, or the
        // encounters or visible tiles are not loaded yet. The player null check comes first so
        // player.floorCamera is only read on a live player.
        if (Engine.ActiveScene != "Floor" || player == null || !player.floorCamera.activeInHierarchy || LevelStateManager.Instance.Encounters == null || LightingManager.Instance.currentVisibleTiles == null) return;
        Vector2Int p = player.PlayerCurrentCoords;
        Vector3 w = DivineFavor.TilemapUtils.GridCoordsToWorldCoords(p);
        Camera camera = player.myCam;
        // The floor is printed one-based: CurrentFloor 0 prints "1/" and the total. Invariant
        // culture keeps '.' as the decimal mark on any device.
        sb.Append(string.Format(CultureInfo.InvariantCulture, "floor {0}/{1}, player cell {2} {3} at world point {4:0.##} {5:0.##}; cell x y is at world point x+0.5 y+0.5; camera at {6:0.##} {7:0.##}, size {8:0.##}\n",
            GameManager.Instance.CurrentGameState.CurrentFloor + 1, GameManager.totalFloors, p.x, p.y, w.x, w.y, camera.transform.position.x, camera.transform.position.y, camera.orthographicSize));
        // With the player at 5 -3, this prints x -5..15 and y 7..-13: rows go top to bottom, so y
        // falls.
        sb.Append("map x ").Append(p.x - radius).Append("..").Append(p.x + radius).Append(" left to right (last digit above), y ").Append(p.y + radius).Append("..").Append(p.y - radius).Append(" top to bottom\n     ");
        // Only the last digit of the absolute x is printed, so -12 and 12 both show 2. The five
        // spaces before this row line the digits up with the 4-wide row label and its space.
        for (int x = p.x - radius; x <= p.x + radius; x++) sb.Append(System.Math.Abs(x) % 10);
        sb.Append('\n');
        for (int y = p.y + radius; y >= p.y - radius; y--)
        {
            // The row label is padded to 4 characters, so -13 prints as " -13".
            sb.Append(y.ToString().PadLeft(4)).Append(' ');
            for (int x = p.x - radius; x <= p.x + radius; x++) sb.Append(Cell(new Vector2Int(x, y), p));
            sb.Append('\n');
        }
        sb.Append(Legend).Append('\n');
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins: the player, then darkness, then
    /// monsters, then functional tiles, then target indicators, then floor.
    /// </summary>
    private static char Cell(Vector2Int c, Vector2Int player)
    {
        if (c == player) return '@';
        // Darkness comes before monsters and tiles, so an unseen cell shows blank even when a
        // monster or a wall is there.
        if (!LightingManager.Instance.PlayerCanSee(c)) return ' ';
        LevelStateManager level = LevelStateManager.Instance;
        // A monster hides whatever tile lies under it.
        if (level.Encounters.TryGetValue(c, out Encounter monster)) return monster.State == MonsterState.Sleeping ? 'm' : 'M';
        Vector3Int cell = new Vector3Int(c.x, c.y, 0);
        TileBase tile = GameManager.FunctionalTilemap.GetTile(cell);
        FunctionalTileTypes types = FunctionalTileTypes.Instance;
        if (tile == types.WallTile) return '#';
        // A door tile with no Door entry prints as closed '+'; a chest with no Treasure entry
        // prints as closed 'C'.
        if (tile == types.DoorTile) return level.Doors.TryGetValue(c, out Door door) && door.open ? '/' : '+';
        if (tile == types.TreasureTile) return level.Treasures.TryGetValue(c, out Treasure chest) && chest.open ? 'c' : 'C';
        if (tile == types.BreakableTile) return 'o';
        if (tile == types.SignpostTile) return '?';
        if (tile == types.EntranceTile) return '<';
        if (tile == types.ExitTile) return '>';
        if (tile == types.BuyableItemTile) return '$';
        if (tile == types.ShopkeeperTile) return 'S';
        // The indicator layer is read only when no functional tile matched, so a target on a wall
        // still prints '#'.
        if (GameManager.UIIndicatorsTilemap.GetTile(cell) != null) return 'x';
        // Any other cell, including one with no functional tile at all, prints as floor.
        return '.';
    }
}
