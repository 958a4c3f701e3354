/*
 * Strips all effects from every creature and deals a fixed amount of magic damage for each effect
 * removed. The log line reports the largest total dealt to any single creature.
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumeEffects : PlayerAction {
	const int DamagePerEffectConsumed = 7;

	public ConsumeEffects() {
		this.damageType = DamageType.magic;
	}

	public override string Execute(CreatureCard target) {
		int highestDamage = 0;
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			int creatureDamage = 0;
			// The loop ends only once RemoveEffect shrinks currentEffects; with three effects and
			// no class bonus, creatureDamage is 3 * 7 = 21.
			while (creature.currentEffects.Count > 0) {
				Effect effect = creature.currentEffects[0];
				creature.RemoveEffect(effect);
				creatureDamage += modifyDamageType(DamagePerEffectConsumed);
			}
			if (creatureDamage > highestDamage) {
				highestDamage = creatureDamage;
			}
			// A creature that had no effects gets neither the animation nor a damage call.
			if (creatureDamage > 0) {
				CardManager.Instance.PlayAnimation("DispelMagic", creature);
				CardManager.Instance.DealDamageToCreature(creature, creatureDamage);
			}
		}
		return "你造成 " + highestDamage + " " + this.damageType.ToString() + " 伤害!";
	}

	public override string GetDescription() {
		string dmgRange = getModifiedDmgRangeDescription(ConsumeEffects.DamagePerEffectConsumed);
		return "消耗所有对所有敌人的影响, 造成 " + dmgRange + " 伤害";
	}

}
