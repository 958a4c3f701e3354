/*
 * Damages every creature by an amount that a delegate computes when the card is played, so the
 * value can follow the game state at that moment.
 */
using System;
using UnityEngine;

[Serializable]
public class VariableAOEAttack : PlayerAction {
	
	public delegate int GetDamageAmount();
	GetDamageAmount getDamageAmount;

	public string description;
	public bool classBonusesApply;
	
	public VariableAOEAttack(string description, DamageType type, GetDamageAmount getDamageAmount) {
		this.getDamageAmount = getDamageAmount;
		this.description = description;
		this.damageType = type;
	}

	public override string Execute(CreatureCard target) {
		int damage = this.getDamageAmount();
		// The constructor never sets classBonusesApply, so it stays false and the class bonus
		// applies only when a caller sets it.
		if (this.classBonusesApply) {
			damage = modifyDamageType(damage);
		}
		
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			CardManager.Instance.DealDamageToCreature(creature, damage);
		}
		return "你造成 " + damage + " " + this.damageType.ToString() + " 伤害";
	}

	public override string GetDescription() {
		return formatDescription(this.description);
	}
}
