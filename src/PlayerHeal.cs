/*
 * Heals the player by the class-modified amount. The description shows that same modified number,
 * so a Bishop sees the boosted value.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerHeal : PlayerAction {
	int amount;
	
	public PlayerHeal(int amount) {
		this.amount = amount;
	}

	public override string Execute(CreatureCard target) {
		int modifiedHeal = modifyHeal(this.amount);
		CardManager.Instance.HealPlayer(modifiedHeal);
		return "你恢复了 " + modifiedHeal + " 血量.";
	}

	public override string GetDescription() {
		int modifiedHeal = modifyHeal(this.amount);
		return "恢复 " + modifiedHeal + " 血量";
	}

}
