/*
 * Runs one dungeon session as a scene singleton. Awake finds the tagged tilemaps under GameGrid
 * and exposes them through static properties. Start then either restores a SaveGame from disk or
 * builds a new one and generates a floor. The SaveGame keeps every visited floor as a Floor object
 * plus the Player and Tracker instances, so SaveCurrentGameState must run before any Clear or
 * floor index change to capture the level being left. Floor changes run as coroutines that fade in
 * the loading screen, save, clear, step CurrentFloor, then load or generate. Files are written
 * with a BinaryFormatter that has surrogates for Vector2Int and System.Random.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using System;

public class GameManager : MonoBehaviour
{
	public static GameManager Instance;
	/// <summary>
	/// Read once in Start: only when this is set and the save file exists is the game restored from
	/// disk instead of generated.
	/// </summary>
	public static bool AttemptLoad;
	public static string Version = "v1.0";
	public static CharacterClass characterClass;
	public static int characterAvatar = 0;
	public static bool isTutorial = false;
	/// <summary>
	/// Denominator of the floor counter; FloorSongs below also has one entry per floor index 0 to
	/// 9.
	/// </summary>
	public static int totalFloors = 10;
	public const double MaxVikingPhysicalDamageBonus = 0.75;
	public const double SorcererMagicDamageBonus = 1.8;
	public const int NomadBowEnergyReduction = 1;
	public const double CrusaderBlockBonus = 1.3;
	public const double BishopHealBonus = 1.6;
	public const double RoyalPoisonBonus = 1.5;
	public const int HoodlumCardsPlayedPerHeal = 3;
	public const int HoodlumCardsPlayedHealAmount = 2;
	//Outside of Unity inspector
	public SaveGame CurrentGameState;
	public Grid GameGrid;
	/// <summary>
	/// Enemies of the encounter in progress, keyed by their grid cell; experience, gold, cleanup
	/// and analytics all iterate this map.
	/// </summary>
	public Dictionary<Vector2Int, Encounter> CurrentEncounters;
	//Inside of Unity inspector
	public GameObject LoadingScreen;
	public GameObject floorText;
	public bool DebugMode;
	public CharacterClass DebugStartingClass;
	public int DebugStartingLevel;
	public int DebugStartingFloor;
	public int DebugStartingGold;
	public int DebugStartingEnergy;
	public int DebugStartingHealth;
	public String[] DebugStartingHand;
	public bool DebugGenerateMonsters;
	public bool DebugMonstersAggro;
	public bool DebugFogOfWarEnabled;
	public int DebugFloorGenSeed;

	private Tilemap functionalTilemap;
	private Tilemap floorTilemap;
	private Tilemap wallsTilemap;
	private Tilemap doorsTilemap;
	private Tilemap furnitureTilemap;
	private Tilemap fogofwarTilemap;
	private Tilemap currentVisionTilemap;
	private Tilemap uiIndicatorsTilemap;

	/// <summary>
	/// Indexed by CurrentGameState.CurrentFloor, so floor index 4 plays the fifth entry;
	/// UpdateFloorText only restarts music when the name differs from the current song.
	/// </summary>
	private string[] FloorSongs = { "Obsidian", "Obsidian", "Obsidian", "Obsidian", "Advent", "Advent", "Advent", "Time", "Time", "Time" };


	/// <summary>
	/// These static accessors go through Instance, so they only return a tilemap after Awake has
	/// run on the live GameManager.
	/// </summary>
	public static Tilemap FunctionalTilemap
	{
		get
		{
			return Instance.functionalTilemap;
		}
	}

	public static Tilemap FloorTilemap
	{
		get
		{
			return Instance.floorTilemap;
		}
	}

	public static Tilemap WallsTilemap
	{
		get
		{
			return Instance.wallsTilemap;
		}
	}

	public static Tilemap DoorsTilemap
	{
		get
		{
			return Instance.doorsTilemap;
		}
	}

	public static Tilemap FurnitureTilemap
	{
		get
		{
			return Instance.furnitureTilemap;
		}
	}

	public static Tilemap FogOfWarTilemap
	{
		get
		{
			return Instance.fogofwarTilemap;
		}
	}

	public static Tilemap CurrentVisionTilemap
	{
		get
		{
			return Instance.currentVisionTilemap;
		}
	}

	public static Tilemap UIIndicatorsTilemap
	{
		get
		{
			return Instance.uiIndicatorsTilemap;
		}
	}

	//Awake is always called before any Start functions
	void Awake()
	{
		//Check if there is already an instance of GameManager
		if (Instance != this)
		{
			//Destroy the old GameManager
			Destroy(Instance);
		}

		//Assign instance to this Game Manager
		Instance = this;

		// A fresh scene starts with no encounter and no game state; Start fills CurrentGameState
		// by loading or generating.
		CurrentEncounters = new Dictionary<Vector2Int, Encounter>();
		CurrentGameState = null;

		foreach (Transform child in GameGrid.transform)
		{
			// The Functional check sits outside the else-if chain, so the block below still runs
			// for every child, including a Functional one, which simply matches none of its tags.
			if (child.tag == "Functional") { functionalTilemap = child.gameObject.GetComponent<Tilemap>(); }
			{
				if (child.tag == "Floors")
				{
					floorTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "Furniture")
				{
					furnitureTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "Walls")
				{
					wallsTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "Doors")
				{
					doorsTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "Furniture")
				{
					furnitureTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "FogOfWar")
				{
					fogofwarTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "CurrentVision")
				{
					currentVisionTilemap = child.gameObject.GetComponent<Tilemap>();
				}
				else if (child.tag == "UIIndicators")
				{
					uiIndicatorsTilemap = child.gameObject.GetComponent<Tilemap>();
				}
			}
		}

		// Every tilemap is required; a missing tag stops Awake with an exception rather than
		// failing later on a null tilemap.
		if (functionalTilemap == null)
		{
			throw new Exception("Can't find FunctionalTilemap!");
		}
		if (floorTilemap == null)
		{
			throw new Exception("Can't find FloorTilemap!");
		}
		if (wallsTilemap == null)
		{
			throw new Exception("Can't find WallsTilemap!");
		}
		if (doorsTilemap == null)
		{
			throw new Exception("Can't find DoorsTilemap!");
		}
		if (furnitureTilemap == null)
		{
			throw new Exception("Can't find FurnitureTilemap!");
		}
		if (fogofwarTilemap == null)
		{
			throw new Exception("Can't find FogOfWarTilemap!");
		}
		if (currentVisionTilemap == null)
		{
			throw new Exception("Can't find CurrentVisionTilemap!");
		}
		if (uiIndicatorsTilemap == null)
		{
			throw new Exception("Can't find UIIndicatorsTilemap!");
		}
	}

	void Start()
	{
		// Empties level and lighting state and drops the player instance before any floor is
		// loaded or generated.
		Clear();
		Player.ClearInstance();

		// Loading and generation happen only in the scene named Floor; other scenes just get the
		// floor text update below.
		if (SceneManager.GetActiveScene().name == "Floor")
		{
			try
			{
				if (AttemptLoad && CanLoadFromFile())
				{
					Debug.Log("Loading save game from file: " + GetSaveFilePath());
					// LoadFromFile replaces CurrentGameState before returning the current floor,
					// so the two lines after it read the restored player and tracker.
					LevelStateManager.Instance.LoadFromFloorObject(LoadFromFile());
					Player.SetInstance(CurrentGameState.PlayerState);
					Tracker.SetInstance(CurrentGameState.TrackerState);
				}
				else
				{
					Debug.Log("AttemptLoad is " + AttemptLoad);
					Debug.Log("CanLoadFromFile is " + CanLoadFromFile());
					Debug.Log("No save game file found. Generating a new level");
					if (IsDebugMode())
					{
						CurrentGameState = new SaveGame(new List<Floor>(), DebugStartingFloor);
					}
					else
					{
						CurrentGameState = new SaveGame(new List<Floor>(), 0);
					}
					// Generation must run before SaveCurrentGameState so the new level is
					// captured; with CurrentFloor 0 and no floors stored, the save appends it as
					// floor 0.
					FloorGeneration.Instance.GenerateNewFloor();
					SaveCurrentGameState();
					Player.ResetInstance();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				Debug.LogWarning("Error while loading floor. Generating a new one.");
				Clear();
				CurrentGameState = new SaveGame(new List<Floor>(), 0);
				FloorGeneration.Instance.GenerateNewFloor();
				SaveCurrentGameState();
				Player.ResetInstance();
			}
		}

		UpdateFloorText();

		// Override parameters for debugging
		if (IsDebugMode())
		{
			if (DebugStartingLevel != 0)
			{
				Player.GetInstance().level = DebugStartingLevel;
			}

			if (DebugStartingGold != 0)
			{
				Player.GetInstance().gold = DebugStartingGold;
			}

			if (DebugStartingHand.Length > 0)
			{
				Player.GetInstance().ResetHand(DebugStartingHand);
			}

			if (DebugStartingEnergy > 0)
			{
				Player.GetInstance().maxEnergy = DebugStartingEnergy;
			}

			if (DebugStartingHealth > 0)
			{
				Player.GetInstance().health = DebugStartingHealth;
				Player.GetInstance().maxHealth = DebugStartingHealth;
			}

			characterClass = DebugStartingClass;
			Player.GetInstance().characterClass = DebugStartingClass;

			if (!DebugFogOfWarEnabled)
            {
				fogofwarTilemap.gameObject.SetActive(false);
            }
        }
	}

	public bool IsDebugMode()
	{
		return false;
	}

	public bool IsFogOfWarEnabled()
	{
		if (!IsDebugMode())
		{
			return true;
		}
		return DebugFogOfWarEnabled;
	}

	public bool ShouldGenerateMonsters()
	{
		if (!IsDebugMode())
		{
			return true;
		}
		return DebugGenerateMonsters;
	}

	public IEnumerator FadeInLoadingScreen(string text)
	{
		LoadingScreen.GetComponentInChildren<Text>().text = text;
		LoadingScreen.SetActive(true);

		// Raises the alpha of the image and its text in steps of 0.2, pausing 0.07 seconds per
		// step, then holds 0.6 seconds; callers yield on this coroutine so saving waits for the
		// full fade.
		for (float i = 0f; i <= 1f; i += 0.2f)
		{
			Color c = LoadingScreen.GetComponent<Image>().color;
			LoadingScreen.GetComponent<Image>().color = new Color(c.r, c.g, c.b, i);
			c = LoadingScreen.GetComponentInChildren<Text>().color;
			LoadingScreen.GetComponentInChildren<Text>().color = new Color(c.r, c.g, c.b, i);
			yield return new WaitForSeconds(.07f);
		}
		yield return new WaitForSeconds(0.6f);
	}

	public void TurnOffLoadingScreen()
	{
		LoadingScreen.SetActive(false);
	}

	public void LoadCurrentFloor()
	{
		// Loads only an index that already has a stored Floor; otherwise it logs the mismatch and
		// leaves the level as it is.
		if (CurrentGameState.CurrentFloor < CurrentGameState.Floors.Count && CurrentGameState.CurrentFloor >= 0)
		{
			LevelStateManager.Instance.LoadFromFloorObject(CurrentGameState.Floors[CurrentGameState.CurrentFloor]);
			Debug.Log("Current floor: " + CurrentGameState.CurrentFloor);
		}
		else
		{
			Debug.LogError("Can't load current floor! Current floor set to " + CurrentGameState.CurrentFloor + " but only " + CurrentGameState.Floors.Count + " floor(s) exist!");
		}
	}

	/// <summary>
	/// Sums enemy levels, counting each enemy as at least 1: levels 0, 3 and 5 give 1 + 3 + 5 = 9.
	/// </summary>
	public int CalculateExperience()
	{
		int experienceGained = 0;
		foreach (KeyValuePair<Vector2Int, Encounter> entry in CurrentEncounters)
		{
			int enemyExperience = entry.Value.level;
			if (enemyExperience < 1)
			{
				enemyExperience = 1;
			}
			experienceGained += enemyExperience;
		}
		return experienceGained;
	}

	public int CalculateGold()
	{
		int enemyStrength = CalculateExperience();
		// Integer half of the experience plus Unity's integer Random.Range with an exclusive
		// maximum, so 9 experience gives 4 + 5..9, that is 8 to 13 gold.
		return (enemyStrength / 2) + UnityEngine.Random.Range(5, 10);
	}

	public void CurrentEncounterFinished()
	{
		// Experience is granted before the enemies are removed, because it is computed from
		// CurrentEncounters.
		Player.GetInstance().experience += CalculateExperience();

		foreach (KeyValuePair<Vector2Int, Encounter> entry in CurrentEncounters)
		{
			Vector2Int coor = entry.Key;
			Encounter encounter = entry.Value;

			//Delete the monster
			Destroy(encounter.FloorObject);

			// Clearing the functional tile at the enemy's cell removes its marker from the map.
			FunctionalTilemap.SetTile(new Vector3Int(coor.x, coor.y, 0), null);

			// CurrentEncounters itself is not emptied here; only the level state's encounter map
			// loses these entries.
			LevelStateManager.Instance.Encounters.Remove(entry.Key);
		}
	}

	public IDictionary<string, object> GetCurrentEncounterAnalytics()
	{
		Dictionary<string, object> analytics = new Dictionary<string, object>();

		foreach (var enemyAndPosition in CurrentEncounters)
		{
			Vector2Int coor = enemyAndPosition.Key;
			Encounter encounter = enemyAndPosition.Value;
			string enemyName = encounter.EnemyName;

			// Counts enemies by name as boxed ints: two enemies named A and one named B give A: 2
			// and B: 1.
			if (!analytics.ContainsKey(enemyName))
			{
				analytics.Add(enemyName, 0);
			}
			analytics[enemyName] = (int)analytics[enemyName] + 1;
		}

		return analytics;
	}

	//Save the game state if the player is leaving the game
	void OnApplicationQuit()
	{
		saveIfNotInBattleMode();
	}

	void OnApplicationPause()
	{
		saveIfNotInBattleMode();
	}

	private void saveIfNotInBattleMode()
	{
		try
		{
			// The game is written to disk only while CardManager is missing or inactive; errors
			// are logged so quitting or pausing is not interrupted.
			if (CardManager.Instance == null || !CardManager.Instance.gameObject.activeSelf)
			{
				SaveToFile();
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}

	private BinaryFormatter getFormatter()
	{
		BinaryFormatter bf = new BinaryFormatter();

		//This "surrogate" allows Vector2Int to be serialized
		SurrogateSelector surrogateSelector = new SurrogateSelector();
		Vector2IntSerializationSurrogate v2iSS = new Vector2IntSerializationSurrogate();
		// Vector2Int and System.Random are not serializable by the formatter on their own; both
		// saving and loading must use this same selector to read files back.
		surrogateSelector.AddSurrogate(typeof(Vector2Int), new StreamingContext(StreamingContextStates.All), v2iSS);
		surrogateSelector.AddSurrogate(typeof(System.Random), new StreamingContext(StreamingContextStates.All), new RandomSerializationSurrogate());
		bf.SurrogateSelector = surrogateSelector;

		return bf;
	}

	public void Clear()
    {
		LevelStateManager.Instance.Clear();
		LightingManager.Instance.Clear();
	}

	public void GoUpOneFloor()
	{
		UpdateFloorText();
		if (CurrentGameState.CurrentFloor == 0)
        {
			// Floor 0 has no floor above it, so nothing is saved or changed.
			return; // can't go up any higher
        }

		LevelStateManager.Instance.RemoveCurrentCrosshair(); // don't want to go up the stairs if we're somewhere else.
		StartCoroutine(goUpOneFloorCoroutine());
	}


	private void UpdateFloorText()
    {
		// Shows a 1-based floor number: CurrentFloor 0 displays as 1/10.
		floorText.GetComponent<Text>().text = (GameManager.Instance.CurrentGameState.CurrentFloor + 1) + "/" + GameManager.totalFloors;

		if (!MusicMaker.Instance.currentSong.Equals(FloorSongs[GameManager.Instance.CurrentGameState.CurrentFloor])) {
			MusicMaker.Instance.Play(FloorSongs[GameManager.Instance.CurrentGameState.CurrentFloor]);
        }
    }

	private IEnumerator goUpOneFloorCoroutine()
	{
		// Analytics reports the floor being left before the index changes and the floor entered
		// after loading.
		AnalyticsEvent.LevelComplete(Instance.CurrentGameState.CurrentFloor);
		yield return FadeInLoadingScreen("加载中...");
		//Wait for the loading screen to fully fade in before saving and clearing the level
		SaveCurrentGameState();
		Clear();
		CurrentGameState.CurrentFloor--;
		LoadCurrentFloor();
		PlayerCharacterController.Instance.moveCharacterToInitialLocation();
		UpdateFloorText();
		TurnOffLoadingScreen();
		AnalyticsEvent.LevelStart(Instance.CurrentGameState.CurrentFloor);
	}

	public void GoDownOneFloor()
	{
		LevelStateManager.Instance.RemoveCurrentCrosshair(); // don't want to go down the stairs if we're somewhere else.
		StartCoroutine(goDownOneFloorCoroutine());
	}

	private IEnumerator goDownOneFloorCoroutine()
	{
		AnalyticsEvent.LevelComplete(Instance.CurrentGameState.CurrentFloor);
		yield return FadeInLoadingScreen("加载中...");
		//Wait for the loading screen to fully fade in before saving and clearing the level
		SaveCurrentGameState();
		Clear();
		CurrentGameState.CurrentFloor++;
		// A floor visited before is loaded from the save; a new depth is generated, and the
		// following save appends it since CurrentFloor then equals the floor count.
		if (CurrentGameState.CurrentFloor < CurrentGameState.Floors.Count)
		{
			LoadCurrentFloor();
		}
		else
		{
			FloorGeneration.Instance.GenerateNewFloor();
			SaveCurrentGameState();
		}
		PlayerCharacterController.Instance.moveCharacterToInitialLocation();
		UpdateFloorText();
		TurnOffLoadingScreen();
		AnalyticsEvent.LevelStart(Instance.CurrentGameState.CurrentFloor);

		// Reaching floor index 4, shown as 5/10, unlocks the Viking class.
		if (CurrentGameState.CurrentFloor == 4)
        {
			Achievements.Instance().DoUnlock(CharacterClass.Viking);
        }
	}

	public void SaveCurrentGameState()
	{
		if (CurrentGameState == null)
		{
			return;
		}
		Floor floorState = LevelStateManager.Instance.SaveToFloorObject();
		// Appends when the current index has no stored floor yet, otherwise overwrites it; the
		// player and tracker are stored as the live instances.
		if (CurrentGameState.CurrentFloor >= CurrentGameState.Floors.Count)
		{
			CurrentGameState.Floors.Add(floorState);
		}
		else
		{
			CurrentGameState.Floors[CurrentGameState.CurrentFloor] = floorState;
		}
		CurrentGameState.PlayerState = Player.GetInstance();
		CurrentGameState.TrackerState = Tracker.GetInstance();
	}

	public static string GetSaveFilePath()
	{
		// The same path is used for saving, loading, checking and deleting.
		return Application.persistentDataPath + Path.DirectorySeparatorChar + "floorInfo.dat";
	}

	public void SaveToFile()
	{
		// Tutorial sessions never write a save file.
		if (isTutorial) { return; }

		SaveCurrentGameState();
		try
		{
			BinaryFormatter bf = getFormatter();
			FileStream file = File.Create(GetSaveFilePath());
			bf.Serialize(file, CurrentGameState);
			file.Close();
		}
		catch (IOException e)
		{
			Debug.LogError(e);
			Debug.LogWarning("Error while saving game. Game not saved!");
		}
	}

	public static bool CanLoadFromFile()
	{
		return File.Exists(GetSaveFilePath());
	}

	public static void DeleteSaveFile()
	{
		File.Delete(GetSaveFilePath());
	}

	public Floor LoadFromFile()
	{
		BinaryFormatter bf = getFormatter();
		using (FileStream file = File.Open(GetSaveFilePath(), FileMode.Open))
		{
			CurrentGameState = (SaveGame)bf.Deserialize(file);
		}
		// Returns the floor at the saved index; Start passes it to LevelStateManager and then
		// restores the player and tracker from the new state.
		return CurrentGameState.Floors[CurrentGameState.CurrentFloor];
	}
}
