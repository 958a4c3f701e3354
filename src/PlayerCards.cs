/*
 * Builds a catalogue of cards and the player's deck. The constructor fills a library of template
 * cards keyed by name and also lists the unlockable ones in treasureCards. ResetHand or
 * AddClassSpecificCards then build originalCards from Copy() of those templates. Shuffle turns
 * originalCards, minus exhausted and excluded cards, into the draw order in cards, using the rng
 * that GetRandomUnlockableCard also draws from. Several card effects are delegates that read the
 * live Player, its block or the turn counters when the effect is evaluated, not when the library
 * is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class PlayerCards
{
    /// <summary>
    /// Current draw order. Shuffle replaces the whole list each time rather than editing it.
    /// </summary>
    public List<PlayerCard> cards;
    /// <summary>
    /// The full deck. Shuffle and CountNonConsumableCards read it, and so do the Dictionary and
    /// Iron Tome effects, through Player.GetInstance().deck.
    /// </summary>
    public List<PlayerCard> originalCards;
    /// <summary>
    /// Cards in this list are left out of every Shuffle until a Shuffle with firstTime true
    /// replaces it with an empty list. It stays null until that first call.
    /// </summary>
    public List<PlayerCard> exhaustCardsUsedThisFight;
    /// <summary>
    /// Holds the same instances that library holds, and only AddToLibrary with isDiscoverable true
    /// adds to it.
    /// </summary>
    public List<PlayerCard> treasureCards; // Reward cards to be unlocked

    /// <summary>
    /// Template cards keyed by their name. The deck builders store Copy() of an entry, never the
    /// entry itself.
    /// </summary>
    public Dictionary<string, PlayerCard> library;

    /// <summary>
    /// One generator serves both Shuffle and GetRandomUnlockableCard, so their draws come from the
    /// same sequence.
    /// </summary>
    public Random rng;
    private CharacterClass characterClass;

    public PlayerCards()
    {
        // Both collections must exist before LoadLibrary runs, because AddToLibrary writes into
        // library and treasureCards. exhaustCardsUsedThisFight is not created here.
        this.rng = new Random();
        this.cards = new List<PlayerCard>();
        this.treasureCards = new List<PlayerCard>();
        this.library = new Dictionary<string, PlayerCard>();
        this.originalCards = new List<PlayerCard>();
        this.LoadLibrary();
    }

    /// <summary>
    /// Replaces the deck with one Copy() per id, in array order. Duplicate ids give duplicate cards
    /// and an empty array gives an empty deck. An id missing from library throws
    /// KeyNotFoundException partway through, and originalCards keeps the cards added before it.
    /// </summary>
    public void ResetHand(string[] hand)
    {
        originalCards = new List<PlayerCard>();
        foreach (string cardId in hand)
        {
            // The key is the card's display name, as registered by AddToLibrary.
            originalCards.Add(library[cardId].Copy());
        }
    }

    public void AddClassSpecificCards(CharacterClass characterClass)
    {
        // A fresh list, so any earlier deck is discarded rather than extended.
        originalCards = new List<PlayerCard>();
        // All characters get these cards
        originalCards.Add(library["Sword"].Copy());
        originalCards.Add(library["Sword"].Copy());
        originalCards.Add(library["Sword"].Copy());
        originalCards.Add(library["Shield"].Copy());
        originalCards.Add(library["Shield"].Copy());
        originalCards.Add(library["Flask"].Copy());
        // Each listed class adds one signature card, for a seven-card deck. A value with no case
        // adds nothing, so only the six shared cards remain.
        switch (characterClass)
        {
            case CharacterClass.Crusader:
                originalCards.Add(library["Polish Armor"].Copy());
                break;
            case CharacterClass.Viking:
                originalCards.Add(library["Fury Strike"].Copy());
                break;
            case CharacterClass.Sorcerer:
                originalCards.Add(library["Magic Missile"].Copy());
                break;
            case CharacterClass.Bishop:
                originalCards.Add(library["Radiant Light"].Copy());
                break;
            case CharacterClass.Soothsayer:
                originalCards.Add(library["Prophesy"].Copy());
                break;
            case CharacterClass.Hoodlum:
                originalCards.Add(library["Uncanny Skill"].Copy());
                break;
            case CharacterClass.Nomad:
                originalCards.Add(library["Wander"].Copy());
                break;
            case CharacterClass.Royal:
                originalCards.Add(library["Impose Tax"].Copy());
                break;
        }
    }

    /// <summary>
    /// Counts cards that are neither consumable nor exhaust. In a starting Crusader deck, Flask and
    /// Polish Armor are exhaust, leaving 3 Swords plus 2 Shields = 5. A Viking's Fury Strike is not
    /// exhaust, so that deck gives 6.
    /// </summary>
    public int CountNonConsumableCards()
    {
        int count = 0;
        foreach (PlayerCard c in originalCards)
        {
            if (!c.consumable && !c.exhaust)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Builds a new random draw order from the whole deck. Both removal loops use List.Remove,
    /// which drops only the first matching element for each entry, so excluding one of three Swords
    /// leaves two.
    /// </summary>
    public void Shuffle(List<PlayerCard> excludeCards, bool firstTime)
    {
        // Working on a new list keeps originalCards intact while cards are removed.
        List<PlayerCard> cards = new List<PlayerCard>(this.originalCards);
        // The first Shuffle of a fight must pass true. This is the only place the exhaust list is
        // created, and the loop below iterates it.
        if (firstTime)
        {
            this.exhaustCardsUsedThisFight = new List<PlayerCard>();
        }
        foreach (PlayerCard c in this.exhaustCardsUsedThisFight)
        {
            cards.Remove(c);
        }

        // A null or empty excludeCards skips this step.
        if (excludeCards != null && excludeCards.Count > 0)
        {
            foreach (PlayerCard c in excludeCards)
            {
                cards.Remove(c);
            }
        }

        // Each card gets one random key and the list is sorted by those keys. For example, keys 9,
        // 2 and 5 for cards A, B and C yield the order B, C, A.
        this.cards = cards.OrderBy(a => this.rng.Next()).ToList();
    }

    /// <summary>
    /// Returns only the name, which is also the card's library key. Any treasure card can be
    /// picked, including one the deck already holds, because nothing filters the list.
    /// rng.Next(Count) gives an index from 0 to Count - 1.
    /// </summary>
    public string GetRandomUnlockableCard()
    {
        return treasureCards[this.rng.Next(this.treasureCards.Count)].name;
    }

    /// <summary>
    /// Registers each card once, and a repeated name would make the dictionary throw. The three
    /// shared starters and the eight class cards go in with false, so they are never offered as
    /// rewards. Every card from Twig Barrage on is discoverable.
    /// </summary>
    private void LoadLibrary()
    {
        PlayerCard flask = new PlayerCard("Flask", 0, "Flask", null, 2, new PlayerHeal(4));
        // untargeted is set on cards that act on the player or on all enemies. Single-enemy cards
        // such as Sword and Prophesy leave it unset.
        flask.untargeted = true;
        flask.exhaust = true;
        flask.audioClip = "Potion";
        this.AddToLibrary(flask, false);

        PlayerCard shield = new PlayerCard("Shield", 0, "Shield", null, 2, new PlayerDefend(6));
        shield.untargeted = true;
        shield.audioClip = "Shield";
        this.AddToLibrary(shield, false);

        PlayerCard sword = new PlayerCard("Sword", 0, "LongSword", null, 2, new PlayerAttack(8, DamageType.physical));
        sword.audioClip = "Sword";
        this.AddToLibrary(sword, false);

        PlayerCard polishArmor = new PlayerCard("Polish Armor", 0, "PolishArmor", "", 0, new PlayerDefend(8));
        polishArmor.untargeted = true;
        polishArmor.audioClip = "Shield";
        polishArmor.exhaust = true;
        this.AddToLibrary(polishArmor, false);

        // The library key is the name passed to the constructor, "Fury Strike", which
        // AddClassSpecificCards looks up. The variable name plays no part.
        PlayerCard berserkerStrike = new PlayerCard("Fury Strike", 0, "BerserkerStrike", "", 0, new AOEAttack(5, DamageType.physical));
        berserkerStrike.healthCost = 3;
        berserkerStrike.untargeted = true;
        berserkerStrike.audioClip = "Axe";
        this.AddToLibrary(berserkerStrike, false);

        PlayerCard magicMissile = new PlayerCard("Magic Missile", 0, "MagicMissile", "", 2, new PlayerAttack(8, DamageType.magic));
        magicMissile.audioClip = "Fireball";
        this.AddToLibrary(magicMissile, false);

        PlayerCard radiantLight = new PlayerCard("Radiant Light", 0, "RadiantLight", "", 2, new AOEAttackAndPlayerHeal(4, DamageType.magic, 4));
        radiantLight.untargeted = true;
        radiantLight.audioClip = "Fireball";
        this.AddToLibrary(radiantLight, false);

        PlayerCard prophesy = new PlayerCard("Prophesy", 0, "Prophesy", "", 1, new ApplySingleTargetEffect(EffectsLib.EffectByName("Stun", 1)));
        prophesy.audioClip = "Grunt";
        this.AddToLibrary(prophesy, false);

        // Registered under "Uncanny Skill", the key that the Hoodlum case uses.
        PlayerCard sleightHand = new PlayerCard("Uncanny Skill", 0, "SleightOfHand", "", 0, new NextCardCostsAction(0));
        sleightHand.untargeted = true;
        sleightHand.exhaust = true;
        this.AddToLibrary(sleightHand, false);

        PlayerCard wander = new PlayerCard("Wander", 0, "Wander", "", 0, new GainEnergyAction());
        wander.untargeted = true;
        wander.exhaust = true;
        wander.audioClip = "Perk Up";
        this.AddToLibrary(wander, false);

        PlayerCard imposeTax = new PlayerCard("Impose Tax", 0, "ImposeTax", "", 1, new TaxMonstersAction(10));
        imposeTax.untargeted = true;
        imposeTax.audioClip = "Small Coins";
        imposeTax.exhaust = true;
        this.AddToLibrary(imposeTax, false);

        /* TREASURE CARDS THAT CAN BE UNLOCKED */
        PlayerCard twigBarrage = new PlayerCard("Twig Barrage", 60, "TwigBarrage", "_TwigBarrage", 2, new NumCardAttack(3, DamageType.physical));
        twigBarrage.audioClip = "Wood";
        this.AddToLibrary(twigBarrage, true);

        PlayerCard fireball = new PlayerCard("Fireball", 35, "Fireball", "_Fireball", 3, new AOEAttack(10, DamageType.magic));
        fireball.untargeted = true;
        fireball.audioClip = "Fireball";
        this.AddToLibrary(fireball, true);

        PlayerCard redGem = new PlayerCard("Red Gem", 25, "RedGem", "_RedGem", 1, new AOEAttack(3, DamageType.magic));
        redGem.untargeted = true;
        redGem.audioClip = "Fireball";
        this.AddToLibrary(redGem, true);

        PlayerCard healthPotion = new PlayerCard("Health Potion", 15, "HealthPotion", "_HealthPotion", 2, new PlayerHeal(20));
        healthPotion.untargeted = true;
        healthPotion.consumable = true;
        healthPotion.audioClip = "Potion";
        this.AddToLibrary(healthPotion, true);

        PlayerCard canteen = new PlayerCard("Canteen", 25, "Flask2", "_Canteen", 3, new PlayerHeal(8));
        canteen.untargeted = true;
        canteen.exhaust = true;
        canteen.audioClip = "Potion";
        this.AddToLibrary(canteen, true);

        PlayerCard littleShield = new PlayerCard("Buckler", 25, "Buckler", "_Buckler", 1, new PlayerDefend(3));
        littleShield.untargeted = true;
        littleShield.audioClip = "Shield";
        this.AddToLibrary(littleShield, true);

        PlayerCard towerShield = new PlayerCard("Tower Shield", 20, "SquareShield", "_TowerShield", 3, new PlayerDefend(12));
        towerShield.untargeted = true;
        towerShield.audioClip = "Shield";
        this.AddToLibrary(towerShield, true);

        // The object initializer sets the same fields that the other cards set one by one.
        PlayerCard blockPotion = new PlayerCard("Block Potion", 25, "BlockPotion", "_BlockPotion", 2, new PlayerDefend(25))
        {
            healthCost = 5,
            untargeted = true,
            consumable = true,
            audioClip = "Potion"
        };
        this.AddToLibrary(blockPotion, true);

        PlayerCard dagger = new PlayerCard("Dagger", 20, "Dagger", "_Dagger", 1, new PlayerAttack(4, DamageType.physical));
        dagger.audioClip = "Sword";
        this.AddToLibrary(dagger, true);

        PlayerCard longbow = new PlayerCard("Long Bow", 15, "LongBow", "_Longbow", 3, new PlayerAttack(15, DamageType.physical));
        longbow.audioClip = "Bow";
        longbow.isBow = true;
        this.AddToLibrary(longbow, true);

        // Wound is never passed to AddToLibrary, so it is in neither library nor treasureCards. It
        // is reachable only as Spooky Sword's leavesBehindCard, and that template refers to this
        // one instance.
        PlayerCard woundCard = new PlayerCard("Wound", 0, "BlackHole", null, 0, null);
        woundCard.audioClip = "Prick";
        woundCard.healthCost = 5;
        woundCard.untargeted = true;
        woundCard.consumable = true;
        woundCard.description = "一道伤口";
        PlayerCard greatsword = new PlayerCard("Spooky Sword", 30, "GhostlyGreatsword", "_SpookySword", 3, new PlayerAttack(18, DamageType.physical));
        greatsword.audioClip = "Sword";
        greatsword.leavesBehindCard = woundCard;
        this.AddToLibrary(greatsword, true);

        // The delegate runs when the effect is evaluated. It saves the player's block, sets block
        // to zero, refreshes the defense text, then returns the saved value. With 12 block the
        // attack is worth 12 and block ends at 0. Saving before zeroing is what keeps the value.
        PlayerCard cleave = new PlayerCard("Cleave", 30, "Cleave", "_Cleave", 3, new VariableAOEAttack("用你所有的格挡对所有敌人造成同等伤害", DamageType.physical, delegate ()
        {
            int numToReturn = Player.GetInstance().defense;
            Player.GetInstance().defense = 0;
            CardManager.Instance.UpdateDefenseText();
            return numToReturn;
        }));
        cleave.audioClip = "Axe";
        cleave.untargeted = true;
        cleave.exhaust = true;
        this.AddToLibrary(cleave, true);

        PlayerCard headbutt = new PlayerCard("Headbutt", 40, "Headbutt", "_Headbutt", 3, new VariablePlayerAttack("造成的伤害等于你的血量", DamageType.physical, delegate ()
        {
            // Reads health at evaluation, so 30 health means 30 damage. The card's healthCost of 5
            // is a separate field on the card.
            return Player.GetInstance().health;
        }));
        headbutt.healthCost = 5;
        headbutt.audioClip = "Grunt";
        this.AddToLibrary(headbutt, true);

        // Supplies the player's current block as the defend amount, for example 7 when the player
        // has 7 block.
        PlayerCard metallicize = new PlayerCard("Metallicize", 30, "Metallicize", "oryx_16bit_fantasy_items_100", 3, new VariablePlayerDefend("当前格挡翻倍", delegate ()
        {
            return Player.GetInstance().defense;
        }));
        metallicize.untargeted = true;
        metallicize.audioClip = "Shield";
        this.AddToLibrary(metallicize, true);

        PlayerCard poisonPotion = new PlayerCard("Poison Cup", 35, "PoisonFlask", "oryx_16bit_fantasy_items_10", 3, new ApplySingleTargetEffect(EffectsLib.EffectByName("Poison", 10)));
        poisonPotion.audioClip = "Throw Potion";
        this.AddToLibrary(poisonPotion, true);

        // PlayerMultiAction takes an ordered array. Here the attack comes before the poison.
        PlayerCard poisonDagger = new PlayerCard("Poison Dagger", 25, "PoisonDagger", "dagger_dipped_in_poison", 1, new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerAttack(3, DamageType.physical),
                new ApplySingleTargetEffect(EffectsLib.EffectByName("Poison", 3))
            }));
        poisonDagger.audioClip = "Sword";
        this.AddToLibrary(poisonDagger, true);

        PlayerCard morningstar = new PlayerCard("Morningstar", 35, "Morningstar", "oryx_16bit_fantasy_items_159", 3, new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerAttack(10, DamageType.physical),
                new ApplySingleTargetEffect(EffectsLib.EffectByName("Weak", 2))
            }));
        morningstar.audioClip = "Club";
        this.AddToLibrary(morningstar, true);

        PlayerCard weakRing = new PlayerCard("Ring of Fear", 70, "WeakRing", "_WeakRing", 1, new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerAttack(2, DamageType.magic),
                new ApplySingleTargetEffect(EffectsLib.EffectByName("Weak", 1))
            }));
        weakRing.audioClip = "Summon";
        this.AddToLibrary(weakRing, true);

        PlayerCard frostbowCard = new PlayerCard("Ice Bow", 20, "IceBow", "_IceBow", 3, new PlayerAttack(15, DamageType.magic));
        frostbowCard.audioClip = "Ice Magic";
        frostbowCard.isBow = true;
        this.AddToLibrary(frostbowCard, true);

        PlayerCard replay = new PlayerCard("Gambling Ring", 50, "Gamble", "_GambleDice", 0, new ReshuffleDeckAction());
        replay.untargeted = true;
        replay.exhaust = true;
        replay.audioClip = "Shuffle";
        this.AddToLibrary(replay, true);

        PlayerCard crossbowCard = new PlayerCard("Crossbow", 45, "Crossbow", "_Crossbow", 2, new VariablePlayerAttack("造成物理伤害等于你当前格挡", DamageType.physical, delegate ()
        {
            return Player.GetInstance().defense;
        }));
        crossbowCard.isBow = true;
        crossbowCard.audioClip = "Crossbow";
        this.AddToLibrary(crossbowCard, true);

        PlayerCard vampiricBlade = new PlayerCard("Bloodlust", 55, "VampiricBlade", "_Vampiric", 3, new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerAttack(10, DamageType.physical),
                new PlayerHeal(4)
            }));
        vampiricBlade.audioClip = "Vampiric";
        this.AddToLibrary(vampiricBlade, true);

        PlayerCard dictionary = new PlayerCard("Dictionary", 35, "DictionaryBash", "_Dictionary", 3, new VariablePlayerAttack("造成 {1} 点伤害基于你的手牌 ({cards})", DamageType.physical, delegate ()
        {
            // Counts the deck reached through Player.GetInstance(), not this object's
            // originalCards, so a 12-card player deck gives 12.
            return Player.GetInstance().deck.originalCards.Count;
        }));
        dictionary.audioClip = "Thud";
        this.AddToLibrary(dictionary, true);

        PlayerCard torch = new PlayerCard("Torch", 55, "Torch", "_Torch", 1, new ApplySingleTargetEffect(EffectsLib.EffectByName("Burning", 1)));
        torch.audioClip = "Magic Fire";
        this.AddToLibrary(torch, true);

        PlayerCard burningHeart = new PlayerCard("Burning Heart", 80, "BrokenHeart", "_BrokenHeart", 0, new ApplyAOEEffect(EffectsLib.EffectByName("Burning", 1)));
        burningHeart.healthCost = 5;
        burningHeart.exhaust = true;
        burningHeart.audioClip = "";
        burningHeart.untargeted = true;
        this.AddToLibrary(burningHeart, true);

        // The action is built first so classBonusesApply can be set on it. The value is the
        // modified per-energy damage times the energy left. If the modifier leaves 7 and 3 energy
        // remain, the result is 21.
        VariablePlayerAttack grapple = new VariablePlayerAttack("花费所有能量造成 {7} 每点能量伤害", DamageType.physical, delegate ()
        {
            return PlayerAction.GetModifiedDamage(7, DamageType.physical) * Player.GetInstance().getEnergyLeft();
        });
        grapple.classBonusesApply = true;
        PlayerCard grappleCard = new PlayerCard("Grapple", 40, "Grapple", "_Grapple", 0, grapple);
        grappleCard.usesAllEnergy = true;
        grappleCard.audioClip = "Bar Fight";
        grappleCard.exhaust = true;
        this.AddToLibrary(grappleCard, true);

        // Same pattern at 3 per energy against all enemies: 4 energy left gives 12 when the base
        // stays unmodified.
        VariableAOEAttack manaSurge = new VariableAOEAttack("花费所有能量造成 {3} 每点能量伤害", DamageType.magic, delegate ()
        {
            return PlayerAction.GetModifiedDamage(3, DamageType.magic) * Player.GetInstance().getEnergyLeft();
        });
        manaSurge.classBonusesApply = true;
        PlayerCard manaSurgeCard = new PlayerCard("Psychic Blast", 50, "ManaSurge", "_ManaSurge", 0, manaSurge);
        manaSurgeCard.usesAllEnergy = true;
        manaSurgeCard.audioClip = "Electric Magic";
        manaSurgeCard.untargeted = true;
        manaSurgeCard.exhaust = true;
        this.AddToLibrary(manaSurgeCard, true);

        // overrideDescription gives one text for the two combined effects.
        PlayerMultiAction aoePoisonWeak = new PlayerMultiAction(
            new PlayerAction[] {
                new ApplyAOEEffect(EffectsLib.EffectByName("Poison", 3)),
                new ApplyAOEEffect(EffectsLib.EffectByName("Weak", 1))
            });
        aoePoisonWeak.overrideDescription = "造成{poison:3} 毒伤和1点虚弱对所有敌人";
        PlayerCard contagionCard = new PlayerCard("Contagion", 50, "Contagion", "_Contagion", 3, aoePoisonWeak);
        contagionCard.untargeted = true;
        contagionCard.audioClip = "Vampiric";
        contagionCard.exhaust = true;
        this.AddToLibrary(contagionCard, true);

        // Mixes a single-target stun with an attack on all enemies. Unlike the all-enemy cards,
        // this card is not marked untargeted.
        PlayerMultiAction aoeStunFire = new PlayerMultiAction(
            new PlayerAction[] {
                new ApplySingleTargetEffect(EffectsLib.EffectByName("Stun", 1)),
                new AOEAttack(10, DamageType.magic)
            });
        aoeStunFire.overrideDescription = "晕眩一个单体目标，造成 {10} 魔法伤害对所有敌人";
        PlayerCard frostScrollCard = new PlayerCard("Frost Scroll", 45, "TatteredPaper", "_TatteredPaper2", 2, aoeStunFire);
        frostScrollCard.consumable = true;
        frostScrollCard.audioClip = "Avalanche";
        this.AddToLibrary(frostScrollCard, true);

        PlayerCard atlasCleave = new PlayerCard("Atlas' Blade", 65, "AtlasCleaver", "_AtlasCleaver", 5, new PlayerAttack(40, DamageType.physical));
        atlasCleave.exhaust = true;
        atlasCleave.audioClip = "AtlasCleaver";
        this.AddToLibrary(atlasCleave, true);

        PlayerMultiAction aoeStunPoison = new PlayerMultiAction(
            new PlayerAction[] {
                new ApplyAOEEffect(EffectsLib.EffectByName("Stun", 1)),
                new ApplyAOEEffect(EffectsLib.EffectByName("Poison", 6))
            });
        aoeStunPoison.overrideDescription = "造成1点晕眩和 {poison:6} 毒伤对所有敌人";
        PlayerCard redMushroom = new PlayerCard("Red Mushroom", 12, "Red Mushroom", "_RedMushroom", 3, aoeStunPoison);
        redMushroom.untargeted = true;
        redMushroom.consumable = true;
        redMushroom.audioClip = "Mushroom";
        this.AddToLibrary(redMushroom, true);

        PlayerCard iceMace = new PlayerCard("Ice Mace", 35, "IceMace", "_IceMace", 2, new PlayerAttack(25, DamageType.magic));
        iceMace.consumable = true;
        iceMace.audioClip = "IceMace";
        this.AddToLibrary(iceMace, true);

        PlayerCard helmOfWit = new PlayerCard("Helm of Wit", 30, "HelmOfWit", "_HelmOfWit", 2, new VariablePlayerDefend("本回合每使用一张牌获得4格挡", delegate ()
        {
            // Subtracts one from the cards-played counter. With a counter of 4 this gives 4 × 3 =
            // 12 block.
            return 4 * (CardTracker.Instance().cardsPlayedThisTurn - 1);
        }));
        helmOfWit.audioClip = "MagicHelm";
        helmOfWit.untargeted = true;
        this.AddToLibrary(helmOfWit, true);

        PlayerCard tomeOfIron = new PlayerCard("Iron Tome", 25, "TomeOfIron", "_TomeOfIron", 3, new VariablePlayerDefend("每张手牌获得1格挡 ({cards})", delegate ()
        {
            // Same deck count as Dictionary, used here as block instead of damage.
            return Player.GetInstance().deck.originalCards.Count;
        }));
        tomeOfIron.audioClip = "MagicTome";
        tomeOfIron.untargeted = true;
        this.AddToLibrary(tomeOfIron, true);

        PlayerMultiAction attackDefend = new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerAttack(8, DamageType.magic),
                new PlayerDefend(8)
            });
        PlayerCard redShield = new PlayerCard("Fire Shield", 40, "RedShield", "_RedShield", 3, attackDefend);
        redShield.audioClip = "FiryShield";
        this.AddToLibrary(redShield, true);

        // GainEnergyAction takes an amount of 3 here, while Wander uses the parameterless form.
        PlayerCard sacrifice = new PlayerCard("Sacrifice", 60, "RedEyedSkull", "_RedEyedSkull", 0, new GainEnergyAction(3));
        sacrifice.untargeted = true;
        sacrifice.healthCost = 5;
        sacrifice.exhaust = true;
        sacrifice.audioClip = "Skull";
        this.AddToLibrary(sacrifice, true);

        PlayerCard antiMagicCharm = new PlayerCard("Dispel Magic", 50, "AntiMagicCharm", "_AntiMagicCharm", 2, new ConsumeEffects());
        antiMagicCharm.untargeted = true;
        antiMagicCharm.exhaust = true;
        antiMagicCharm.audioClip = "AntiMagic";
        this.AddToLibrary(antiMagicCharm, true);

        PlayerCard plagueAmulet = new PlayerCard("Plague Amulet", 30, "PlagueAmulet", "_PlagueAmulet", 2, new MultiplyEffect("Poison", 2));
        plagueAmulet.untargeted = true;
        plagueAmulet.audioClip = "AntiMagic";
        this.AddToLibrary(plagueAmulet, true);

        PlayerCard nightfall = new PlayerCard("Nightfall", 35, "NightfallCloak", "_NightfallCloak", 2, new PlayerMultiAction(
            new PlayerAction[] {
                new PlayerDefend(6),
                new ApplySingleTargetEffect(EffectsLib.EffectByName("Poison", 3))
            }));
        nightfall.audioClip = "NightfallCloak";
        this.AddToLibrary(nightfall, true);

        PlayerCard horcrux = new PlayerCard("Horcrux", 75, "Horcrux", "_Horcrux", 2, new GrowingWeapon(5, 5, DamageType.magic));
        horcrux.healthCost = 2;
        horcrux.exhaust = true;
        horcrux.audioClip = "Horcrux";
        this.AddToLibrary(horcrux, true);

        // The description is passed straight to PlayerAttack, and energyGainOnKill is set on the
        // action, not on the card.
        PlayerAttack dragonsRageAction = new PlayerAttack(6, DamageType.physical, "造成 {6} 物理伤害. 杀死敌人时返还2点能量");
        dragonsRageAction.energyGainOnKill = 2;
        PlayerCard dragonsRage = new PlayerCard("Dragon's Rage", 45, "DragonsRage", "_DragonsRage", 2, dragonsRageAction);
        dragonsRage.audioClip = "DragonsRage";
        this.AddToLibrary(dragonsRage, true);
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated name, so every card name must be
    /// unique. A discoverable card goes into both collections as the same object.
    /// </summary>
    private void AddToLibrary(PlayerCard p, bool isDiscoverable)
    {
        this.library.Add(p.name, p);
        if (isDiscoverable)
        {
            this.treasureCards.Add(p);
        }
    }
}
