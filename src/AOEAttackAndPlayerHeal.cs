/*
 * Damages every creature by one class-modified amount, then heals the player by a class-modified
 * heal. Within one Execute, the damage always lands before the heal.
 */
using System;
using UnityEngine;

[Serializable]
public class AOEAttackAndPlayerHeal : PlayerAction {
	int damage;
	int healAmount;
	
	public AOEAttackAndPlayerHeal(int dmg, DamageType type, int healAmount) {
		this.damage = dmg;
		this.damageType = type;
		this.healAmount = healAmount;
	}

	public override string Execute(CreatureCard target) {
		int modifiedDamage = modifyDamageType(this.damage);
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			CardManager.Instance.DealDamageToCreature(creature, modifiedDamage);
		}
		int modifiedHeal = modifyHeal(this.healAmount);
		CardManager.Instance.HealPlayer(modifiedHeal);
		return "你造成 " + modifiedDamage + " " + this.damageType.ToString() + " 伤害并恢复 " + modifiedHeal + " 血量.";
	}

	public override string GetDescription() {
		string dmgRange = getModifiedDmgRangeDescription(this.damage);
		// The description shows the heal amount before modifyHeal is applied, while Execute heals
		// by the modified amount.
		return "造成 " + dmgRange + " " + this.damageType.ToString() + " 所有敌人伤害并恢复 " + this.healAmount;
	}

}
