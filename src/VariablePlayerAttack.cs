/*
 * Hits one target for an amount that a delegate computes when the card is played, and builds its
 * card text from a template.
 */
using System;
using UnityEngine;

[Serializable]
public class VariablePlayerAttack : PlayerAction {

	public delegate int GetDamageAmount();
	GetDamageAmount getDamageAmount;
	
	public string description;
	public bool classBonusesApply;

	public VariablePlayerAttack(string description, DamageType type, GetDamageAmount getDamageAmount) {
		this.getDamageAmount = getDamageAmount;
		this.description = description;
		this.damageType = type;  
		this.classBonusesApply = false;
	}

	public override string Execute(CreatureCard target) {
		int damage = this.getDamageAmount();
		// classBonusesApply starts false, so the delegate's raw result is dealt unless a caller
		// enables the class bonus.
		if (this.classBonusesApply) {
			damage = modifyDamageType(damage);
		}

		CardManager.Instance.DealDamageToCreature(target, damage);
		return "你造成 " + damage + " " + this.damageType.ToString() + " 伤害.";
	}

	public override string GetDescription() {
		return formatDescription(this.description);
	}
}
