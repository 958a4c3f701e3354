/*
 * Runs one card battle. When the component is enabled it places up to six creature cards from the
 * current encounters and deals a four-slot hand from the player's deck. Fingers tap and long-press
 * gestures then drive the player's turn: a held card is dragged and, when released, played on a
 * creature or in the play area, and tapping the clock ends the turn. Update sees the turn flag and
 * runs EnemyTurn as a coroutine. Killed creatures are queued and removed together; emptying the
 * board starts EndEncounter, and the next gesture after that leaves the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference that creature actions and effects use to call the public methods of this
    /// class; Awake replaces it.
    /// </summary>
    public static CardManager Instance;
    public GameObject topPanel;

    /// <summary>
    /// Base uniform scale for every creature card. Hover enlargement multiplies it by
    /// creatureCardScaleFactor, and each reset sets the scale back to exactly this value.
    /// </summary>
    public float creatureCardOriginalScale;
    /// <summary>
    /// Grabbing a card multiplies its scale by this factor, and every path that returns the card to
    /// its slot divides by it again, so the two must stay paired.
    /// </summary>
    public float playerCardScaleFactor;
    public float creatureCardScaleFactor;

    public GameObject energyText;
    public GameObject damageOverlay;

    public GameObject infoPanel;
    public GameObject treasureCanvas;
    public GameObject playerCardCanvas;
    public GameObject deathCanvas;
    public GameObject celebrationCanvas;
    public GameObject cardPlayableArea;
    public GameObject playerHealth;
    public GameObject playerArmor;
    public GameObject clock;

    /// <summary>
    /// Four hand slots, where null marks an empty slot. PutCopyOfCardInHand always fills the first
    /// null slot, which is how a replacement card lands in the slot that was just freed.
    /// </summary>
    private PlayerCard[] playerHand;

    [SerializeField] private Player player;
    public List<CreatureCard> creatureCards;
    private TapGestureRecognizer tapGesture;
    private LongPressGestureRecognizer longPressGesture;
    /// <summary>
    /// World position of the grabbed card at the moment it was picked up. Each move sets the card
    /// to this point plus the total gesture distance, so the offsets never accumulate.
    /// </summary>
    private Vector3 panStart; //.Move uses this to track cards
    /// <summary>
    /// -1 means no card is held. The release, energy check and top-panel code index playerHand with
    /// this value, so it has to stay valid until they finish.
    /// </summary>
    private int movingCardIndex; //Tracks which card we are holding if there is one
    /// <summary>
    /// Slot positions for the four hand cards. A card that is not played moves back to the entry at
    /// its own index.
    /// </summary>
    private List<Vector3> playerCardPositions;
    /// <summary>
    /// Six creature slots in a three-by-two grid at z -1. GetAvailableCreatureSpots finds a
    /// creature's slot by matching its position exactly against this list.
    /// </summary>
    public List<Vector3> creatureCardPositions;
    /// <summary>
    /// Together with enemyHasPlayed, this is the handshake that Update watches: ending the turn
    /// clears both flags, and EnemyTurn sets isPlayersTurn again when it finishes.
    /// </summary>
    private bool isPlayersTurn;
    private bool enemyHasPlayed;
    private GameObject topPanelIcon;
    private Text topPanelText;
    private bool isInfoPanelShowing = false;
    /// <summary>
    /// Set to true by each HoverPlayerCardCanvas call and set to false when a card is released
    /// inside the play area, which cancels a popup that is still waiting.
    /// </summary>
    private bool canInfoPanelsPopUp; //You could have a popup already showing, then detect a false tap and no catch it, so we want to check for false taps
    private GameObject creatureInfoPrefabHolder;
    private Text creatureInfoName;
    private Text creatureInfoLevel;
    private TMPro.TextMeshProUGUI creatureInfo;
    private GameObject infoPanelCloseButton;
    private Text currentHealthText;
    private Text maxHealthText;
    private Text armorText;
    /// <summary>
    /// Creatures at zero health wait here until DoDestroyList removes them, so the creatureCards
    /// list is not changed while a card action or an effect is still running.
    /// </summary>
    private List<CreatureCard> destroyList; //schedule creature for destruction
    /// <summary>
    /// Becomes true one second after the last creature dies. From then on the next gesture goes
    /// through CheckEncounterDone and leaves the battle.
    /// </summary>
    private bool encounterIsDone;
    private Text playerCardCanvasName;
    private Text playerCardCanvasDescription;
    private Sprite clockHighlightedSprite;
    private Sprite clockOriginalSprite;
    /// <summary>
    /// Energy left this turn. It is refilled to player.maxEnergy at the start of each player turn
    /// and is only changed through updateEnergy, so the label and the hand costs stay in step.
    /// </summary>
    private int energyLeft;
    private bool battleMode = false;
    public int EnergyLeft //read-only
    {
        get { return energyLeft; }
    }

    public bool BattleMode //read-only
    {
        get { return battleMode; }
    }

    public const string notEnoughEnergyMsg = "Not enough energy!\nTap the clock to end turn.";

    /// <summary>
    /// Seconds that HoverPlayerCardCanvas waits before deciding whether a press was a still hold
    /// that should open an info panel.
    /// </summary>
    public const float tapDelay = 0.25f;

    public const float PlayerHurtSoundDelay = 0.25f;

    /// <summary>
    /// Alpha added per step in FlashRed. The major value is used below 10 health, and ShakeObject
    /// and the Bump move also use it as their wait time between steps.
    /// </summary>
    public const float minorScreenRedFlash = 0.02f;
    public const float majorScreenRedFlash = 0.05f;


    /// <summary>
    /// Whenever a new instance wakes, it destroys the previous Instance component and takes its
    /// place. It also loads both clock sprites from Resources once.
    /// </summary>
    private void Awake()
    {
        if (Instance != this)
        {
            Destroy(Instance);
        }

        Instance = this;

        clockHighlightedSprite = Resources.Load<Sprite>("HighlightedClock");
        clockOriginalSprite = Resources.Load<Sprite>("Clock");
    }


    private void OnDisable()
    {
        // Turns off the BattleMode flag whenever the component is disabled, for example when the
        // battle screen is left.
        battleMode = false;
    }

    /// <summary>
    /// Each enable starts a new battle from scratch. It rebuilds the slot positions, creates the
    /// creatures, caches UI children by their child index, resets energy and armor, and deals four
    /// cards. The GetChild paths depend on the prefab hierarchy order, so reordering those children
    /// breaks the lookups.
    /// </summary>
    private void OnEnable()
    {
        battleMode = true;
        encounterIsDone = false;

        //First, setup the UI if it somehow wasn't set up
        player = Player.GetInstance();
        // Armor does not carry over between battles.
        player.defense = 0;

        playerCardPositions = new List<Vector3>();
        playerCardPositions.Add(new Vector3(-1.7f, -2.7f, 0));
        playerCardPositions.Add(new Vector3(-0.566667f, -2.7f, 0));
        playerCardPositions.Add(new Vector3(0.566667f, -2.7f, 0));
        playerCardPositions.Add(new Vector3(1.7f, -2.7f, 0));

        creatureCardPositions = new List<Vector3>();
        creatureCardPositions.Add(new Vector3(-1.7f, 2.25f, -1));
        creatureCardPositions.Add(new Vector3(0, 2.25f, -1));
        creatureCardPositions.Add(new Vector3(1.7f, 2.25f, -1));
        creatureCardPositions.Add(new Vector3(-1.7f, 0.4f, -1));
        creatureCardPositions.Add(new Vector3(0, 0.4f, -1));
        creatureCardPositions.Add(new Vector3(1.7f, 0.4f, -1));

        treasureCanvas.SetActive(false);
        clock.SetActive(true);
        InitFingers();

        creatureCards = new List<CreatureCard>();

        int index = 0;
        // Creatures fill the slots in encounter order. The break stops after six, so any further
        // encounters are not placed.
        foreach (var kvp in GameManager.Instance.CurrentEncounters)
        {
            addCreature(kvp.Value.EnemyName, index++, kvp.Value.level);
            if (index >= creatureCardPositions.Count)
                break;
        }

        Analytics.CustomEvent("EncounterStarted", GameManager.Instance.GetCurrentEncounterAnalytics());
        
        if (topPanelIcon == null)
        {
            topPanelIcon = topPanel.transform.GetChild(0).gameObject;
        }

        if (topPanelText == null)
        {
            topPanelText = topPanel.transform.GetComponentInChildren<Text>();
        }

        isInfoPanelShowing = false;
        // Fixed child indices of the info panel: 1 holds the portrait, 2 is the name, 3 is the
        // level, 5 leads down a scroll view to the text, and 6 is the close button.
        creatureInfoPrefabHolder = infoPanel.transform.GetChild(1).gameObject;
        creatureInfoName = infoPanel.transform.GetChild(2).GetComponent<Text>();
        creatureInfoLevel = infoPanel.transform.GetChild(3).GetComponent<Text>();
        creatureInfo = infoPanel.transform.GetChild(5).GetChild(0).GetChild(0).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();
        infoPanelCloseButton = infoPanel.transform.GetChild(6).gameObject;

        currentHealthText = playerHealth.transform.GetChild(1).GetComponent<Text>();
        maxHealthText = playerHealth.transform.GetChild(3).GetComponent<Text>();
        armorText = playerArmor.transform.GetChild(1).GetComponent<Text>();

        destroyList = new List<CreatureCard>();

        playerCardCanvasName = playerCardCanvas.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
        playerCardCanvasDescription = playerCardCanvas.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();

        isPlayersTurn = true;

        CardTracker.Instance().StartCombat();

        //Player Setup
        energyLeft = player.maxEnergy;
        energyText.GetComponent<Text>().text = string.Empty + energyLeft;

        UpdateDefenseText();

        currentHealthText.text = string.Empty + Player.GetInstance().health;
        maxHealthText.text = string.Empty + Player.GetInstance().maxHealth;

        //Display text at the top
        ClearTopPanel();
        UpdateTopPanel(PlayerCharacterController.Instance.playerCharacterObject, "是时候战斗了!");
        
        // Created before any card is played, because SummonCreature and enemy stun effects add
        // entries to it.
        enemiesToSkip = new List<CreatureCard>();
        playerHand = new PlayerCard[4];

        playerHand[0] = null;
        playerHand[1] = null;
        playerHand[2] = null;
        playerHand[3] = null;
        player.deck.Shuffle(null, true);

        // The opening deal passes false, so the check that highlights the clock when no card is
        // affordable is not run here.
        DrawCard(false);
        DrawCard(false);
        DrawCard(false);
        DrawCard(false);
    }

    /// <summary>
    /// Registers new recognizers for every battle. A minimum duration of 0.01 seconds makes nearly
    /// every press start a long press, so dragging is handled there, while the tap recognizer
    /// covers quick taps.
    /// </summary>
    private void InitFingers()
    {
        longPressGesture = new LongPressGestureRecognizer();
        longPressGesture.MinimumDurationSeconds = 0.01f;
        longPressGesture.StateUpdated += LongPressGestureUpdated;

        FingersScript.Instance.AddGesture(longPressGesture);

        //A Tap gesture
        tapGesture = new TapGestureRecognizer();
        tapGesture.StateUpdated += TapGestureUpdated;

        FingersScript.Instance.AddGesture(tapGesture);
    }


    /// <summary>
    /// Called when the battle is won. It removes both recognizers so that a later battle's
    /// InitFingers does not stack another pair of handlers on them.
    /// </summary>
    private void ClearFingers()
    {
        FingersScript.Instance.RemoveGesture(tapGesture);
        FingersScript.Instance.RemoveGesture(longPressGesture);
        FingersScript.Reset();
    }

    private void ClearPrefabs()
    {
        foreach (var card in playerHand)
        {
            Destroy(card.obj);
        }
    }

    /// <summary>
    /// Polls every frame. enemyHasPlayed works as a latch so that EnemyTurn starts once per end of
    /// turn and not on every frame while isPlayersTurn is false.
    /// </summary>
    private void Update()
    {
        if (!isPlayersTurn && !enemyHasPlayed)
        {
            enemyHasPlayed = true;
            StartCoroutine(EnemyTurn());
        }
    }

    /// <summary>
    /// Began grabs a card and starts the hover timer. Executing drags the card. Ended either plays
    /// the card or checks the clock. While the player's turn is not running, only the info-panel
    /// path still works.
    /// </summary>
    private void LongPressGestureUpdated(GestureRecognizer r)
    {
        Vector3 worldPoint = getWorldPointFromGesture(r);

        if (r.State == GestureRecognizerState.Began)
        {
            if (isPlayersTurn)
            {
                GrabPlayerCard(worldPoint);
            }
            StartCoroutine(HoverPlayerCardCanvas(worldPoint));
        }
        else if (r.State == GestureRecognizerState.Executing)
        {
            // DistanceX and DistanceY are screen pixels from the start of the press. Subtracting
            // the world point of the screen origin turns this into a world-space offset without
            // the camera's own position.
            var mouseMove = new Vector3(longPressGesture.DistanceX, longPressGesture.DistanceY, 0);
            Vector3 worldMovement = Camera.main.ScreenToWorldPoint(mouseMove)
                                    - Camera.main.ScreenToWorldPoint(Vector3.zero);

            if (isPlayersTurn)
            {
                MovePlayerCard(worldMovement);
                EnlargeCreatureIfHovering();
                // Any movement at all means this is a drag rather than a hold, so the enlarged
                // card view is closed.
                if (Vector3.Distance(mouseMove, Vector3.zero) > float.Epsilon)
                {
                    HidePlayerCardCanvas();
                }
            }
        }
        else if (r.State == GestureRecognizerState.Ended)
        {
            // CheckEncounterDone runs first, because once the encounter is over it tears the
            // battle down and no card or clock action should follow.
            if (!CheckEncounterDone() && isPlayersTurn)
            {
                if (!IsPlayerCardGrabbed())
                {
                    // If no card is held, a released press counts as a clock tap, so pressing on
                    // the clock also ends the turn.
                    EndTurnIfClockTouched(worldPoint);
                }
                else
                {
                    PlayerCardReleased(worldPoint);
                }
            }

            HidePlayerCardCanvas();
        }
    }

    /// <summary>
    /// Quick taps also start the hover timer, and since the finger has already lifted by then, the
    /// info panel opens at the tap point. Any tap after the win also leaves the battle.
    /// </summary>
    private void TapGestureUpdated(GestureRecognizer r)
    {
        Vector3 worldPoint = getWorldPointFromGesture(r);

        if (r.State == GestureRecognizerState.Ended)
        {
            StartCoroutine(HoverPlayerCardCanvas(worldPoint));
            CheckEncounterDone();
            if (isPlayersTurn)
            {
                EndTurnIfClockTouched(worldPoint);
            }
        }
    }

    /// <summary>
    /// Leaves the battle once encounterIsDone is set. If the player is alive, it records the win,
    /// removes gestures and hand objects, stores the player and switches to floor mode; otherwise
    /// it runs the death flow. It returns the flag so that callers skip further input.
    /// </summary>
    private bool CheckEncounterDone()
    {
        if (encounterIsDone)
        {
            if (player.health > 0)
            {
                Tracker.GetInstance().IncrementEncountersDefeated();
                ClearFingers();
                ClearPrefabs();
                Player.SetInstance(player);
                PlayerCharacterController.Instance.SwitchToFloorMode();
            }
            else
            {
                DoPlayerDeath();
            }
        }

        return encounterIsDone;
    }

    /// <summary>
    /// Focus point in world space with z set to 0, so the callers can set z to match whichever
    /// collider they test against.
    /// </summary>
    private Vector3 getWorldPointFromGesture(GestureRecognizer r)
    {
        var point = Camera.main.ScreenToWorldPoint(new Vector3(r.FocusX, r.FocusY));
        point.z = 0;
        return point;
    }

    /// <summary>
    /// Moves the object around a circle of radius 0.3 whose centre sits one radius to the right, so
    /// the first step, at theta = -π, lands exactly on the start point. Five steps at -π, -0.6π,
    /// -0.2π, 0.2π and 0.6π each wait 0.06 s, and then the object snaps back.
    /// </summary>
    private IEnumerator SwirlObject(GameObject obj)
    {
        var pos = obj.transform.position;
        float circleRadius = 0.3f;
        float numFrames = 5f;
        
        for (int i = 0; i < numFrames; i++)
        {
            var theta = -Mathf.PI + 2*i*(Mathf.PI/numFrames);
            obj.transform.position = new Vector3(pos.x + circleRadius + Mathf.Cos(theta)*circleRadius,
                                                 pos.y + Mathf.Sin(theta)*circleRadius);
            yield return new WaitForSeconds(0.3f / numFrames);
        }

        obj.transform.position = pos;
    }

    public void ShakeCreature(CreatureCard target)
    {
        StartCoroutine(ShakeObject(target.obj));
    }

    /// <summary>
    /// Four jitters, each waiting 0.05 s and then placing the object at a random offset of up to
    /// 0.1 units from its start. The start position is restored at the end, which
    /// GetAvailableCreatureSpots depends on.
    /// </summary>
    private IEnumerator ShakeObject(GameObject obj)
    {
        var pos = obj.transform.position;

        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(majorScreenRedFlash);
            obj.transform.position = pos + UnityEngine.Random.insideUnitSphere/10f;
        }
        
        obj.transform.position = pos;
    }

    /// <summary>
    /// speed is the wait between steps, not a velocity. Each step moves the object one world unit
    /// toward the anchor, and once every axis is within 0.5 it snaps onto the anchor. Example: from
    /// a front-row creature at (0, 2.25, -1) to (0, -4.3, 0), the distance is about 6.6 units, so
    /// the move takes six to seven steps.
    /// </summary>
    private IEnumerator MoveObject(GameObject moving, Vector3 anchor, float speed)
    {
        while (true)
        {
            Vector3 pos = moving.transform.position;
            Vector3 distance = pos - anchor;
            if (Mathf.Abs(distance.x) <= 0.5 
                && Mathf.Abs(distance.y) <= 0.5
                && Mathf.Abs(distance.z) <= 0.5)
            {
                moving.transform.position = anchor;
                break;
            }
            distance.Normalize();
            pos -= distance;

            moving.transform.position = pos;
            yield return new WaitForSeconds(speed);
        }
    }

    /// <summary>
    /// Ten 36-degree turns about Y make one full spin. It stops early if the object is destroyed
    /// during the spin, for example a creature killed by the same hit.
    /// </summary>
    private IEnumerator FlipObject(GameObject obj)
    {
        for (var i = 10; i > 0; --i)
        {
            if (obj == null)
            {
                yield break;
            }
            obj.transform.Rotate(Vector3.up*36f);
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Raises the overlay alpha ten times and then lowers it ten times by the same amount, so it
    /// ends at its starting alpha. The peak is +0.2 normally and +0.5 when health is below 10.
    /// </summary>
    private IEnumerator FlashRed()
    {
        damageOverlay.SetActive(true);
        Image img = damageOverlay.GetComponent<Image>();
        float magnitude = minorScreenRedFlash;
        if (player.health < 10)
        {
            magnitude = majorScreenRedFlash;
        }
        
        for (var i = 0; i < 10; ++i)
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a + magnitude);
            yield return new WaitForSeconds(0.001f);
        }

        for (var i = 10; i > 0; --i)
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - magnitude);
            yield return new WaitForSeconds(0.001f);
        }

        damageOverlay.SetActive(false);
    }
    
    /// <summary>
    /// Shows the treasure canvas and unlocks a character class if any of the current encounters has
    /// the final enemy's name. encounterIsDone is only set after one second, so a tap during the
    /// win screen's appearance does not leave the battle right away.
    /// </summary>
    private IEnumerator EndEncounter()
    {
        ClearTopPanel();

        CardTracker.Instance().EndCombat();
        Analytics.CustomEvent("EncounterWon", GameManager.Instance.GetCurrentEncounterAnalytics());
        treasureCanvas.SetActive(true);
        bool beatFinalBoss = false;
        foreach (var kvp in GameManager.Instance.CurrentEncounters)
        {
            if (kvp.Value.EnemyName.Equals("亡灵领主"))
            {
                beatFinalBoss = true;
            }
        }
        if (beatFinalBoss)
        {
            Achievements.Instance().DoUnlock(CharacterClass.Soothsayer);
            Achievements.Instance().DefeatedGameAs(Player.GetInstance().characterClass);
        }

        yield return new WaitForSeconds(1);
        encounterIsDone = true;
        clock.SetActive(false);
    }

    /// <summary>
    /// Called after the killing blow. It shows 0 health for a second before the death scene loads.
    /// </summary>
    private IEnumerator PlayerDied()
    {
        currentHealthText.text = "0";
        yield return new WaitForSeconds(1);
        DoPlayerDeath();
    }

    /// <summary>
    /// Decides, after tapDelay, whether a press should open an info panel. A release in the play
    /// area cancels it. A press already lifted (a tap) opens the panel at its start point. A press
    /// still held opens it only if the pointer's world point has not moved at all since the start.
    /// </summary>
    private IEnumerator HoverPlayerCardCanvas(Vector3 originalPoint)
    {
        //Prepare the canvas, but don't show it
        canInfoPanelsPopUp = true;

        yield return new WaitForSeconds(tapDelay);

        //First cancel innocent clicks - the popup (or intent to show it) has been canceled.
        if (!canInfoPanelsPopUp)
        {
            yield break;
        }

        //Fingers will break if you click when we're not doing touch input, like if the player is pressing a keyboard button.
        //Otherwise, if we don't detect an input, we assume it's bogus and call the fingers.
        if (!Input.GetMouseButton(0) && Input.touchCount == 0)
        {
            ShowInfoPanels(originalPoint);
            yield break;
        }

        Vector3 clickPoint = Vector3.zero;
        if (Input.GetMouseButton(0))
        {
            clickPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (Input.touchCount > 0)
        {
            clickPoint = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
        }

        originalPoint.z = 0;
        clickPoint.z = 0;

        if (Vector3.Distance(originalPoint, clickPoint) < float.Epsilon)
        {
            ShowInfoPanels(clickPoint);
        }
    }

    private IEnumerator DestroyInSeconds(GameObject obj, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(obj);
    }

    /// <summary>
    /// Resolves start-of-turn effects grouped by effect name, counts down effect durations, then
    /// lets each creature act in list order. It returns the turn to the player with full energy.
    /// The player's death stops the creature loop.
    /// </summary>
    private IEnumerator EnemyTurn()
    {
        ClearTopPanel();
        yield return new WaitForSeconds(0.5f);

        //first, iterate through the cards to see which effects we need to check for, so we don't do duplicates.
        //For example, 3 burning monsters will have 3 burning effects, but it just needs to be caluclated once.
        //Put all of the effect names in a hashset, then compute start of turn for each of those names.
        HashSet<string> startTurnEffectNames = new HashSet<string>();
        for (int cardIndex = 0; cardIndex < creatureCards.Count; cardIndex++)
        {
            List<Effect> startTurnEffects = creatureCards[cardIndex].getEffectsOfType(EffectType.StartOfTurn);
            foreach (Effect effect in startTurnEffects)
            {
                startTurnEffectNames.Add(effect.name);
            }
        }

        foreach (string effectName in startTurnEffectNames)
        {
            // Each name runs to completion, including its wait and any deaths it causes, before
            // the next name starts.
            yield return playStartTurnEffectsWithName(effectName);
        }

        // Durations go down after the start-of-turn effects have fired, so an effect with one turn
        // left still fires this turn.
        decrementEffectsRemainingDuration();

        // creatureCards.Count is read again each pass because creatures can be removed or summoned
        // during the loop. A creature that kills the player ends the loop.
        for (int i = 0; i < creatureCards.Count && player.health > 0; i++)
        {
            //Check if the creature has been stunned or something by a start of turn effect
            bool skipThisTurn = false;
            // A skipped creature's entry is removed, so a stun or a fresh summon only costs one
            // turn.
            foreach (CreatureCard card in enemiesToSkip)
            {
                if (card.Equals(creatureCards[i]))
                {
                    skipThisTurn = true;
                }
            }

            if (skipThisTurn)
            {
                enemiesToSkip.Remove(creatureCards[i]);
                continue;
            }


            CreatureAction action = creatureCards[i].actions.getNextAction();
            if (action is CreatureAttack)
            {
                //each attack needs to know what size of damage modifiers the target is under
                ((CreatureAttack)action).setModifiers(creatureCards[i].getEffectsOfType(EffectType.AttackModifier));
            }

            //Show what the creature is thinking
            UpdateTopPanel(creatureCards[i].obj, creatureCards[i].name + " 使用...\n" + action.name + "!!"); //Show the user the action prefab

            //Move the card forward so we can see it, and setup the animation
            SpriteRenderer spr = creatureCards[i].obj.GetComponent<SpriteRenderer>();
            int temp = spr.sortingOrder; //restore this later
            // Raised above the other creature cards, which use 13, so the acting card draws on top
            // while it moves. The old value is restored after the action.
            spr.sortingOrder = 20;
            Vector3 pos = creatureCards[i].obj.transform.position;

            CreatureAnimationType animation = action.GetAnimationType();

            if(animation == CreatureAnimationType.Bump)
            {
                // Bump moves the card toward the player's side of the screen before the action
                // runs, and moves it back to its saved position after the action's message is
                // shown.
                yield return MoveObject(creatureCards[i].obj, new Vector3(0, -4.3f, 0f), majorScreenRedFlash);
            }
            else if(animation == CreatureAnimationType.Swirl)
            {
                NoiseMaker.Instance.Play(action.audioClip);
                yield return SwirlObject(creatureCards[i].obj);
                yield return new WaitForSeconds(0.5f);
            }
            else if(animation == CreatureAnimationType.Shake)
            {
                yield return ShakeObject(creatureCards[i].obj);
                yield return new WaitForSeconds(0.5f);
            }
            string message = action.Execute(creatureCards[i]); //This resets the prefab mid-execution
            UpdateTopPanel(creatureCards[i].obj, message);

            if (animation == CreatureAnimationType.Bump)
            {
                NoiseMaker.Instance.Play(action.audioClip);
                yield return MoveObject(creatureCards[i].obj, pos, majorScreenRedFlash);
            }

            yield return new WaitForSeconds(0.8f);
            spr.sortingOrder = temp; //return to the back of the line

            // Only the acting creature's own death is handled here, for example from self-damage.
            // i-- keeps the creature that shifted into this index from being skipped.
            if (creatureCards[i].currentHealth <= 0)
            {
                ScheduleDestroy(creatureCards[i]);
                DoDestroyList();
                i--;
            }
        }
        UpdateTopPanel(PlayerCharacterController.Instance.playerCharacterObject, "你的回合.");
        isPlayersTurn = true;
        CardTracker.Instance().StartTurn();

        updateEnergy(player.maxEnergy);
        clock.SetActive(true);
    }

    /// <summary>
    /// Counts down every effect on every creature. When a decrement shrinks the effect list, i--
    /// makes the loop look again at the index that the next effect moved into.
    /// </summary>
    private void decrementEffectsRemainingDuration()
    {
        foreach (CreatureCard card in creatureCards)
        {
            for (int i = 0; i < card.currentEffects.Count; i++)
            {
                int originalNumEffects = card.currentEffects.Count;
                card.currentEffects[i].decrementDurationCounter();
                int newNumEffects = card.currentEffects.Count;

                if (originalNumEffects != newNumEffects)
                {
                    i--;
                }
            }
        }
    }

    //Does damage, and will be modified by effects if the creature has any that are relevant
    private IEnumerator playStartTurnEffectsWithName(string effectName)
    {
        // Every creature that has the named effect applies it in the same pass. The coroutine then
        // waits for the longest visual delay among them, so effects with the same name play
        // together under one pause.
        float maxDelay = 0;
        foreach (CreatureCard card in creatureCards)
        {
            Effect effect = card.getEffectByName(effectName);
            if (effect == null) continue;

            effect.Apply();
            effect.PlayVisual(card);

            if (maxDelay < effect.delay)
            {
                maxDelay = effect.delay;
            }
        }

        yield return new WaitForSeconds(maxDelay);
        
        // The extra 0.75 s is only spent when the effect killed something, which gives the
        // explosions time to show.
        if (DoDestroyList())
        {
            yield return new WaitForSeconds(0.75f);
        }
    }

    /// <summary>
    /// Screen shake and the delayed hurt sound play even when armor absorbs all of the damage.
    /// </summary>
    public void DamagePlayer(int damageAmount, bool useBlock)
    {
        StartCoroutine(ShakeObject(Camera.main.gameObject));
        StartCoroutine(PlayerHurtSound());
        if (!damagePlayerAndCheckAlive(damageAmount, useBlock))
        {
            StartCoroutine(PlayerDied());
        }
    }

    private IEnumerator PlayerHurtSound()
    {
        yield return new WaitForSeconds(PlayerHurtSoundDelay);
        NoiseMaker.Instance.PlayRandomPlayerReactionSound();
    }

    /// <summary>
    /// Places the creature in a random free slot at two levels below the player, with addCreature
    /// raising it to at least level 1. Its first enemy turn is skipped. Returns false and adds
    /// nothing when all six slots are taken.
    /// </summary>
    public bool SummonCreature(string creatureName)
    {
        var positions = GetAvailableCreatureSpots();
        if (positions.Count == 0)
        {
            Debug.LogError("Can't summon creature -- no available spaces!");
            return false;
        }
        var chosenPosition = positions[UnityEngine.Random.Range(0, positions.Count)];
        var creatureCard = addCreature(creatureName, chosenPosition, Player.GetInstance().level - 2); //create an imp two levels define the player for now, enough to live 1v1 but easier than other fights
        SkipCreatureTurn(creatureCard);
        return true;
    }

    /// <summary>
    /// Marks each slot that holds a creature and returns the indices of the rest. Matching uses
    /// exact Vector3 equality through IndexOf, so a creature moved away from its slot, for example
    /// while it is still animating, matches nothing.
    /// </summary>
    public List<int> GetAvailableCreatureSpots()
    {
        var hasOpenSlot = new List<bool>(creatureCardPositions.Count);
        hasOpenSlot.AddRange(Enumerable.Repeat(true, creatureCardPositions.Count));

        //Now look at each card and see which positions are taken.
        foreach (var card in creatureCards)
        {
            var index = creatureCardPositions.IndexOf(card.obj.transform.position);
            if (index == -1)
            {
                Debug.LogError("Creature card in weird position -- can't find location in set. This could cause a monster to be spawned on top of an existing monster.");
                continue;
            }
            hasOpenSlot[index] = false;
        }

        //Now create a list of which ones are free to hand back.
        var toReturn = new List<int>();
        for (int ii = 0; ii < creatureCardPositions.Count; ii++)
        {
            if (hasOpenSlot[ii])
                toReturn.Add(ii);
        }

        if (toReturn.Count == 0)
            return new List<int>();

        return toReturn;
    }

    /// <summary>
    /// Levels below 1 are raised to 1. Sorting order 13 sets the creature layer that EnemyTurn
    /// lifts to 20 while a creature acts.
    /// </summary>
    private CreatureCard addCreature(string creatureName, int position, int level)
    {
        if (level < 1)
        {
            level = 1; //Level 1 is the lowest
        }

        CreatureCard toReturn = Creatures.GetInstance().InstantiateByName(creatureName, creatureCardPositions[position], level);

        toReturn.obj.transform.localScale = Vector3.one * creatureCardOriginalScale;
        SpriteRenderer spr = toReturn.obj.GetComponent<SpriteRenderer>();
        spr.sortingOrder = 13;
        creatureCards.Add(toReturn);
        return toReturn;
    }

    /// <summary>
    /// Picks a random slot whose card is not equal to newCard, or any slot if all of them are. The
    /// old card is destroyed and a copy of newCard fills the first empty slot. Returns the name of
    /// the replaced card.
    /// </summary>
    public string ReplaceRandomPlayerCard(PlayerCard newCard)
    {
        List<int> possibleCardIndices = new List<int>();
        for (int i = 0; i < playerHand.Length; i++)
        {
            if (!playerHand[i].Equals(newCard))
            {
                possibleCardIndices.Add(i);
            }
        }

        int idx;
        if (possibleCardIndices.Count == 0)
        {
            idx = UnityEngine.Random.Range(0, playerHand.Length);
        }
        else
        {
            idx = possibleCardIndices[UnityEngine.Random.Range(0, possibleCardIndices.Count)];
        }

        string toRet = playerHand[idx].name;
        destroyPlayerCard(idx);
        PutCopyOfCardInHand(newCard);
        return toRet;
    }

    /// <summary>
    /// The draw used after playing a card. It highlights the clock when the new hand holds nothing
    /// affordable.
    /// </summary>
    private void DrawCard()
    {
        DrawCard(checkEnergy:true);
    }

    /// <summary>
    /// Refills an empty draw pile by passing the current hand to deck.Shuffle, then takes the top
    /// card and places a copy of it. Returns the slot index from PutCopyOfCardInHand.
    /// </summary>
    private int DrawCard(bool checkEnergy)
    {
        if (player.deck.cards.Count == 0)
        {
            player.deck.Shuffle(new List<PlayerCard>(playerHand), false);
        }

        PlayerCard drawn = player.deck.cards[0];
        player.deck.cards.RemoveAt(0);

        int index = PutCopyOfCardInHand(drawn);

        if (checkEnergy && !canPlayAnyCards())
        {
            clock.GetComponent<Image>().sprite = clockHighlightedSprite;
        }
        return index;
    }

    /// <summary>
    /// Empty slots are ignored. A card costing exactly the remaining energy counts as playable.
    /// </summary>
    private bool canPlayAnyCards()
    {
        foreach (PlayerCard c in playerHand)
        {
            if (c != null && c.energyCost <= energyLeft)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Instantiates the card prefab from Resources at the first empty slot's position and refreshes
    /// the cost labels. If no slot is empty, nothing is added and 0 is returned.
    /// </summary>
    private int PutCopyOfCardInHand(PlayerCard newCard)
    {
        for (int i = 0; i < playerHand.Length; i++)
        {
            PlayerCard toAdd = newCard.Copy(); //We need a copy because we'll use a unique instance in the battle/deck

            if (playerHand[i] == null)
            {
                playerHand[i] = toAdd;
                toAdd.obj = Instantiate(Resources.Load("Cards/" + toAdd.prefab), playerCardPositions[i],
                    Quaternion.identity) as GameObject;
                UpdateHandCosts();
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Writes each card's energyCost into its cost label, unless that child is tagged as a
    /// health-cost text, and writes healthCost wherever GetHealthCostText returns a label. It runs
    /// after every energy change and every hand change.
    /// </summary>
    private void UpdateHandCosts()
    {
        for (int i = 0; i < playerHand.Length; i++)
        {
            PlayerCard card = playerHand[i];
            if (card != null)
            {
                Transform energyCostText = card.obj.transform.GetChild(1).GetChild(1);
                if (energyCostText.tag != "HealthCostText")
                {
                    energyCostText.GetComponent<Text>().text = string.Empty + card.energyCost;
                }

                if (card.healthCost != 0)
                {
                    GameObject text = card.GetHealthCostText();
                    if (text != null)
                    {
                        text.GetComponent<Text>().text = string.Empty + card.healthCost;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the first hand card whose collider contains the point. A card that is too expensive
    /// only shows the energy message and stays unheld. Otherwise the card is enlarged, moved to the
    /// finger at z -2 and recorded as held.
    /// </summary>
    private void GrabPlayerCard(Vector3 worldPoint)
    {
        //Close the info panel, and don't let info panels pop up for a bit
        CloseInfoPanel();
        HidePlayerCardCanvas();

        movingCardIndex = -1; //0,1,2,3 are card indices
        for (int i = 0; i < playerHand.Length; i++)
        {
            BoxCollider2D box = playerHand[i].obj.GetComponent<BoxCollider2D>();
            if (box.bounds.Contains(worldPoint))
            {
                if (playerHand[i].energyCost > energyLeft)
                {
                    showNotEnoughEnergyMsg();
                    break;
                }

                worldPoint.z = creatureCardPositions[0].z - 1f; //Above all creature cards
                playerHand[i].obj.transform.localScale = playerHand[i].obj.transform.localScale * playerCardScaleFactor;
                playerHand[i].obj.transform.position = worldPoint;
                panStart = playerHand[i].obj.transform.position;
                movingCardIndex = i; //So we don't lose track of which card we move
                NoiseMaker.Instance.Play("Button");
                // The card description replaces the top panel only if the same card is still held
                // after 0.35 s and no info panel is open.
                StartCoroutine(updateTopPanelCardText(i));
                break;
            }
        }
    }

    private IEnumerator updateTopPanelCardText(int cardIndex)
    {
        yield return new WaitForSeconds(0.35f);
        if (movingCardIndex == cardIndex && !isInfoPanelShowing)
        {
            UpdateTopPanel(playerHand[cardIndex].obj.transform.GetChild(0).gameObject, playerHand[cardIndex].GetDescription());
        }
    }

    private bool IsPlayerCardGrabbed()
    {
        return movingCardIndex != -1;
    }

    private void MovePlayerCard(Vector3 worldMovement)
    {
        if (movingCardIndex != -1) //-1 indicates an invalid card
        {
            playerHand[movingCardIndex].obj.transform.position = panStart + worldMovement;
        }
    }

    /// <summary>
    /// Needs a held card. When it returns false, it has already sent the card back, undone the grab
    /// scale and cleared movingCardIndex, so the caller must return without touching the hand slot.
    /// </summary>
    private bool CheckEnoughEnergy(PlayerCard cardUsed)
    {
        if (cardUsed.energyCost > energyLeft)
        {
            //Card moved but didn't play
            StartCoroutine(MoveObject(playerHand[movingCardIndex].obj, playerCardPositions[movingCardIndex], 0.01f));
            playerHand[movingCardIndex].obj.transform.localScale = playerHand[movingCardIndex].obj.transform.localScale / playerCardScaleFactor;
            movingCardIndex = -1;

            //Show badness
            NoiseMaker.Instance.Play("No Energy");
            showNotEnoughEnergyMsg();
            return false;
        }

        return true;
    }

    private void showNotEnoughEnergyMsg()
    {
        // The icon is the Energy prefab loaded from Resources. The clock only flashes when no card
        // in hand is affordable.
        UpdateTopPanel((GameObject)Resources.Load("Prefabs/Energy"), "能量不足!\n点击时钟结束回合.");

        if (!canPlayAnyCards())
        {
            StartCoroutine(emphasizeClock());
        }
    }
    
    /// <summary>
    /// Five 0.3 s steps alternate highlighted, plain, highlighted, plain, highlighted, so the clock
    /// stays highlighted afterwards.
    /// </summary>
    public IEnumerator emphasizeClock()
    {
        bool isHighlighted = true;
        for (int i = 0; i < 5; ++i)
        {
            if (isHighlighted)
            {
                clock.GetComponent<Image>().sprite = clockHighlightedSprite;
            }
            else
            {
                clock.GetComponent<Image>().sprite = clockOriginalSprite;
            }

            isHighlighted = !isHighlighted;
            yield return new WaitForSeconds(0.3f);
        }
    }

    //This is called from a creature card's action to show the effect on the player's target
    public void PlayAnimation(string animationName, CreatureCard target)
    {
        // "Shake" is handled in code. Any other name is loaded from VisualEffects at the target's
        // position and destroyed after 1.5 s.
        if (animationName == "Shake")
        {
            ShakeCreature(target);
            return;
        }
        
        GameObject anim = Instantiate(Resources.Load("VisualEffects/" + animationName), target.obj.transform.position,
            Quaternion.identity) as GameObject;
        StartCoroutine(DestroyInSeconds(anim, 1.5f));
    }

    /// <summary>
    /// Records the play, adds an exhaust card to the deck's exhaust list for this fight, runs the
    /// card action on the target (null for untargeted cards) and shows the combined message. It
    /// reads the held slot for the panel icon, so it must run before movingCardIndex is cleared.
    /// </summary>
    private void ExecutePlayerCardAction(PlayerCard cardUsed, CreatureCard target)
    {
        CardTracker.Instance().PlayCard(cardUsed);
        Debug.Log("Cards played: " + (CardTracker.Instance().cardsPlayedThisTurn - 1));
        if (cardUsed.exhaust)
        {
            Player.GetInstance().deck.exhaustCardsUsedThisFight.Add(cardUsed);
        }
        string result = string.Empty;

        if (cardUsed.healthCost > 0)
        {
            result += "你受到 " + cardUsed.healthCost + " 伤害! ";
        }

        if (cardUsed.action != null)
        {
            result += cardUsed.action.Execute(target);
        }

        if (!cardUsed.untargeted)
        {
            NoiseMaker.Instance.PlayRandomMonsterReactionSound();
        }

        NoiseMaker.Instance.Play(cardUsed.audioClip);

        UpdateTopPanel(playerHand[movingCardIndex].obj.transform.GetChild(0).gameObject, "你使用了 " + cardUsed.name + "\n" + result);
    }

    /// <summary>
    /// Handles dropping the held card. Untargeted cards need the release point inside the play
    /// area; targeted cards need to overlap a creature. Energy and health costs are paid only if
    /// the card was played. Creatures that the card killed are removed afterwards, and the held
    /// index is then cleared.
    /// </summary>
    private void PlayerCardReleased(Vector3 worldPoint)
    {
        bool played = false;
        worldPoint.z = 90f;

        //Don't show info panels
        BoxCollider2D cardPlayableAreaCollider = cardPlayableArea.GetComponent<BoxCollider2D>();
        if (cardPlayableAreaCollider.bounds.Contains(worldPoint))
        {
            // Releasing inside the play area cancels the info popup that the same press's hover
            // timer would otherwise open.
            canInfoPanelsPopUp = false;
        }

        if (movingCardIndex != -1)
        {
            PlayerCard cardUsed = playerHand[movingCardIndex];

            if (!CheckEnoughEnergy(cardUsed))
            {
                return;
            }

            if (cardUsed.untargeted) //Has to be in the play area to play, and doesn't need to be over a target
            {
                if (cardPlayableAreaCollider.bounds.Contains(worldPoint))
                {
                    played = true;
                    ExecutePlayerCardAction(cardUsed, null);
                }

                //Reset the size
                for (int i = 0; i < creatureCards.Count; i++)
                {
                    // Clears any hover enlargement, since an untargeted card never resets a
                    // creature's scale through a target hit.
                    creatureCards[i].obj.transform.localScale = Vector3.one*creatureCardOriginalScale;
                }
            }
            else //Requires touching a target
            {
                for (int i = 0; i < creatureCards.Count; i++)
                {
                    if (isPlayerCardOnCreature(playerHand[movingCardIndex], creatureCards[i]) && !cardUsed.untargeted)
                    {
                        played = true;
                        ExecutePlayerCardAction(cardUsed, creatureCards[i]);

                        //Reset the size
                        creatureCards[i].obj.transform.localScale = Vector3.one*creatureCardOriginalScale;
                        break;
                    }
                }

                if (!played)
                {
                    UpdateTopPanel(playerHand[movingCardIndex].obj.transform.GetChild(0).gameObject, "这张卡只能对敌人使用.");
                }
            }

            if (played)
            {
                int spent = playerHand[movingCardIndex].energyCost;
                // Payment happens after the action has run. The cost is read from the slot, so a
                // temporary cost shown on the card is what is charged.
                updateEnergy(energyLeft - spent);

                //Update health, if the cost requires it
                int healthCost = playerHand[movingCardIndex].healthCost;
                if (healthCost > 0)
                {
                    // Health costs ignore armor because useBlock is false.
                    DamagePlayer(healthCost, false);
                }

                for (int i = 0; i < playerHand.Length; i++)
                {
                    // -1 clears the one-shot cost that SetNextCardCost placed on every slot, once
                    // any card has been played.
                    playerHand[i].tempEnergyCost = -1;
                }

                // Called last because it destroys or replaces the card in this slot, which the
                // lines above still read.
                playerCardPlayed(movingCardIndex);
            }
            else
            {
                StartCoroutine(MoveObject(playerHand[movingCardIndex].obj, playerCardPositions[movingCardIndex], 0.01f));
                playerHand[movingCardIndex].obj.transform.localScale = playerHand[movingCardIndex].obj.transform.localScale / playerCardScaleFactor;
            }
            
            DoDestroyList();
            movingCardIndex = -1;
        }
    }

    //manage card discovery, card exhaust
    private void playerCardPlayed(int index)
    {
        if (playerHand[index].consumable)
        {
            player.deck.originalCards.Remove(playerHand[index]);

            StartCoroutine(crumblePlayerCard(index));
        }
        else if(playerHand[index].leavesBehindCard != null)
        {
            PlayerCard leavesBehind = playerHand[index].leavesBehindCard;

            destroyPlayerCard(index);
            PutCopyOfCardInHand(leavesBehind);
        }
        else
        {
            destroyPlayerCard(index);
            DrawCard(); // A replacement card was used -- draw a new card
        }
    }

    /// <summary>
    /// The slot is cleared before drawing, so the new card takes this slot while the old object
    /// fades out. Alpha drops by 0.05 every 0.05 s from 1 down to about 0, roughly one second, and
    /// the particles switch off once alpha reaches 0.75. Children 1 and 3 are swapped out for the
    /// crumble look.
    /// </summary>
    private IEnumerator crumblePlayerCard(int index)
    {
        PlayerCard cardToCrumble = playerHand[index];
        playerHand[index] = null;

        DrawCard();

        cardToCrumble.obj.transform.GetChild(1).gameObject.SetActive(false);
        cardToCrumble.obj.transform.GetChild(3).gameObject.SetActive(true);

        SpriteRenderer cardBackground = cardToCrumble.obj.GetComponent<SpriteRenderer>();
        SpriteRenderer icon = cardToCrumble.obj.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        ParticleSystem particleSystem = cardToCrumble.obj.transform.GetChild(2).gameObject.GetComponent<ParticleSystem>();

        float frames = 20f;

        for (float alpha = 1.0f; alpha >= 0.0f; alpha -= 1 / frames)
        {
            // set color with i as alpha
            Color c = cardBackground.color;
            cardBackground.color = new Color(c.r, c.g, c.b, alpha);
            if (icon != null)
            {
                c = icon.color;
                icon.color = new Color(c.r, c.g, c.b, alpha);
            }

            if (particleSystem != null && alpha <= 0.75f) //If alpha reach a threshold, turn off the particle effect
            {
                particleSystem.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1f / frames);
        }

        Destroy(cardToCrumble.obj);
        yield break;
    }

    private void destroyPlayerCard(int index)
    {
        Destroy(playerHand[index].obj);
        playerHand[index] = null;
    }

    /// <summary>
    /// Health is capped at maxHealth. The health bar is reached through a fixed chain of first
    /// children under the creature object.
    /// </summary>
    public void HealAllCreatures(int amount)
    {
        foreach (CreatureCard card in creatureCards)
        {
            card.currentHealth += amount;
            if (card.currentHealth > card.maxHealth)
            {
                card.currentHealth = card.maxHealth;
            }

            //Update stats on the prefab
            SimpleHealthBar bar =
                card.obj.transform
                    .GetChild(0)
                    .GetChild(0)
                    .GetChild(0)
                    .GetChild(0)
                    .GetComponent<SimpleHealthBar>();
            bar.UpdateBar(card.currentHealth, card.maxHealth);
            StartCoroutine(FlipObject(card.obj));
        }
    }

    /// <summary>
    /// Each creature gets its own copy of the effect, so durations count down separately.
    /// </summary>
    public void EffectAllCreatures(Effect effect)
    {
        foreach (CreatureCard card in creatureCards)
        {
            card.AddEffect(effect.copy());
        }
    }

    public void PlayerLoseGold(int amount)
    {
        int newGold = Player.GetInstance().gold - amount;
        if (newGold < 0)
        {
            newGold = 0;
        }

        Player.GetInstance().gold = newGold;
    }

    public void SkipCreatureTurn(CreatureCard card)
    {
        enemiesToSkip.Add(card);
    }

    /// <summary>
    /// Delayed 0.25 s through Invoke by method name, so renaming reshuffleDeck breaks the call
    /// without any compile error.
    /// </summary>
    public void ReshuffleDeck()
    {
        Invoke("reshuffleDeck", 0.25f);
    }

    /// <summary>
    /// Empties all four slots first so that each DrawCard fills them in order from 0 to 3.
    /// </summary>
    private void reshuffleDeck()
    {
        destroyPlayerCard(0);
        destroyPlayerCard(1);
        destroyPlayerCard(2);
        destroyPlayerCard(3);

        DrawCard();
        DrawCard();
        DrawCard();
        DrawCard();
    }

    /// <summary>
    /// Gold gained is amount times the number of creatures, for example 5 with three creatures
    /// gives 15.
    /// </summary>
    public int TaxMonsters(int amount)
    {
        int totalGold = amount*creatureCards.Count;
        Player.GetInstance().gold += totalGold;
        foreach (CreatureCard card in creatureCards)
        {
            ShakeCreature(card);
        }

        return totalGold;
    }

    public void GainEnergy(int amount)
    {
        StartCoroutine(gainEnergyAnimation(amount));
    }

    /// <summary>
    /// Adds one energy every 0.1 s after a first pause of 0.1 s, so gaining 3 finishes after 0.4 s.
    /// Energy is not capped at maxEnergy.
    /// </summary>
    private IEnumerator gainEnergyAnimation(int amount)
    {
        float pauseBetweenFrames = 0.1f;

        yield return new WaitForSeconds(pauseBetweenFrames);

        for (int i = 0; i < amount; i++)
        {
            updateEnergy(energyLeft + 1);
            yield return new WaitForSeconds(pauseBetweenFrames);
        }
    }

    private void updateEnergy(int energy)
    {
        energyLeft = energy;
        energyText.GetComponent<Text>().text = string.Empty + energyLeft;
        UpdateHandCosts();
    }

    /// <summary>
    /// The camera shake depends on the raw damage. DefendModifier effects then change the damage
    /// one after another, each receiving the previous result. A creature at zero health is only
    /// queued here; the caller must run DoDestroyList to remove it.
    /// </summary>
    public void DealDamageToCreature(CreatureCard card, int damage)
    {
        if (damage > 20)
        {
            StartCoroutine(ShakeObject(Camera.main.gameObject));
        }

        List<Effect> effects = card.getEffectsOfType(EffectType.DefendModifier);
        foreach (Effect effect in effects)
        {
            damage = effect.Apply(damage);
        }

        card.currentHealth -= damage;
        if (card.currentHealth <= 0)
        {
            ScheduleDestroy(card);
        }

        SimpleHealthBar bar = card.obj.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<SimpleHealthBar>();
        bar.UpdateBar(card.currentHealth, card.maxHealth);

        StartCoroutine(FlipObject(card.obj));
    }

    /// <summary>
    /// Armor is capped at 99.
    /// </summary>
    public void IncreaseDefense(int defense)
    {
        player.defense += defense;

        if (player.defense > 99)
        {
            player.defense = 99;
        }

        UpdateDefenseText();
        StartCoroutine(ShakeObject(playerArmor));
    }

    public void UpdateDefenseText()
    {
        armorText.text = string.Empty + player.defense;
    }

    /// <summary>
    /// Health is capped at maxHealth. The health display only shakes during the player's turn.
    /// </summary>
    public void HealPlayer(int health)
    {
        player.health += health;

        if (player.health > player.maxHealth)
        {
            player.health = player.maxHealth;
        }

        currentHealthText.text = string.Empty + player.health;

        if (isPlayersTurn)
        {
            StartCoroutine(ShakeObject(playerHealth));
        }
    }

    /// <summary>
    /// The replacement lands in the first empty slot, which is the freed slot as long as no other
    /// slot is empty.
    /// </summary>
    public string ReplacePlayerCardAt(int cardIdxToReplace, PlayerCard newCard)
    {
        string toRet = playerHand[cardIdxToReplace].name;
        destroyPlayerCard(cardIdxToReplace);
        PutCopyOfCardInHand(newCard);
        return toRet;
    }

    /// <summary>
    /// Delayed 0.25 s through Invoke by method name, like ReshuffleDeck.
    /// </summary>
    public void CreatureDisarmPlayer()
    {
        Invoke("creatureDisarmPlayer", 0.25f);
    }

    /// <summary>
    /// Every attack card (physical or magic damage) becomes a consumable Paper card. Cards with no
    /// action (Paper itself, a Jade Shard, ...) are no attack and stay.
    /// </summary>
    private void creatureDisarmPlayer()
    {
        // One template is built and each replaced slot receives its own copy through
        // PutCopyOfCardInHand.
        PlayerCard junkCard = new PlayerCard("Paper", 0, "PaperCard", null, 1, null)
        {
            untargeted = true,
            consumable = true,
            description = "一张无用的纸"
        };

        for (int i = 0; i < playerHand.Length; i++)
        {
            if (playerHand[i].action != null && playerHand[i].action.damageType != DamageType.none)
            {
                ReplacePlayerCardAt(i, junkCard);
            }
        }
    }

    public void CreatureUnshieldPlayer()
    {
        Invoke("creatureUnshieldPlayer", 0.25f);
    }

    /// <summary>
    /// The counterpart of creatureDisarmPlayer: cards whose action has no damage type become Paper,
    /// while attacks and cards without an action stay.
    /// </summary>
    private void creatureUnshieldPlayer()
    {
        PlayerCard junkCard = new PlayerCard("Paper", 0, "PaperCard", null, 1, null)
        {
            untargeted = true,
            consumable = true,
            description = "一张无用的纸"
        };

        for (int i = 0; i < playerHand.Length; i++)
        {
            if (playerHand[i].action != null && playerHand[i].action.damageType == DamageType.none)
            {
                ReplacePlayerCardAt(i, junkCard);
            }
        }
    }

    public void SetNextCardCost(int nextCardCost)
    {
        StartCoroutine(setNextCardCost(nextCardCost));
    }

    /// <summary>
    /// Waits one frame, so a cost set while a card is being played is applied after
    /// PlayerCardReleased has reset every tempEnergyCost to -1. It also reaches the card drawn in
    /// that same frame.
    /// </summary>
    private IEnumerator setNextCardCost(int nextCardCost)
    {
        yield return null;
        for (int i = 0; i < playerHand.Length; i++)
        {
            playerHand[i].tempEnergyCost = nextCardCost;
        }

        UpdateHandCosts();
    }

    //return bool is when to not destroy
    private bool damagePlayerAndCheckAlive(int damage, bool useBlock)
    {
        bool shieldStillActive = false;

        int healthDamage = damage;
        if (useBlock)
        {
            healthDamage -= player.defense;
            if (damage > player.defense)
            {
                //health damage is already reduced, now make block zero
                player.defense = 0;
            }
            else
            {
                player.defense -= damage;
                shieldStillActive = true;
            }
        }

        if (healthDamage < 0)
        {
            healthDamage = 0;
        }

        player.health -= healthDamage;
        if (!shieldStillActive)
        {
            StartCoroutine(FlashRed());
        }

        UpdateDefenseText();

        if (player.health <= 0)
        {
            return false;
        }
        
        currentHealthText.text = string.Empty + player.health;

        return true;
    }

    private void ScheduleDestroy(CreatureCard card)
    {
        destroyList.Add(card);
    }

    //After card actions are over, or any intent is over, destroy cards
    private bool DoDestroyList()
    {
        bool toReturn = false;
        foreach (CreatureCard card in destroyList)
        {
            StartCoroutine(
                DestroyInSeconds(
                    Instantiate(Resources.Load("Prefabs/Explosion"), card.obj.transform.position, Quaternion.identity) as
                        GameObject, 0.25f));
            creatureCards.Remove(card);
            Destroy(card.obj);
            toReturn = true;
        }

        destroyList.Clear();

        // Only the call that removes the last creature starts EndEncounter.
        if (toReturn && creatureCards.Count == 0)
        {
            StartCoroutine(EndEncounter());
        }

        return toReturn;
    }

    private List<CreatureCard> enemiesToSkip;

    /// <summary>
    /// Sets the point's z to the collider's centre so that Bounds.Contains only tests x and y. On a
    /// hit it records the end of turn, closes the panels and clears both turn flags, which Update
    /// notices on the next frame. The clock spins and hides after 0.2 s until EnemyTurn shows it
    /// again.
    /// </summary>
    private bool EndTurnIfClockTouched(Vector3 worldPoint)
    {
        CircleCollider2D collider = clock.GetComponent<CircleCollider2D>();
        worldPoint.z = collider.bounds.center.z;
        if (collider.bounds.Contains(worldPoint))
        {
            //End turn
            CardTracker.Instance().EndTurn();
            CloseInfoPanel();
            HidePlayerCardCanvas();
            isPlayersTurn = false;
            enemyHasPlayed = false;
            clock.GetComponent<Image>().sprite = clockOriginalSprite;
            NoiseMaker.Instance.Play("End Turn");
            StartCoroutine(FlipObject(clock));
            StartCoroutine(SetActiveInSeconds(clock, 0.2f, false));
            return true;
        }

        return false;
    }

    private IEnumerator SetActiveInSeconds(GameObject obj, float seconds, bool active)
    {
        yield return new WaitForSeconds(seconds);
        obj.SetActive(active);
    }

    /// <summary>
    /// Tests the creatures first and then the hand. The first creature hit shows a random saying,
    /// or the default text if it has none, and opens its info panel. The first hand card hit opens
    /// the enlarged card view.
    /// </summary>
    private void ShowInfoPanels(Vector3 worldPoint)
    {
        for (int i = 0; i < creatureCards.Count; i++)
        {
            BoxCollider2D box = creatureCards[i].obj.GetComponent<BoxCollider2D>();
            worldPoint.z = box.bounds.center.z;
            if (box.bounds.Contains(worldPoint))
            {
                string creatureText = "Hmmmm...";
                if (creatureCards[i].sayings != null && creatureCards[i].sayings.Count > 0)
                {
                    creatureText = creatureCards[i].sayings[UnityEngine.Random.Range(0, creatureCards[i].sayings.Count)];
                }

                UpdateTopPanel(creatureCards[i].obj, creatureText);
                LoadInfoPanel(creatureCards[i]);
                NoiseMaker.Instance.Play("Button");
                break;
            }
        }

        for (int i = 0; i < playerHand.Count(); i++)
        {
            PlayerCard card = playerHand[i];
            BoxCollider2D box = card.obj.GetComponent<BoxCollider2D>();
            worldPoint.z = box.bounds.center.z;
            if (box.bounds.Contains(worldPoint))
            {
                //Show info about the card
                ShowPlayerCardCanvas(i);
                break;
            }
        }
    }


    /// <summary>
    /// Replaces the holder's current portrait with a new prefab instance, so the holder must always
    /// have a child. The text lists the current effects, the creature info and its action info, and
    /// the scroll view is reset to the top.
    /// </summary>
    private void LoadInfoPanel(CreatureCard creature)
    {
        isInfoPanelShowing = true;
        infoPanel.SetActive(true);
        Destroy(creatureInfoPrefabHolder.transform.GetChild(0).gameObject);

        GameObject prefab = Instantiate(Resources.Load("Prefabs/" + creature.prefab)) as GameObject;
        prefab.transform.SetParent(creatureInfoPrefabHolder.transform);

        prefab.transform.localScale = new Vector3(5f, 5f, 5f);
        prefab.transform.localPosition = Vector3.zero;
        prefab.GetComponent<SpriteRenderer>().sortingOrder = 16;
        creatureInfoName.text = creature.name;
        creatureInfoLevel.text = "等级 " + creature.level;

        StringBuilder builder = new StringBuilder();
        if (creature.currentEffects.Count > 0)
        {
            foreach (Effect effect in creature.currentEffects)
            {
                builder.Append(effect.GetInfo()).Append("\n");
            }

            builder.Append("\n");
        }

        builder.Append(creature.info).Append("\n");
        builder.Append("\n").Append(creature.actions.getActionInfo()).Append("\n");
        creatureInfo.SetText(builder.ToString());
        creatureInfo.transform.parent.parent.parent.gameObject.GetComponent<ScrollRect>().normalizedPosition =
            new Vector2(0, 1f);
    }

    public void CloseInfoPanel()
    {
        if (isInfoPanelShowing)
        {
            NoiseMaker.Instance.Play("Button");
        }
        isInfoPanelShowing = false;
        infoPanel.SetActive(false);
    }

    //Show the player card "bigger" for information
    private void ShowPlayerCardCanvas(int index)
    {
        isInfoPanelShowing = true;
        string padding = "   ";
        if (playerHand[index].name.Length >= 12)
        {
            padding = " ";
        }
        playerCardCanvasName.text = playerHand[index].name + padding + playerHand[index].EnergyCostStr;
        playerCardCanvasDescription.text = playerHand[index].GetDescription();
        playerCardCanvas.SetActive(true);

        string topPanelMsg = "从你的手牌中拖动出来使用!";
        if (playerHand[index].energyCost > energyLeft)
        {
            topPanelMsg = "能量不足！点击时钟结束回合.";
        }

        UpdateTopPanel(playerHand[index].obj.transform.GetChild(0).gameObject, topPanelMsg);
    }

    private void HidePlayerCardCanvas()
    {
        playerCardCanvas.SetActive(false);
    }

    /// <summary>
    /// Only targeted cards enlarge a creature, and only the first one they overlap. Every other
    /// creature is reset to base scale on each move.
    /// </summary>
    private void EnlargeCreatureIfHovering()
    {
        //Skip this function if we're not moving cards around, and only enlarge card if its target
        if (movingCardIndex != -1 && !playerHand[movingCardIndex].untargeted)
        {
            bool enlargedACreature = false;
            for (int i = 0; i < creatureCards.Count; i++)
            {
                if (!enlargedACreature && isPlayerCardOnCreature(playerHand[movingCardIndex], creatureCards[i]))
                {
                    creatureCards[i].obj.transform.localScale = Vector3.one*creatureCardOriginalScale*creatureCardScaleFactor;
                    enlargedACreature = true;
                }
                else
                {
                    creatureCards[i].obj.transform.localScale = Vector3.one*creatureCardOriginalScale;
                }
            }
        }
    }

    /// <summary>
    /// Tests two points a third of a unit above and below the card's centre, with z set to the
    /// creature collider's plane, so an overlap near either end of the card counts as on the
    /// creature.
    /// </summary>
    private bool isPlayerCardOnCreature(PlayerCard p, CreatureCard c)
    {
        Vector3 playerPos = p.obj.transform.position;

        //Make sure the bounds of the green and creature are on the same plane lol
        BoxCollider2D box = c.obj.GetComponent<BoxCollider2D>();
        playerPos.z = box.bounds.center.z;

        Vector3 belowHeadPoint = playerPos + Vector3.up / 3f;
        Vector3 belowCenterPoint = playerPos - Vector3.up / 3f;

        return box.bounds.Contains(belowHeadPoint) || box.bounds.Contains(belowCenterPoint);
    }

    /// <summary>
    /// Always sets the text. When obj has a SpriteRenderer, a clone of it becomes the icon with all
    /// its children removed, scaled to 0.75 and drawn at order 13.
    /// </summary>
    private void UpdateTopPanel(GameObject obj, string text)
    {
        ClearTopPanel();

        topPanelText.text = text;

        if (obj == null || obj.GetComponent<SpriteRenderer>() == null)
        {
            return;
        }
        
        GameObject toAdd = Instantiate(obj);
        
        //Kill any reference to scripts
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in toAdd.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => Destroy(child));


        toAdd.transform.SetParent(topPanelIcon.transform);
        toAdd.transform.localPosition = Vector3.zero;
        toAdd.transform.localScale = 0.75f * Vector3.one;
        toAdd.GetComponent<SpriteRenderer>().sortingOrder = 13;
        toAdd.SetActive(true);
    }

    private void ClearTopPanel()
    {
        topPanelText.text = string.Empty;
        foreach (Transform child in topPanelIcon.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Sends the failure analytics, zeroes health, loads the YouDied scene and saves a lost run
    /// record.
    /// </summary>
    private void DoPlayerDeath()
    {
        Analytics.CustomEvent("EncounterFailed", GameManager.Instance.GetCurrentEncounterAnalytics());
        
        AnalyticsEvent.GameOver();
        AnalyticsEvent.LevelFail(GameManager.Instance.CurrentGameState.CurrentFloor);

        player.health = 0;
        currentHealthText.text = "0";
        SceneManager.LoadScene("YouDied");

        var passedRun = new PastRun();
        passedRun.DidLose();
        passedRun.Save();
    }
}
