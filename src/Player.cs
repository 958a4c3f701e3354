/*
 * Holds the player's stats, deck and buffs as one static instance, created on first use through
 * GetInstance. ResetInstance starts a new run in a fixed order: drop the instance, copy class and
 * avatar from GameManager, apply class starting stats, reset the Tracker, then add class cards.
 * Leveling compares experience against a threshold of four times the level, and LevelUp also
 * refreshes the level and character controllers.
 */
using UnityEngine;
using System;

[Serializable]
public class Player
{
		private static Player instance = null; // The single instance

		public int health;
		public int maxHealth; 
		public int maxEnergy;
		public int level;
		public int favor;
		public int defense;
		public PlayerCards deck;
		public BuffManager buffs;
		public int experience;
		public int experienceUntilNextLevel;
		public int gold;
		public int nextRemoveCardCost;
		public CharacterClass characterClass;

		public int characterAvatar;
		public int score;
		public bool didWin;

		public int HealthPerLevel;
		[NonSerialized()] public GameObject obj;
	
		public Player ()
		{
			this.health = 20;
			this.HealthPerLevel = 3;	// hack to fix characters that don't have this parameter set
			this.maxHealth = 20;
			this.maxEnergy = 4;
			this.level = 1;
			this.favor = 0;
			this.defense = 0;
			this.deck = new PlayerCards();
			this.buffs = new BuffManager();
			this.obj = null;
			this.experience = 0;
			// Runs after level is set to 1, giving a first threshold of 4 experience.
			this.calcXpTilNextLevel();
			this.gold = 0;
			this.nextRemoveCardCost = 50;
			this.score = 0;
			this.didWin = false;
		}

		public static Player GetInstance() {
        if (instance == null)
            instance = new Player(); 
        return instance; 
    }

    	public static bool isInitialized() {
    		return instance != null;
    	}

		public static void ResetInstance() {
			SetInstance(null);
			// Every GetInstance call in this method returns the fresh player created by the first
			// call after SetInstance(null).
			GetInstance().characterClass = GameManager.characterClass;
			GetInstance().characterAvatar = GameManager.characterAvatar;
			// characterClass must be assigned before this call, because the switch reads it.
			GetInstance().setClassSpecificStartingStats();
			Tracker.ResetInstance();
			GetInstance().deck.AddClassSpecificCards(GameManager.characterClass);
		}

		public static void SetInstance(Player p) {
			instance = p;
		}

		public static void ClearInstance() {
			// Unlike ResetInstance, this leaves constructor defaults: no class stats, no tracker
			// reset and no class cards.
			instance = new Player();
		}

		public void ResetHand(string[] hand) {
			this.deck.ResetHand(hand);
		}

		void setClassSpecificStartingStats() {
			// A class not listed here keeps the constructor defaults of 20 health, 3 health per
			// level and 4 energy.
			switch (this.characterClass) {
				case CharacterClass.Crusader:
					this.health = 25;
					this.HealthPerLevel = 3;
					this.maxHealth = 25;
					break;
				case CharacterClass.Viking:
					this.health = 30;
					this.HealthPerLevel = 4;
					this.maxHealth = 30;
					break;
				case CharacterClass.Sorcerer:
					this.health = 20;
					this.HealthPerLevel = 3;
					this.maxHealth = 20;
					break;
				case CharacterClass.Bishop:
					this.health = 25;
					this.HealthPerLevel = 2;
					this.maxHealth = 25;
					break;
				case CharacterClass.Soothsayer:
					this.health = 25;
					this.HealthPerLevel = 3;
					this.maxHealth = 25;
					this.maxEnergy = 5;
					break;
				case CharacterClass.Hoodlum:
					this.health = 25;
					this.HealthPerLevel = 2;
					this.maxHealth = 25;
					break;
				case CharacterClass.Nomad:
					this.health = 25;
					this.HealthPerLevel = 3;
					this.maxHealth = 25;
					this.gold = 20;
					break;
				case CharacterClass.Royal:
					this.health = 20;
					this.HealthPerLevel = 3;
					this.maxHealth = 20;
					this.gold = 20;
					break;
			}
		}
	
		private void calcXpTilNextLevel() {
			this.experienceUntilNextLevel = this.level * 4;
		}

		public void CheckLevelUp() {
			if (this.experienceUntilNextLevel > 0 && this.experience >= this.experienceUntilNextLevel) {
				LevelUp();
			}
		}

		public void LevelUp() {
			this.level++;
			// Leftover experience carries over: at level 2 with 11 experience, 8 is spent, leaving
			// level 3 with 3 experience and a new threshold of 12.
			this.experience -= this.experienceUntilNextLevel;
			this.calcXpTilNextLevel();
			this.maxHealth += this.HealthPerLevel;
			// Heals twice the per-level gain, capped at the new max; at 10 of 25 health with 3 per
			// level, max becomes 28 and health becomes 16.
			this.health += 2 * this.HealthPerLevel;
			if (this.health > this.maxHealth) {
				this.health = this.maxHealth;
			}
			// Levels 3, 6, 9 and so on add one max energy and tell the dialog to show cards.
			bool showCards = (this.level % 3 == 0);
			if (showCards) {
				this.maxEnergy++;
			}

			LevelController.Instance.Refresh();
			PlayerCharacterController.Instance.ShowLevelUpDialog(showCards);

			// In case we got multiple levels (leveling up many levels from the same fight)
			if (this.experience > 0) {
				// CheckLevelUp tests the new threshold again, so another level is gained only
				// while leftover experience still meets it.
				this.CheckLevelUp();
			}
		}

		public string getAvatarFilename() {
			// Built from the singleton's class name and avatar number, so a Viking with avatar 2
			// gives "Viking-2".
			return Player.GetInstance().characterClass.ToString() + "-" + Player.GetInstance().characterAvatar;
		}

		public double getPercentMissingHealth() {
			double health = (double) this.health;
			double maxHealth = (double) this.maxHealth;
			double missingHealth = maxHealth - health;
			// Ranges from 0 at full health to 1 at zero health; 15 of 20 health gives 0.25.
			return missingHealth / maxHealth;
		}

		public static int modifyPoisonAmount(int effectMagnitude) {
			if (GameManager.characterClass == CharacterClass.Royal) {
				// Reads the class chosen in GameManager, not this player's field; with a bonus of
				// 1.5, a magnitude of 5 gives 7.5, which rounds half-to-even to 8.
				return (int) Math.Round((double) effectMagnitude * GameManager.RoyalPoisonBonus);
			}
			return effectMagnitude;
		}

		public int getEnergyLeft() {
			// Outside battle, or before a CardManager exists, the full max energy is reported.
			if (CardManager.Instance == null || CardManager.Instance.BattleMode == false) {
				return this.maxEnergy;
			}
			return CardManager.Instance.EnergyLeft;
		}
}
