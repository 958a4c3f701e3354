/*
 * Adds a block amount computed by a delegate at play time to the player's defense, with no
 * Crusader bonus, and builds its card text from a template.
 */
using System;
using UnityEngine;

[Serializable]
public class VariablePlayerDefend : PlayerAction {
	public delegate int GetAmount();
	GetAmount getAmount;

	string description;
	
	public VariablePlayerDefend(string description, GetAmount getAmount) {
		this.getAmount = getAmount;
		this.description = description;
	}

	public override string Execute(CreatureCard target) {
		int amount = this.getAmount();
		CardManager.Instance.IncreaseDefense(amount);
		return "你获得了 " + amount + " 格挡.";
	}

	public override string GetDescription() {
		return formatDescription(this.description);
	}
}
