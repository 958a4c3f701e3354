/*
 * Moves the player character across a dungeon floor and switches between the floor view and the
 * battle view. Taps from the Fingers gesture recognizers are debounced and checked against the
 * menu icons. They are then raycast into the world and turned into a grid path, which the
 * moveCharacterAlongPath coroutine walks one tile at a time, reacting to doors, stairs,
 * breakables, treasure, shops, signs and encounters. The flags characterMoving, walkingPath,
 * breakingPot, battleMode and the static isMenuShowing gate input and camera following between
 * handlers. Start looks up menu children by index after all Awakes, and the battle switches remove
 * and re-add the gestures.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DivineFavor;

public class PlayerCharacterController : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; the static SwitchBack and the menus reach this controller through
	/// it.
	/// </summary>
	public static PlayerCharacterController Instance;

	public GameObject playerCharacterObject;
	public Camera myCam;
	public int FloorMoveSpeed;

	public GameObject menuCanvas;
	public GameObject battleOverlay;
	public GameObject battleCamera;
	public GameObject floorCamera;
	public GameObject treasureCanvas;
	public GameObject levelUpDialog;
	public GameObject unlockClassDialog;
	public BreakerDialog breakerDialog;
	public GameObject BuyDialog;
	public GameObject RemoveDialog;
	public GameObject SignDialog;
	public GameObject worldCanvas;

	/// <summary>
	/// Static flag also set by PlayerMenu and RemoveDialog; while true, world taps are ignored and
	/// Update skips the class-unlock check.
	/// </summary>
	public static bool isMenuShowing = false;

	[SerializeField]
	public Vector2Int PlayerCurrentCoords;

	private ScaleGestureRecognizer scaleGesture;
    private TapGestureRecognizer tapGesture;
	private LongPressGestureRecognizer longPressGesture;

	// to make sure that double-clicks don't get double-recorded
	private long lastTimeTapped;
	/// <summary>
	/// Milliseconds a tap must follow the last accepted one. SwitchBack and SwitchToFloorMode store
	/// now plus this value, so after a menu closes at t=1000 a tap at 1150 is rejected (50 &lt;
	/// 100) and one at 1200 is accepted.
	/// </summary>
	private const long minTimeBetweenTaps = 100;
	/// <summary>
	/// Unix epoch in UTC, the base for CurrentTimeMillis.
	/// </summary>
	private static readonly System.DateTime Jan1st1970 = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	/// <summary>
	/// Grid tiles still to walk, consumed from the front; executeClick replaces the whole list with
	/// a fresh path.
	/// </summary>
	private List<Vector2Int> remainingPath;
	/// <summary>
	/// True while a walk is wanted; clearing it ends the walking loop after the step in progress.
	/// </summary>
	private bool characterMoving;
	/// <summary>
	/// True while moveCharacterAlongPath runs, so executeClick never starts a second walk
	/// coroutine.
	/// </summary>
	private bool walkingPath;
	/// <summary>
	/// True during the bump in breakTile, which pauses camera following in Update.
	/// </summary>
	private bool breakingPot;

	private BoxCollider2D playerIconCollider;
	private GameObject playerMenu;

	private BoxCollider2D settingsIconCollider;
	private GameObject settingsMenu;

	public SimpleHealthBar FloorHealthBar;
	public Text PlayerStatusText;

	/// <summary>
	/// Set by SwitchToBattleMode and cleared by SwitchToFloorMode; gesture handlers ignore floor
	/// input while it is set.
	/// </summary>
	private bool battleMode;

	/// <summary>
	/// Replaces any earlier Instance, resets walking state and creates the BreakableTiles singleton
	/// before any tile is broken.
	/// </summary>
	private void Awake()
    {
		if (Instance != this)
		{
            Destroy(Instance);
        }
        Instance = this;
        characterMoving = false;
        breakingPot = false;
        remainingPath = new List<Vector2Int>();

        BreakableTiles.GetInstance();

        UpdateHealthBar();
    }

    // Update is called once per frame
    void Update()
    {
		// The camera follows only during a walk and not during a pot bump, so the half-step of
		// breakTile does not move the camera.
		if (characterMoving && !breakingPot)
		{
			UpdateCamera();
		}
		if (!isMenuShowing && !battleMode)
        {
            Achievements.Instance().CheckClassUnlocked();
        }
	}

	/// <summary>
	/// Snaps the camera onto the avatar at a fixed z of -1; does nothing before an avatar exists.
	/// </summary>
	public void CenterCamera()
	{
		if (playerCharacterObject == null)
		{
            return;
		}
		CameraController.Instance.SetPosition(new Vector3(playerCharacterObject.transform.position.x, playerCharacterObject.transform.position.y, -1));
	}

	/// <summary>
	/// Same as CenterCamera but through SoftSetPosition; Update calls it every frame while walking.
	/// </summary>
	public void UpdateCamera() {
        if (playerCharacterObject == null)
        {
            return;
        }
        CameraController.Instance.SoftSetPosition(new Vector3(playerCharacterObject.transform.position.x, playerCharacterObject.transform.position.y, -1));
    }

    // Start is called after all Awake()s
    void Start()
    {
        InitFingers();

        // The avatar is spawned and placed a quarter second after Start rather than immediately.
        Invoke("moveCharacterToInitialLocation", 0.25f);

        // We can get these now because all Awakes have finished (including LevelManager.Awake)
		playerIconCollider = menuCanvas.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<BoxCollider2D>();
		playerMenu = menuCanvas.transform.GetChild(3).gameObject;

		settingsIconCollider = menuCanvas.transform.GetChild(0).GetChild(1).GetComponent<BoxCollider2D>();
		settingsMenu = menuCanvas.transform.GetChild(1).gameObject;

		// Overwrites any inspector value with the component on the seventh child of the menu
		// canvas.
		breakerDialog = menuCanvas.transform.GetChild(6).gameObject.GetComponent<BreakerDialog>();

        // The floor health bar is found by a fixed child path inside the menu canvas and refreshed
        // at once.
        FloorHealthBar = menuCanvas.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<SimpleHealthBar>();
        UpdateHealthBar();
	}

	/// <summary>
	/// Destroys the current avatar and instantiates the prefab at Resources/Characters/&lt;avatar
	/// filename&gt;; callers position the new object themselves.
	/// </summary>
	public void UpdateAvatar()
	{
        Destroy(playerCharacterObject);

        string avatarFilename = Player.GetInstance().getAvatarFilename();
		playerCharacterObject = (GameObject)Instantiate(Resources.Load("Characters/" + avatarFilename, typeof(GameObject)));
	}

    public void UpdateHealthBar()
    {
        FloorHealthBar.UpdateBar(Player.GetInstance().health, Player.GetInstance().maxHealth);
    }

    /// <summary>
    /// Each recognizer gets its own handler plus AnyTouchPerformed; ClearFingers removes all three
    /// on entering battle, and SwitchToFloorMode calls this again to build fresh ones.
    /// </summary>
    private void InitFingers()
    {
        tapGesture = new TapGestureRecognizer();
		tapGesture.StateUpdated += TapGesturePerformed;
		tapGesture.StateUpdated += AnyTouchPerformed;
		FingersScript.Instance.AddGesture(tapGesture);

		scaleGesture = new ScaleGestureRecognizer();
		scaleGesture.StateUpdated += ScaleGesturePerformed;
		scaleGesture.StateUpdated += AnyTouchPerformed;
		FingersScript.Instance.AddGesture(scaleGesture);

		longPressGesture = new LongPressGestureRecognizer();
		longPressGesture.StateUpdated += LongPressGesturePerformed;
		longPressGesture.StateUpdated += AnyTouchPerformed;
		FingersScript.Instance.AddGesture(longPressGesture);
    }

	private void ClearFingers()
	{
		FingersScript.Instance.RemoveGesture(tapGesture);
		FingersScript.Instance.RemoveGesture(scaleGesture);
		FingersScript.Instance.RemoveGesture(longPressGesture);
		FingersScript.Reset();
	}

	public void moveCharacterToInitialLocation()
	{
		UpdateAvatar();

		// Places the new avatar on its grid tile, zeroes its Rigidbody2D velocity, snaps the
		// camera there and recomputes lighting around the start tile.
		Vector3 worldCoords = TilemapUtils.GridCoordsToWorldCoords(PlayerCurrentCoords) + FloorUtils.PrefabOffset;
		playerCharacterObject.transform.position = worldCoords;
		playerCharacterObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		CameraController.Instance.SetPosition(new Vector3(worldCoords.x, worldCoords.y, -1));
		LightingManager.Instance.UpdateLighting(PlayerCurrentCoords);
	}

	/// <summary>
	/// Milliseconds since the Unix epoch in UTC, truncated to a long.
	/// </summary>
	public static long CurrentTimeMillis()
	{
        return (long)(System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
	}

	/// <summary>
	/// Acts only on a finished tap outside battle. Menu icons are checked before anything else, and
	/// an open menu swallows the tap; otherwise the collider under the point decides the grid cell
	/// to walk to.
	/// </summary>
	private void TapGesturePerformed(DigitalRubyShared.GestureRecognizer r)
	{
		if (r.State == GestureRecognizerState.Ended && !battleMode)
		{
			// only let this happen if it has been at least 100 milliseconds since the last call
			if (r.State == GestureRecognizerState.Ended &&
					CurrentTimeMillis() - lastTimeTapped >= minTimeBetweenTaps)
			{
				lastTimeTapped = CurrentTimeMillis();


				Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(r.FocusX, r.FocusY, 0.0f));

				// Check if we should close the menu
				if (checkMenuTouches(mouseWorldPos))
				{
					return;
				}

				// If the menu is showing we just return
				if (isMenuShowing)
				{
					return;
				}

				// If we're here, the menu should be closed

				// Check if there's anything clickable here
				Vector3 screenTouchPoint = Camera.main.ScreenToWorldPoint(new Vector3(r.FocusX, r.FocusY, 0.0f));
				Vector2 screenTouchPosition = new Vector2(screenTouchPoint.x, screenTouchPoint.y);

				// A zero direction and distance makes the raycast hit only a collider that
				// contains the touch point itself.
				RaycastHit2D screenTouchRaycastHit = Physics2D.Raycast(screenTouchPosition, Vector2.zero, 0.0f);
				if (screenTouchRaycastHit)
				{
					executeClick(TilemapUtils.WorldCoordsToGridCoords(screenTouchRaycastHit.point));
				}
			}
		}

	}

	/// <summary>
	/// While pinching on the floor, multiplies the camera zoom by the gesture's current
	/// ScaleMultiplier.
	/// </summary>
	private void ScaleGesturePerformed(DigitalRubyShared.GestureRecognizer r)
	{
		if (battleMode)
		{
			return;
		}
		if (r.State == GestureRecognizerState.Executing)
		{
			CameraController.Instance.ScaleMultiplicatively(scaleGesture.ScaleMultiplier);
		}
	}

	/// <summary>
	/// A long press drags the camera by the finger's movement since the last update.
	/// </summary>
	private void LongPressGesturePerformed(DigitalRubyShared.GestureRecognizer r)
	{
		if (battleMode || playerCharacterObject == null)
		{
			return;
		}
		if (r.State == GestureRecognizerState.Executing)
		{
			CameraController.Instance.Translate(new Vector3(r.DeltaX, r.DeltaY, 0));
		}
	}

	/// <summary>
	/// The start or end of any gesture marks the camera as not idle.
	/// </summary>
	private void AnyTouchPerformed(DigitalRubyShared.GestureRecognizer r)
	{
		if (battleMode || playerCharacterObject == null)
		{
			return;
		}
		if (r.State == GestureRecognizerState.Began || r.State == GestureRecognizerState.Ended)
		{
			CameraController.Instance.Idle = false;
		}
	}

	/// <summary>
	/// Collider bounds are 3D, so the point's z is copied from each collider's centre before
	/// Contains. The settings icon is ignored while the player menu is active. True means the tap
	/// opened a menu and was consumed.
	/// </summary>
	private bool checkMenuTouches(Vector3 worldPoint) {
		worldPoint.z = settingsIconCollider.bounds.center.z;
		if (settingsIconCollider.bounds.Contains(worldPoint) && !playerMenu.activeInHierarchy)
		{
			isMenuShowing = true;
			settingsMenu.SetActive(true);
            NoiseMaker.Instance.Play("Button");
            return true;
        }

		worldPoint.z = playerIconCollider.bounds.center.z;
		if (playerIconCollider.bounds.Contains(worldPoint))
		{
			isMenuShowing = true;
			playerMenu.SetActive(true);
            NoiseMaker.Instance.Play("Button");
            return true;
        }

		return false;
	}

	/// <summary>
	/// A tap during a walk only stops it; the next tap picks a new target. Cells the player cannot
	/// see are refused while fog of war is on.
	/// </summary>
	private void executeClick(Vector2Int coords)
	{
		LevelStateManager.Instance.RemoveCurrentCrosshair();

		if (characterMoving)
		{
			characterMoving = false;

			return;
		}

		// We can't move if it's dark
		if (!LightingManager.Instance.PlayerCanSee(coords) && GameManager.Instance.IsFogOfWarEnabled())
		{
			return;
		}

		LevelStateManager.Instance.SetCrosshair(coords);

		remainingPath = FloorUtils.Instance.FindPath(PlayerCurrentCoords, coords);
		characterMoving = true;
		// A walk that was stopped but is still finishing its step goes on along the new path.
		if (!walkingPath) StartCoroutine(moveCharacterAlongPath());
	}

	public void StopCharacterMoving()
	{
		StartCoroutine(removeCrosshairAfterDelay());
		characterMoving = false;
	}

	private IEnumerator removeCrosshairAfterDelay()
	{
		yield return new WaitForSeconds(0.5f);

		LevelStateManager.Instance.RemoveCurrentCrosshair();
	}

	/// <summary>
	/// An empty path, as from tapping the current tile, still passes a monster turn and reopens the
	/// buy dialog when standing on a buyable tile. Each step pops the front tile. An encounter on
	/// that tile starts a battle before any move, and a non-null tile type with no branch below is
	/// popped without moving.
	/// </summary>
	private IEnumerator moveCharacterAlongPath()
	{
		walkingPath = true;
		if (remainingPath.Count == 0)
		{
			LevelStateManager.Instance.TakeMonsterTurn();

			if (!battleMode && GameManager.FunctionalTilemap.GetTile(new Vector3Int(PlayerCurrentCoords.x, PlayerCurrentCoords.y, 0)) == FunctionalTileTypes.Instance.BuyableItemTile)
			{
				yield return showBuyItemDialog(PlayerCurrentCoords);
			}
		}

		// Clearing characterMoving from a tap ends the loop after the current step, unless a new
		// destination was tapped meanwhile.
		while (remainingPath.Count > 0 && characterMoving)
		{
			Vector2Int coords = remainingPath.First();
			remainingPath.RemoveAt(0);

			TileBase destTile = GameManager.FunctionalTilemap.GetTile(new Vector3Int(coords.x, coords.y, 0));

			Encounter enc;
			if (LevelStateManager.Instance.Encounters.TryGetValue(coords, out enc))
			{
				GameManager.Instance.CurrentEncounters = enc.encounterSet;
				SwitchToBattleMode();
				break;
			}

			if (destTile == null)
			{
				yield return moveCharacterNoCheck(coords);
			}
			else if (destTile == FunctionalTileTypes.Instance.DoorTile)
			{
				Door door;
				LevelStateManager.Instance.Doors.TryGetValue(coords, out door);
				// A locked door ends the walk; a closed one is opened, its tile swapped and the
				// move made.
				if (door.locked)
				{
					break;
				}
				if (!door.open)
				{
					NoiseMaker.Instance.Play("Open Door");
					GameManager.DoorsTilemap.SetTile(new Vector3Int(coords.x, coords.y, 0), FurnitureTileTypes.Instance.DoorOpenTile);
					door.open = true;
				}
				yield return moveCharacterNoCheck(coords);
			}
			else if (destTile == FunctionalTileTypes.Instance.EntranceTile)
			{
				// Stairs change floor and end the walk without stepping onto them.
				GameManager.Instance.GoUpOneFloor();
				NoiseMaker.Instance.PlayRandomMagicSound();
				break;
			}
			else if (destTile == FunctionalTileTypes.Instance.ExitTile)
			{
				GameManager.Instance.GoDownOneFloor();
				NoiseMaker.Instance.PlayRandomMagicSound();
				break;
			}
			else if (destTile == FunctionalTileTypes.Instance.BreakableTile)
			{
				// We'll open the breakable tile towards the character
				TileBase brokenTile = BreakableTiles.GetInstance().BreakTile((Tile)GameManager.FurnitureTilemap.GetTile(new Vector3Int(coords.x, coords.y, 0)));
				// The character bumps the breakable tile and stays put; after a monster turn the
				// walk ends.
				yield return breakTile(coords, brokenTile);
				LevelStateManager.Instance.TakeMonsterTurn();

				break;
			}
			else if (destTile == FunctionalTileTypes.Instance.TreasureTile)
			{
				// The character does not step onto a treasure tile.
				yield return getTreasure(coords);
			}
			else if (destTile == FunctionalTileTypes.Instance.BuyableItemTile)
			{
				yield return moveCharacterNoCheck(coords);
				// Buy and sign dialogs open only when this tile is the last on the path, so
				// walking across them shows nothing.
				if (remainingPath.Count == 0)
				{
					yield return showBuyItemDialog(coords);
				}
			}
			else if (destTile == FunctionalTileTypes.Instance.ShopkeeperTile)
			{
				// The character does not step onto the shopkeeper; the card-removal dialog opens
				// instead.
				yield return showRemoveDialog();
			}
			else if (destTile == FunctionalTileTypes.Instance.SignpostTile)
			{
				yield return moveCharacterNoCheck(coords);

				if (remainingPath.Count == 0)
				{	
					yield return showSignDialog(coords);
				}
			}
		}
		// Reached after every exit from the loop, including each break, so the crosshair is
		// cleared and a new walk can start.
		StopCharacterMoving();
		walkingPath = false;
	}

	/// <summary>
	/// A closed chest first costs a monster turn; if that turn started a battle the chest stays
	/// closed. A chest that is already open, or absent from Treasures, is dropped from the
	/// dictionary and broken with no furniture left behind.
	/// </summary>
	private IEnumerator getTreasure(Vector2Int coords)
	{
		Treasure treasure;
		LevelStateManager.Instance.Treasures.TryGetValue(coords, out treasure);

		if (treasure != null && !treasure.open)
		{
			LevelStateManager.Instance.TakeMonsterTurn();
			if (battleMode) {
				yield break;
			}

			treasure.open = true;
			GameManager.FurnitureTilemap.SetTile(new Vector3Int(coords.x, coords.y, 0), FurnitureTileTypes.Instance.TreasureChestOpenTile);

			treasureCanvas.GetComponent<TreasureMenu>().treasure = treasure;
			treasureCanvas.SetActive(true);
            NoiseMaker.Instance.Play("Open Chest");
			LevelStateManager.Instance.RemoveCurrentCrosshair();
		}
		else
		{
			LevelStateManager.Instance.Treasures.Remove(coords);
            NoiseMaker.Instance.PlayBreakingSound("bonepile");
            yield return breakTile(coords, null);
			LevelStateManager.Instance.TakeMonsterTurn();
		}
	}

	/// <summary>
	/// The shop cost is read from the deck library entry of the item at these coords. The coroutine
	/// yields nothing, so the walk goes on at once with the dialog open.
	/// </summary>
	private IEnumerator showBuyItemDialog(Vector2Int coords)
	{
		var item = LevelStateManager.Instance.Buyables[coords];
		BuyDialog.GetComponent<BuyDialog>().item = item;
		BuyDialog.GetComponent<BuyDialog>().cost = Player.GetInstance().deck.library[item].shopCost;
		BuyDialog.GetComponent<BuyDialog>().coords = coords;
		BuyDialog.SetActive(true);
		yield break;
	}

    private IEnumerator showRemoveDialog()
    {
		this.RemoveDialog.GetComponent<RemoveDialog>().cost = Player.GetInstance().nextRemoveCardCost;
        RemoveDialog.SetActive(true);
        yield break;
    }

    private IEnumerator showSignDialog(Vector2Int coords)
    {
        SignDialog.GetComponent<SignDialog>().ContentText.text = LevelStateManager.Instance.Signs[coords];
        SignDialog.SetActive(true);
        yield break;
    }
	
	/// <summary>
	/// Worked example: player at (3,5), pot at (4,5) gives diff (1,0) and halfway (3.5,5). The
	/// first half-step truncates to (3,5) and moves the sprite to x 3.5; the tile swap happens at
	/// the peak, then the character returns. From (4,5) towards (3,5) the halfway point (3.5,5)
	/// truncates to (3,5), so PlayerCurrentCoords briefly changes before the move back.
	/// </summary>
	private IEnumerator breakTile(Vector2Int coords, TileBase brokenTile)
	{
		breakingPot = true;
		// To break a tile, we're going to bump the character towards where the pot was one square and then set the pot back to place, bump back, and then remove the pot

		Vector2Int backToSameSpace = PlayerCurrentCoords;

		// Get the half-way point between the coordinates
		Vector2 diff = coords - PlayerCurrentCoords;
		Vector2 halfwayPoint = (Vector2)PlayerCurrentCoords + (diff / 2.0f);

		// Move the character halfway to the location
		yield return moveCharacterNoCheck(halfwayPoint);
		
		// Set the new furniture tile
		GameManager.FurnitureTilemap.SetTile(new Vector3Int(coords.x, coords.y, 0), brokenTile);

		// Move the character back to the same location as before
		yield return moveCharacterNoCheck(backToSameSpace);

		// About a one-in-three chance of one gold, shown as floating text above the avatar.
		float rand = UnityEngine.Random.Range (0.0f, 1.0f);
		if (rand < 0.333f) {
			Player.GetInstance().gold++;
			WorldText text = WorldText.MakeNewInstance(worldCanvas.transform, playerCharacterObject.transform.position + Vector3.up);
			text.SetGoldGain(1);
            NoiseMaker.Instance.Play("Small Coins");
        }

		// Clearing the functional tile makes the broken cell plain floor for later paths.
		GameManager.FunctionalTilemap.SetTile(new Vector3Int(coords.x, coords.y, 0), null);

		breakingPot = false;
	}

	/// <summary>
	/// Re-entry is ignored; the game is saved before the battle starts.
	/// </summary>
	public void SwitchToBattleMode()
	{
		if (battleMode)
		{
			return;
		}
		battleMode = true;
		GameManager.Instance.SaveToFile();
		
		LevelStateManager.Instance.ClearAwokenSymbols();
		StartCoroutine(switchToBattleModeCoroutine());
	}

	private IEnumerator switchToBattleModeCoroutine()
	{
        // If the first encounter's enemy has this specific name, the win scene is loaded and a won
        // run is saved. The rest of the coroutine still runs.
        if (GameManager.Instance.CurrentEncounters.First().Value.EnemyName.Equals("Card Crusader"))
        {
            AnalyticsEvent.LevelComplete(GameManager.Instance.CurrentGameState.CurrentFloor);
            AnalyticsEvent.GameOver();
			SceneManager.LoadScene("YouWon");
			Player.GetInstance().didWin = true;
			PastRun pastRun = new PastRun();
			pastRun.DidWin();
			pastRun.Save();
		}
        LevelStateManager.Instance.RemoveCurrentCrosshair();

        NoiseMaker.Instance.PlayRandomMagicSound();
		yield return GameManager.Instance.FadeInLoadingScreen("准备战斗!");

		// Gestures are removed only after the loading screen has faded in, and the battle camera
		// replaces the floor camera.
		ClearFingers();
		battleOverlay.SetActive(true);
		floorCamera.SetActive(false);
		battleCamera.SetActive(true);
        UpdateHealthBar();

        GameManager.Instance.TurnOffLoadingScreen();
    }

    /// <summary>
    /// Ends the encounter, saves and restores floor gestures and cameras, then checks for a
    /// level-up and class unlocks. Taps are blocked for the debounce window, and the camera is
    /// recentred again after 0.05 s.
    /// </summary>
    public void SwitchToFloorMode()
    {
        GameManager.Instance.CurrentEncounterFinished();
        GameManager.Instance.SaveToFile();

        battleMode = false;
		InitFingers();

        CenterCamera();

        UpdateHealthBar();

        battleOverlay.SetActive(false);
		floorCamera.SetActive(true);
		battleCamera.SetActive(false);

        Player.GetInstance().CheckLevelUp();
        Achievements.Instance().CheckClassUnlocked();

        Instance.lastTimeTapped = CurrentTimeMillis() + minTimeBetweenTaps;

        Instance.Invoke("CenterCamera", 0.05f);
    }

	/// <summary>
	/// Called when PlayerMenu is disabled and when RemoveDialog closes; clears the menu flag,
	/// refreshes health, blocks taps briefly and recentres the camera.
	/// </summary>
	public static void SwitchBack()
	{
		isMenuShowing = false;
        Instance.UpdateHealthBar();
		Instance.lastTimeTapped = CurrentTimeMillis() + minTimeBetweenTaps;

        Instance.Invoke("CenterCamera", 0.05f);
    }

	/// <summary>
	/// A step of exactly +1 in x mirrors the sprite (scale x -1) and -1 restores it; fractional
	/// bump steps keep the facing. Coordinates are truncated to ints and set before the monster
	/// turn and lighting update, and the animated move is awaited last.
	/// </summary>
	private IEnumerator moveCharacterNoCheck(Vector2 coords)
	{
        NoiseMaker.Instance.PlayWalkingSound();

		Tracker.GetInstance().IncrementTilesWalked();

		if (coords.x - PlayerCurrentCoords.x == 1)
		{
			playerCharacterObject.transform.localScale = new Vector3 (-1, 1, 1);
		}
		else if (coords.x - PlayerCurrentCoords.x == -1)
		{
			playerCharacterObject.transform.localScale = new Vector3 (1, 1, 1);
		}

		// Set the player's location
		if ((Vector2)PlayerCurrentCoords != coords)
		{
			PlayerCurrentCoords = new Vector2Int((int)coords.x, (int)coords.y);
		}

		LevelStateManager.Instance.TakeMonsterTurn();

		// Update Lighting
		LightingManager.Instance.UpdateLighting(PlayerCurrentCoords);

		Vector3 worldCoords = TilemapUtils.GridCoordsToWorldCoords(coords) + FloorUtils.PrefabOffset;
        yield return FloorUtils.Instance.MoveFloorObject(playerCharacterObject, worldCoords, FloorMoveSpeed);
	}

    /// <summary>
    /// The energy-increased marker inside the dialog is shown only when the flag is true.
    /// </summary>
    public void ShowLevelUpDialog(bool energyIncreased)
    {
        NoiseMaker.Instance.Play("Level Up");

        levelUpDialog.SetActive(true);
        levelUpDialog.GetComponent<LevelUpDialog>().EnergyIncreased.SetActive(energyIncreased);
    }

    public void HideLevelUpDialog()
    {
        levelUpDialog.SetActive(false);
    }

    public void ShowUnlockClassDialog()
    {
        NoiseMaker.Instance.Play("Unlock Class");

        unlockClassDialog.SetActive(true);
    }
}
