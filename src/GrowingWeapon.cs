/*
 * Hits one target for its stored damage, with no class bonus. If the hit leaves the target at 0
 * health or below, it raises the damage of each GrowingWeapon in the deck's original cards whose
 * damage equals this one's.
 */
using System;
using UnityEngine;

[Serializable]
public class GrowingWeapon : PlayerAction {
	public int damage;
	public int damageIncrease;

	public GrowingWeapon(int startingDmg, int damageIncrease, DamageType type) {
		this.damage = startingDmg;
		this.damageIncrease = damageIncrease;
		this.damageType = type;
	}

	public override string Execute(CreatureCard target) { 
		int damageDealt = this.damage;
		CardManager.Instance.DealDamageToCreature(target, this.damage);
		if (target.currentHealth <= 0) {
			foreach (PlayerCard card in Player.GetInstance().deck.originalCards) {
				if (card.action is GrowingWeapon) {
					GrowingWeapon weapon = (GrowingWeapon) card.action;
					// Matching is by equal damage value, so this instance grows too when it is in
					// the deck. damageDealt keeps the pre-growth number for the log line.
					if (weapon.damage == this.damage) {
						weapon.damage += this.damageIncrease;
					}
				}
			}
		}
		return "你造成 " + damageDealt + " 伤害.";
	}

	public override string GetDescription() {
		return "造成" + this.damage + " " + this.damageType + " 伤害. 永久获得 +" + this.damageIncrease + " 伤害当它杀死敌人";
	}

	public GrowingWeapon Copy() {
		return new GrowingWeapon(this.damage, this.damageIncrease, this.damageType);
	}
}
