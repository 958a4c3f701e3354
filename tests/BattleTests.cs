/*
 * Runs card battles on the Floor. Meet starts a run with a chosen class, deck, health and group of
 * creatures, places the group's first creature on a free cell next to the player and taps that
 * cell. The tests then drag cards from hand slots found in the Screen listing, tap creatures,
 * cards and the clock, and check energy, health, armor, panel texts, creature effects, player
 * fields, saves and achievements. Card prefab names differ from deck names, for example Sword
 * plays as LongSword and Tower Shield as SquareShield. Dispose fails any test that logged an
 * exception or error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DivineFavor;
using UnityEngine;
using Xunit;

/// <summary>
/// Card battles on the Floor: a run starts, a group of monsters is put next to the player the way
/// the floor holds its encounters, and the player walks into it; cards are dragged, creatures and
/// cards tapped and the clock tapped as a player does.
/// </summary>
public class BattleTests : GameTest, System.IDisposable
{
    /// <summary>No script may end in an exception on a battle's path.</summary>
    public new void Dispose()
    {
        // The error lines are gathered and base.Dispose runs before the assert, so a failing test
        // still gets its cleanup.
        string[] exceptions = Engine.Log.Where(l => l.StartsWith("[exception]") || l.StartsWith("[error]")).ToArray();
        base.Dispose();
        Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
    }

    /// <summary>
    /// A world point away from the creatures where untargeted cards are dropped; a targeted card
    /// dropped here goes back to the hand.
    /// </summary>
    private static readonly Vector3 PlayArea = new Vector3(0, -1, 0);

    /// <summary>
    /// Starts a run as this class with this deck (four cards, or copies of one card, make a known
    /// hand) and this health (0: full), puts a group of these creatures (at this level) on a free
    /// cell next to the player and walks into it.
    /// </summary>
    private static void Meet(CharacterClass characterClass, string[] deck, int level, int health, params string[] creatures)
    {
        // The class is set before Floor loads so the run starts as that class. A health of 0
        // leaves the player at full health.
        GameManager.characterClass = characterClass;
        Load("Floor", 0.5f);
        Player.GetInstance().ResetHand(deck);
        if (health > 0) Player.GetInstance().health = health;
        Vector2Int p = PlayerCharacterController.Instance.PlayerCurrentCoords;
        // Takes the first of up, down, left and right with no functional tile and no encounter;
        // First throws if all four are taken.
        Vector2Int at = new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right }.Select(d => p + d)
            .First(c => GameManager.FunctionalTilemap.GetTile(new Vector3Int(c.x, c.y, 0)) == null && !LevelStateManager.Instance.Encounters.ContainsKey(c));
        var group = new Dictionary<Vector2Int, Encounter>();
        for (int i = 0; i < creatures.Length; i++)
        {
            // Only the first creature gets the free cell. The others get far-off keys such as
            // (1001, 1000) and (1002, 1000), and every creature shares the group dictionary as its
            // encounterSet.
            Vector2Int cell = i == 0 ? at : new Vector2Int(1000 + i, 1000);
            group[cell] = new Encounter(creatures[i], cell) { level = level, encounterSet = group };
        }
        // Only the first creature is registered and spawned on the map; walking into it brings the
        // whole group.
        LevelStateManager.Instance.Encounters[at] = group[at];
        LevelStateManager.Instance.SpawnEncounterPrefab(at, group[at]);
        // Tapping the cell's world position makes the player walk into the encounter.
        Vector3 w = TilemapUtils.GridCoordsToWorldCoords(at);
        Tap(w.x, w.y);
    }

    private static void Meet(string[] deck, params string[] creatures)
    {
        // Level 1 Crusader at full health. The 1.3 s wait lets the loading screen go, as
        // MeetingAGroupStartsABattle shows.
        Meet(CharacterClass.Crusader, deck, 1, 0, creatures);
        Wait(1.3f);
    }

    private static List<CreatureCard> Foes => CardManager.Instance.creatureCards;

    /// <summary>Where a card of this prefab lies in the hand, as show lists it (a played card crumbles where it was dropped).</summary>
    private static Vector3 Card(string prefab) => new Vector3(float.Parse(Screen.Split('\n')
        .First(l => l.StartsWith("collider " + prefab + "(Clone) at ") && l.EndsWith(" -2.70")).Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture), -2.7f, 0);

    private static void Play(string prefab, Vector3 to, float thenWait = 0.3f)
    {
        // The card is located by its collider line in Screen: the fourth space-separated token is
        // its x, read with the invariant culture, and y is fixed at the hand's -2.7. Only
        // colliders still at y -2.70 count, and the first match wins when there are copies.
        Engine.DragWorld(Card(prefab), to);
        Wait(thenWait);
    }

    private static void Play(string prefab, CreatureCard target, float thenWait = 0.3f) => Play(prefab, target.obj.transform.position, thenWait);

    private static string[] Copies(string card, int n) => Enumerable.Repeat(card, n).ToArray();

    /// <summary>The cards in the hand slots, as show lists their colliders.</summary>
    private static string[] Hand => Screen.Split('\n').Where(l => l.StartsWith("collider ") && l.EndsWith(" -2.70"))
        .Select(l => l.Substring(9, l.IndexOf("(Clone)") - 9)).ToArray();

    /// <summary>Taps the clock and lets the creatures' turn run until the clock is back.</summary>
    private static void EndTurn()
    {
        // After the tap, frames are stepped one at a time until the clock shows again, giving up
        // after 600 frames without failing.
        Tap("Clock", 0.5f);
        for (int i = 0; i < 600 && !Shown("Clock"); i++) Engine.Frame();
    }

    /// <summary>
    /// These parse the shown text and throw if it is not a whole number.
    /// </summary>
    private static int Energy => int.Parse(TextOf("Energy"));
    private static int Health => int.Parse(TextOf("Current Health"));
    private static int Armor => int.Parse(TextOf("Armor"));

    [Fact]
    public void MeetingAGroupStartsABattle()
    {
        // Five cards but a hand of four.
        Meet(CharacterClass.Crusader, new[] { "Sword", "Sword", "Shield", "Flask", "Polish Armor" }, 1, 0, "老鼠", "老鼠", "马蝇");
        Assert.Equal("准备战斗!", TextOf("Loading Text"));
        Wait(1.3f);

        Assert.False(Shown("Loading Screen"));
        Assert.True(CardManager.Instance.gameObject.activeSelf);
        // Creatures keep the order in which they were given, each placed on the matching slot
        // position, with a full health bar.
        Assert.Equal(new[] { "老鼠", "老鼠", "马蝇" }, Foes.Select(c => c.name));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(CardManager.Instance.creatureCardPositions[i], Foes[i].obj.transform.position);
            Assert.Equal(1, Foes[i].obj.transform.GetChild(0).GetComponentInChildren<SimpleHealthBar>().targetFill);
        }
        Assert.Equal(4, Hand.Length);
        // A Crusader starts each battle with 4 energy and 25 health.
        Assert.Equal("4", TextOf("Energy"));
        Assert.Equal("25", TextOf("Current Health"));
        Assert.Equal("25", TextOf("Max Health"));
        Assert.Equal("0", TextOf("Armor"));
        Assert.Equal("是时候战斗了!", TextOf("Top Panel Text"));
        Assert.True(Logged("[analytics] EncounterStarted"));
    }

    [Fact]
    public void CardsArePlayedOnCreaturesAndIntoThePlayArea()
    {
        Meet(new[] { "Sword", "Shield", "Dagger", "Tower Shield" }, "岩浆巨魔");
        CreatureCard troll = Foes[0];
        int health = troll.currentHealth;

        // A targeted card dropped away from any creature goes back.
        Play("Dagger", PlayArea);
        Assert.Equal(4, Energy);
        Assert.Equal("这张卡只能对敌人使用.", TextOf("Top Panel Text"));

        // Sword costs 2 energy (4 to 2) and deals 8; a drawn card keeps the hand at four.
        Play("LongSword", troll);
        Assert.Equal(health - 8, troll.currentHealth);
        Assert.Contains("你使用了 Sword", TextOf("Top Panel Text"));
        Assert.Equal(2, Energy);
        Assert.Equal(4, Hand.Length);
        Assert.True(troll.getEffectByName("Strength").magnitude >= 1); // its Enrage

        // Shield spends the other 2 energy; 6 × 1.3 = 7.8 shows as 8 armor.
        Play("Shield", PlayArea);
        Assert.Equal(0, Energy);
        Assert.Equal(8, Armor); // 6, and the Crusader's 30% more

        // With no energy left a card stays in the hand.
        Vector3 slot = Card("Dagger");
        // The card is dropped on the troll but refused, so it must be back at its exact slot with
        // the troll unhurt.
        Play("Dagger", troll, 0.5f);
        Assert.Equal(slot, Card("Dagger"));
        Assert.StartsWith("能量不足", TextOf("Top Panel Text"));
        Assert.Equal(health - 8, troll.currentHealth);
    }

    [Fact]
    public void TappingACreatureOrACardShowsIt()
    {
        Meet(new[] { "Sword", "Headbutt", "Flask", "Polish Armor" }, "岩浆巨魔");
        // A card that costs energy and health shows both.
        Assert.Equal("3", TextOf("Headbutt Cost"));
        Assert.Equal("5", TextOf("Headbutt Health Cost"));
        Tap(Foes[0].obj.transform.position.x, Foes[0].obj.transform.position.y, 0.5f);
        Assert.Equal("岩浆巨魔", TextOf("Creature Name"));
        Assert.Equal("等级 1", TextOf("Creature Level"));
        string info = Engine.Find("Creature Info").GetComponent<TMPro.TextMeshProUGUI>().text;
        Assert.Contains("Enrage (1)", info);
        Assert.Contains("棒击: 造成 10-16 伤害.", info);
        // The panel shows one of the creature's sayings when the creature is tapped.
        Assert.Contains(TextOf("Top Panel Text"), Foes[0].sayings);
        Click("Close Info Button", 0.1f);
        Assert.False(Shown("Info Panel"));

        Tap(Card("Flask").x, Card("Flask").y, 0.5f);
        Assert.Equal("Flask   2", TextOf("Player Card Name"));
        Assert.Equal("恢复 4 血量. 消耗品. ", TextOf("Player Card Description"));
    }

    [Fact]
    public void TheClockEndsTheTurnAndEachCreatureActs()
    {
        Meet(new[] { "Sword", "Shield", "Sword", "Tower Shield" }, "老鼠", "马蝇");
        // Tower Shield costs 3 energy, leaving 1.
        Play("SquareShield", PlayArea);
        Assert.Equal(1, Energy);
        Tap("Clock", 0.5f);
        Assert.False(Shown("Clock"));
        for (int i = 0; i < 600 && !Shown("Clock"); i++) Engine.Frame();

        // Rat and fly bite for 2-4 and 1-3; the 16 armor takes it all.
        Assert.Equal(25, Health);
        // The two bites total 3 to 7, so 16 armor ends between 16 - 7 = 9 and 16 - 3 = 13, and
        // energy is refilled to 4.
        Assert.InRange(Armor, 9, 13);
        Assert.Equal(4, Energy);
        Assert.Equal("你的回合.", TextOf("Top Panel Text"));
        Assert.True(Shown("Clock"));
    }

    [Fact]
    public void WinningABattleGivesGoldAndXpAndReturnsToTheFloor()
    {
        // One untargeted Fireball ends this fight.
        Meet(new[] { "Fireball", "Fireball", "Fireball", "Fireball" }, "老鼠", "马蝇");
        Vector2Int cell = GameManager.Instance.CurrentEncounters.Keys.First();
        int gold = Player.GetInstance().gold;
        Play("Fireball", PlayArea);
        Assert.Equal("胜利!", TextOf("Treasure Title"));
        int won = int.Parse(TextOf("Treasure Gold").Split(' ')[0]);
        // The gold text starts with the amount, which must be 6 to 10 and is added to the player's
        // gold at once.
        Assert.InRange(won, 6, 10);
        Assert.Equal("2 经验", TextOf("Treasure Experience"));
        Assert.Equal(gold + won, Player.GetInstance().gold);
        Wait(1);

        // Any tap after the treasure screen returns to the Floor; the encounter's cell is cleared
        // and the experience is banked.
        Tap(0, 0, 0.5f);
        Assert.False(CardManager.Instance.gameObject.activeSelf);
        Assert.True(PlayerCharacterController.Instance.floorCamera.activeSelf);
        Assert.False(LevelStateManager.Instance.Encounters.ContainsKey(cell));
        Assert.Equal(2, Player.GetInstance().experience);
        Assert.Equal(1, Player.GetInstance().level);
        Assert.Equal(gold + won, Player.GetInstance().gold);
    }

    [Fact]
    public void AWinWorthALevelLevelsUp()
    {
        // A level 4 fly gives enough experience for level 2, leaving 0 over.
        Meet(CharacterClass.Crusader, new[] { "Long Bow", "Long Bow", "Long Bow", "Long Bow" }, 4, 0, "马蝇");
        Wait(1.3f);
        Play("LongBow", Foes[0], 1.2f);
        Tap(0, 0, 0.5f);
        Assert.Equal(2, Player.GetInstance().level);
        Assert.Equal(0, Player.GetInstance().experience);
        Assert.Equal("等级 2", TextOf("Level Up Level Text"));
    }

    [Fact]
    public void DyingEndsTheRun()
    {
        Meet(new[] { "Sword", "Shield", "Flask", "Polish Armor" }, "老鼠");
        // At 1 health any bite kills, so ending the turn ends the run: the save is deleted and one
        // lost PastRun is stored.
        Player.GetInstance().health = 1;
        Tap("Clock", 3);
        Assert.Equal("YouDied", Engine.ActiveScene);
        Assert.False(File.Exists(GameManager.GetSaveFilePath()));
        Assert.False(PastRun.LoadAllByDate().Single().didWin);
    }

    [Fact]
    public void MeetingTheFinalGroupWinsTheRun()
    {
        // Meeting this group ends the run as won at once, before any card is played, and stores
        // one won PastRun.
        Meet(new[] { "Sword", "Shield", "Flask", "Polish Armor" }, "Card Crusader");
        Assert.Equal("YouWon", Engine.ActiveScene);
        Assert.True(PastRun.LoadAllByDate().Single().didWin);
    }

    [Fact]
    public void BeatingTheFinalBossUnlocksTheSoothsayer()
    {
        Meet(new[] { "Long Bow", "Long Bow", "Long Bow", "Long Bow" }, "亡灵领主");
        Play("LongBow", Foes[0]);
        Assert.True(Achievements.Instance().IsUnlocked(CharacterClass.Soothsayer));
        // The win is also recorded per class in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("WonAsCrusader", 0));
    }

    [Fact]
    public void EffectsStackTickOncePerTurnAndWearOff()
    {
        Meet(new[] { "Poison Dagger", "Poison Dagger", "Ring of Fear", "Torch" }, "动画树", "动画树");
        CreatureCard a = Foes[0], b = Foes[1];
        int healthA = a.currentHealth, healthB = b.currentHealth;
        Play("PoisonDagger", a);
        Play("PoisonDagger", a);
        // Ring of Fear plays as WeakRing; it deals 2 and makes the creature weak.
        Play("WeakRing", a);
        Play("Torch", b);
        // Two poison daggers at 3 each stack poison to 6; a has lost 3 + 3 + 2 = 8, and Torch does
        // no damage up front.
        Assert.Equal(6, a.getEffectByName("Poison").magnitude);
        Assert.Equal(healthA - 3 - 3 - 2, a.currentHealth);
        Assert.Equal(healthB, b.currentHealth);
        EndTurn();

        // Poison deals its size and shrinks, burning deals its size and grows; weak halves one attack (5-8) and goes.
        Assert.Equal(healthA - 8 - 6, a.currentHealth);
        Assert.Equal(5, a.getEffectByName("Poison").magnitude);
        Assert.Null(a.getEffectByName("Weak"));
        // b takes 1 from burning, and burning then grows to 2.
        Assert.Equal(healthB - 1, b.currentHealth);
        Assert.Equal(2, b.getEffectByName("Burning").magnitude);
        // The weak creature hits for half of 5-8, that is 2-4, and the other for 5-8. So health
        // ends between 25 - 12 = 13 and 25 - 7 = 18.
        Assert.InRange(Health, 25 - 4 - 8, 25 - 2 - 5);
    }

    [Fact]
    public void AStunnedCreatureSkipsOneTurn()
    {
        Meet(Copies("Prophesy", 4), "老鼠");
        Play("Prophesy", Foes[0]);
        // Prophesy stuns for one turn.
        Assert.Equal(1, Foes[0].getEffectByName("Stun").magnitude);
        EndTurn();
        // During the stunned turn the rat does nothing and its stun is gone afterwards.
        Assert.Equal(25, Health);
        Assert.Empty(Foes[0].currentEffects);
        EndTurn();
        // The next turn it bites for 2-4, leaving 21 to 23.
        Assert.InRange(Health, 21, 23);
    }

    [Fact]
    public void CreaturesStealTransmuteAndHarmThemselves()
    {
        Meet(Copies("Sword", 4), "密客", "豺狼萨满", "僵尸");
        Player.GetInstance().gold = 30;
        int zombie = Foes[2].currentHealth;
        EndTurn();
        EndTurn();

        // Over two turns each creature with two moves makes both.
        Assert.Equal(10, Player.GetInstance().gold);
        // One card was turned into a JadeShard.
        Assert.Equal(1, Hand.Count(c => c == "JadeShard"));
        // The zombie lost 2 to its own move.
        Assert.Equal(zombie - 2, Foes[2].currentHealth);
        // The damage taken lies between 4 + 9 = 13 and 8 + 11 = 19, leaving health between 12 and
        // 6.
        Assert.InRange(Health, 25 - 8 - 11, 25 - 4 - 9);
    }

    [Fact]
    public void ASummonedCreatureTakesAFreeSlotAndWaitsATurn()
    {
        Meet(Copies("Sword", 4), "魔鬼");
        EndTurn();
        Assert.Equal(new[] { "魔鬼", "魔鬼" }, Foes.Select(c => c.name));
        // The summoned creature fills a slot after the first, starts at level 1 and deals no
        // damage on the turn it arrives.
        Assert.Contains(Foes[1].obj.transform.position, CardManager.Instance.creatureCardPositions.Skip(1));
        Assert.Equal(1, Foes[1].level);
        Assert.Equal(25, Health);
    }

    [Fact]
    public void DisarmAndUnshieldTurnCardsToPaper()
    {
        Meet(new[] { "Sword", "Sword", "Shield", "Shield" }, "旁观者");
        for (int turn = 0; turn < 4; turn++) EndTurn();

        // Its four moves: disarm (attack cards), unshield (the others), an attack of 10-15 and a heal.
        Assert.Equal(Copies("PaperCard", 4), Hand);
        // One attack of 10-15 from 25 leaves 10 to 15.
        Assert.InRange(Health, 10, 15);
        // Playing a paper card lets a real card come back into the hand.
        Play("PaperCard", PlayArea, 1.2f);
        Assert.Contains(Hand, c => c != "PaperCard");
    }

    [Fact]
    public void CostsAreEnergyHealthOrANextCardCost()
    {
        // A level 20 troll has enough health to survive every hit here.
        Meet(CharacterClass.Crusader, new[] { "Uncanny Skill", "Uncanny Skill", "Spooky Sword", "Spooky Sword", "Sword" }, 20, 0, "岩浆巨魔");
        Wait(1.3f);
        CreatureCard troll = Foes[0];
        int health = troll.currentHealth;

        // Uncanny Skill makes the next card free; it is exhausted, so the hand is the other four.
        Play("SleightOfHand", PlayArea);
        // Spooky Sword plays as GhostlyGreatsword, and its cost now shows 0.
        Assert.Equal("0", TextOf("GhostlyGreatsword Cost"));
        Assert.Equal(new[] { "SleightOfHand", "GhostlyGreatsword", "GhostlyGreatsword", "LongSword" }.OrderBy(c => c), Hand.OrderBy(c => c));
        Play("GhostlyGreatsword", troll);
        // Both cards were free, so energy is still 4 after 18 damage.
        Assert.Equal(4, Energy);
        Assert.Equal(health - 18, troll.currentHealth);

        // The sword leaves a wound behind, costing health.
        Assert.Contains("BlackHole", Hand);
        Assert.Equal("5", TextOf("BlackHole Health Cost"));
        Play("BlackHole", PlayArea, 1.2f);
        // The wound is paid with 5 health (25 to 20), leaves the hand, and the greatsword costs 3
        // again.
        Assert.Equal(20, Health);
        Assert.Equal(new[] { "SleightOfHand", "GhostlyGreatsword", "GhostlyGreatsword", "LongSword" }.OrderBy(c => c), Hand.OrderBy(c => c));
        Assert.Equal("3", TextOf("GhostlyGreatsword Cost"));

        // LongSword takes 2 of the 4 energy, and the 3-cost greatsword is then refused.
        Play("LongSword", troll);
        Assert.Equal(2, Energy);
        Play("GhostlyGreatsword", troll, 0.5f);
        Assert.Equal(2, Energy);
        Assert.StartsWith("能量不足", TextOf("Top Panel Text"));
    }

    [Fact]
    public void ConsumablesLeaveTheDeckAndExhaustedCardsTheFight()
    {
        // Of five cards the hand holds four, so at least one of each pair.
        Meet(new[] { "Health Potion", "Health Potion", "Sword", "Sword", "Sword" }, "小鬼弓箭手");
        // The potion is consumed: of two, one remains in the deck's original cards.
        Play("HealthPotion", PlayArea, 1.2f);
        Assert.Single(Player.GetInstance().deck.originalCards, c => c.name == "Health Potion");

        // A second Meet reloads Floor and starts a new run with a new deck.
        Meet(CharacterClass.Crusader, new[] { "Flask", "Flask", "Sword", "Sword", "Sword" }, 20, 0, "小鬼弓箭手");
        Wait(1.3f);
        // The flask is exhausted rather than consumed, so the deck still lists both flasks.
        Play("Flask", PlayArea);
        // The deck runs out: the cards not in the hand come back, but not the exhausted flask.
        Play("LongSword", Foes[0]);
        // The hand after the reshuffle: the other flask and three swords.
        Assert.Equal(new[] { "Flask", "LongSword", "LongSword", "LongSword" }, Hand.OrderBy(c => c));
        Assert.Equal(2, Player.GetInstance().deck.originalCards.Count(c => c.name == "Flask"));
    }

    [Theory]
    [InlineData(CharacterClass.Crusader, "Shield", 0, "你获得 8 格挡.", 2)]
    [InlineData(CharacterClass.Viking, "Sword", 15, "你造成 11 physical 伤害.", 2)]
    [InlineData(CharacterClass.Sorcerer, "Magic Missile", 0, "你造成 14 magic 伤害.", 2)]
    [InlineData(CharacterClass.Bishop, "Flask", 10, "你恢复了 6 血量.", 2)]
    [InlineData(CharacterClass.Royal, "Poison Cup", 0, "你造成 15 Poison!", 1)]
    [InlineData(CharacterClass.Nomad, "Long Bow", 0, "你造成 15 physical 伤害.", 2)]
    public void ClassesChangeWhatCardsDo(CharacterClass characterClass, string card, int health, string result, int energyLeft)
    {
        // Eight copies make every hand card this card; health 0 means full health. Each row gives
        // the panel text the class produces and the energy left.
        Meet(characterClass, Copies(card, 8), 20, health, "小鬼弓箭手");
        Wait(1.3f);
        string prefab = Hand[0];
        // Untargeted cards go to the play area and the rest onto the imp archer.
        Play(prefab, PlayerCard(card).untargeted ? PlayArea : Foes[0].obj.transform.position);
        Assert.EndsWith(result, TextOf("Top Panel Text"));
        Assert.Equal(energyLeft, Energy);
    }

    /// <summary>
    /// The deck's library is keyed by the deck name of a card, not by its prefab name.
    /// </summary>
    private static PlayerCard PlayerCard(string name) => Player.GetInstance().deck.library[name];

    [Fact]
    public void AHoodlumHealsEveryThirdCardAndTenCardsInATurnUnlockTheHoodlum()
    {
        // Fourteen copies so that ten can be played in one turn; health starts at 10.
        Meet(CharacterClass.Hoodlum, Copies("Polish Armor", 14), 20, 10, "小鬼弓箭手");
        Wait(1.3f);
        for (int i = 0; i < 10; i++)
        {
            Assert.False(Achievements.Instance().IsUnlocked(CharacterClass.Hoodlum));
            // Polish Armor is played with no wait between cards; energy never runs out over the
            // ten plays.
            Play("PolishArmor", PlayArea, 0);
        }
        Assert.True(Achievements.Instance().IsUnlocked(CharacterClass.Hoodlum));
        // The third, sixth and ninth cards heal, 2 each: 10 + 6 = 16. Ten plays give 8 armor each,
        // 80 in all.
        Assert.Equal(16, Health);
        Assert.Equal(80, Armor);
    }

    [Theory]
    [InlineData(CharacterClass.Sorcerer, "Red Gem", 1, 4)]
    [InlineData(CharacterClass.Bishop, "Health Potion", 2, 3)]
    [InlineData(CharacterClass.Nomad, "Sacrifice", 0, 2)]
    public void BattleFeatsUnlockClasses(CharacterClass unlocked, string card, int cost, int plays)
    {
        // Played as a Crusader, so the class unlocked comes from the feat alone.
        Meet(CharacterClass.Crusader, Copies(card, 8), 20, 0, "小鬼弓箭手");
        Wait(1.3f);
        string prefab = Hand[0];
        for (int i = 0; i < plays; i++)
        {
            Assert.False(Achievements.Instance().IsUnlocked(unlocked));
            // When energy is short the turn is ended first. For example, Health Potion at 2 energy
            // plays at 4 and 2, then after the clock at 4 again.
            if (Energy < cost) EndTurn();
            Play(prefab, PlayArea);
        }
        Wait(0.5f);
        EndTurn();
        // The unlock is checked only after the last turn ends.
        Assert.True(Achievements.Instance().IsUnlocked(unlocked));
    }
}
