/*
 * Deals one fixed amount of damage to every creature in the card manager's list. The class bonus
 * is worked out once before the loop, so each creature takes the same modified amount.
 */
using System;
using UnityEngine;

[Serializable]
public class AOEAttack : PlayerAction {
	int damage;
	
	public AOEAttack(int dmg, DamageType type) {
		this.damage = dmg;
		this.damageType = type;
	}

	public override string Execute(CreatureCard target) {
		int modifiedDamage = modifyDamageType(this.damage);
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			CardManager.Instance.DealDamageToCreature(creature, modifiedDamage);
		}
		return "你造成 " + modifiedDamage + " " + this.damageType.ToString() + " 伤害";
	}

	public override string GetDescription() {
		string dmgRange = getModifiedDmgRangeDescription(this.damage);
		return "造成 " + dmgRange + " " + this.damageType.ToString() + " 所有敌人伤害";
	}

}
