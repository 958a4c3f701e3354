/*
 * Hits one target for class-modified damage and can grant energy when the hit kills. The card text
 * is either generated or taken from a template.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerAttack : PlayerAction {
	protected int damage;
	public int energyGainOnKill;
	string description;

	public PlayerAttack(int dmg, DamageType type) : this(dmg, type, null) {}
	
	public PlayerAttack(int dmg, DamageType type, string description) {
		this.damage = dmg;
		this.damageType = type;  
		this.energyGainOnKill = 0;
		this.description = description;
	}
	
	public override string Execute(CreatureCard target) {
		int modifiedDamage = modifyDamageType(this.damage);
		CardManager.Instance.DealDamageToCreature(target, modifiedDamage);
		// Energy is granted only when energyGainOnKill, 0 unless set after construction, is
		// positive and the target ends at 0 health or below.
		if (target.currentHealth <= 0 && this.energyGainOnKill > 0) {
			CardManager.Instance.GainEnergy(this.energyGainOnKill);
		}
		return "你造成 " + modifiedDamage + " " + this.damageType.ToString() + " 伤害.";
	}

	public override string GetDescription() {
		if (this.description == null) {
			string dmgRange = getModifiedDmgRangeDescription(this.damage);
			return "造成 " + dmgRange + " " + this.damageType.ToString() + " 伤害";	
		} else {
			// A custom description goes through formatDescription, so {n} placeholders show
			// class-modified damage.
			return formatDescription(this.description);
		}
	}
}
