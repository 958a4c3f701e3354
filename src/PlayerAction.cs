/*
 * Base for every card action. Subclasses implement Execute, which applies the action to a target
 * creature that some actions ignore and returns a log line, and GetDescription for the card text.
 * The shared helpers scale damage, block and heal by the player's class, and formatDescription
 * fills placeholders in description templates with live values.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class PlayerAction {
	public DamageType damageType;

	public abstract string Execute(CreatureCard target);
	public abstract string GetDescription();

	public int modifyDamageType(int originalDamage) {
		// Viking physical damage grows with missing health; with a bonus of 0.5 and half health
		// missing, 10 becomes 10 * 1.25 = 12.5, which Math.Round makes 12 by rounding half to
		// even.
		if (Player.GetInstance().characterClass == CharacterClass.Viking && this.damageType == DamageType.physical) {
			double percentMissingHealth = Player.GetInstance().getPercentMissingHealth();
			double extraDamage = (1 + (GameManager.MaxVikingPhysicalDamageBonus * percentMissingHealth));
			return (int) Math.Round((double) originalDamage * extraDamage);
		} else if (Player.GetInstance().characterClass == CharacterClass.Sorcerer && this.damageType == DamageType.magic) {
			return (int) Math.Round((double) originalDamage * GameManager.SorcererMagicDamageBonus);
		}
		return originalDamage;
	}

	/// <summary>
	/// Same rules as modifyDamageType, but static, with the damage type passed in, for callers
	/// without an action instance.
	/// </summary>
	public static int GetModifiedDamage(int originalDamage, DamageType damageType) {
		if (Player.GetInstance().characterClass == CharacterClass.Viking && damageType == DamageType.physical) {
			double percentMissingHealth = Player.GetInstance().getPercentMissingHealth();
			double extraDamage = (1 + (GameManager.MaxVikingPhysicalDamageBonus * percentMissingHealth));
			return (int) Math.Round((double) originalDamage * extraDamage);
		} else if (Player.GetInstance().characterClass == CharacterClass.Sorcerer && damageType == DamageType.magic) {
			return (int) Math.Round((double) originalDamage * GameManager.SorcererMagicDamageBonus);
		}
		return originalDamage;
	}

	public string getModifiedDmgRangeDescription(int originalDamage) {
		if (Player.GetInstance().characterClass == CharacterClass.Viking && this.damageType == DamageType.physical) {
			// For a Viking dealing physical damage, the text shows the base, the base times 1.75
			// and the current value; a base of 8 gives "8-14 (current: …)".
			return originalDamage + "-" + Math.Round((double) originalDamage * 1.75) + " (current: " + modifyDamageType(originalDamage) + ")";
		} else {
			// Every other case shows the single class-modified number.
			return "" + modifyDamageType(originalDamage);
		}
	}

	public int modifyBlock(int originalBlock) {
		if (Player.GetInstance().characterClass == CharacterClass.Crusader) {
			return (int) Math.Round((double) originalBlock * GameManager.CrusaderBlockBonus);
		}
		return originalBlock;
	}

	public int modifyHeal(int originalHeal) {
		if (Player.GetInstance().characterClass == CharacterClass.Bishop) {
			return (int) Math.Round((double) originalHeal * GameManager.BishopHealBonus);
		}
		return originalHeal;
	}

	/// <summary>
	/// Substitutes {cards} first, then damage, then poison. The damage pattern needs digits
	/// directly inside the braces, so it never matches {cards} or {poison:n}.
	/// </summary>
	protected string formatDescription(string description) {
		// Current number of cards in player's deck
		description = System.Text.RegularExpressions.Regex.Replace(description, @"{cards}", "" + Player.GetInstance().deck.originalCards.Count);

		// Damage
		string pattern = @"\{(\d+)\}";
		// Only the first {n} is parsed, and Regex.Replace then puts that one result in place of
		// every {n} in the text.
		System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(description, pattern);
		if (match.Success) {
			int originalDamage = Int32.Parse(match.Groups[1].Value);
			string displayDamage = getModifiedDmgRangeDescription(originalDamage);
			description = System.Text.RegularExpressions.Regex.Replace(description, pattern, displayDamage);
		}

		// Poison
		string poisonPattern = @"\{poison:(\d+)\}";
		System.Text.RegularExpressions.Match poisonMatch = System.Text.RegularExpressions.Regex.Match(description, poisonPattern);
		if (poisonMatch.Success) {
			// Poison amounts go through Player.modifyPoisonAmount, so {poison:n} shows the figure
			// adjusted for a Royal player.
			int originalAmount = Int32.Parse(poisonMatch.Groups[1].Value);
			string displayAmount = "" + Player.modifyPoisonAmount(originalAmount);
			description = System.Text.RegularExpressions.Regex.Replace(description, poisonPattern, displayAmount);
		}
		return description;
	}
}
