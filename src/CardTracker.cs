/*
 * Counts cards played per turn, per combat and in total in one shared instance, and unlocks
 * character classes when a count reaches its threshold. StartCombat and StartTurn reset the
 * counters, PlayCard raises them and checks each threshold, and EndTurn checks leftover energy.
 * EndCombat reuses EndTurn, so the energy check also runs when a combat ends.
 */
using UnityEngine;

public class CardTracker {
    private static CardTracker instance = null;

    public int totalCardsPlayed;
    public int cardsPlayedThisTurn;

    int magicCardsPlayedThisTurn;
    int healthPotionsPlayedThisCombat;

    public CardTracker() {
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object afterwards, so every
    /// caller shares one set of counters.
    /// </summary>
    public static CardTracker Instance() {
        if(instance == null) {
            instance = new CardTracker();
        }

        return instance;
    }

    public void StartTurn() {
        cardsPlayedThisTurn = 0;
        magicCardsPlayedThisTurn = 0;
    }

    public void EndTurn() {
        if(CardManager.Instance.EnergyLeft >= 10) {
            Achievements.Instance().DoUnlock(CharacterClass.Nomad);
        }
    }

    /// <summary>
    /// Resets the turn counters and the potion count; totalCardsPlayed is not reset here, so the
    /// Hoodlum heal cadence carries across combats.
    /// </summary>
    public void StartCombat() {
        StartTurn();
        healthPotionsPlayedThisCombat = 0; 
    }

    public void EndCombat() {
        EndTurn();
    }

    public void PlayCard(PlayerCard card) {
        totalCardsPlayed++;
        cardsPlayedThisTurn++;

        // Equality rather than >= makes the unlock fire once per turn, on exactly the tenth card;
        // StartTurn zeroing the count lets it fire again on a later turn.
        if (cardsPlayedThisTurn == 10) {
            Achievements.Instance().DoUnlock(CharacterClass.Hoodlum);
        }

        if (card.action != null && card.action.damageType == DamageType.magic) {
            Debug.Log("Magic card played!");
            magicCardsPlayedThisTurn++;

            if (magicCardsPlayedThisTurn == 4) {
                Achievements.Instance().DoUnlock(CharacterClass.Sorcerer);
            }
        }

        // The match is on the exact card name, so only cards named exactly this count toward the
        // per-combat potion total.
        if (card.name.Equals("Health Potion")) {
            healthPotionsPlayedThisCombat++;

            if (healthPotionsPlayedThisCombat == 3) {
                Achievements.Instance().DoUnlock(CharacterClass.Bishop);
            }
        }

        // Heals on every multiple of HoodlumCardsPlayedPerHeal in the running total: if that value
        // were 5, the 5th, 10th and 15th cards played heal.
        if (Player.GetInstance().characterClass == CharacterClass.Hoodlum && totalCardsPlayed % GameManager.HoodlumCardsPlayedPerHeal == 0) {
            CardManager.Instance.HealPlayer(GameManager.HoodlumCardsPlayedHealAmount);
        }
    }
}
