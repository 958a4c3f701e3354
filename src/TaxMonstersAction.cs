/*
 * Asks the card manager to take a fixed amount of gold per monster and reports the total that call
 * returns.
 */
using System;
using UnityEngine;

[Serializable]
public class TaxMonstersAction : PlayerAction {
	int amount;
	
	public TaxMonstersAction(int amount) {
		this.amount = amount;
	}

	public override string Execute(CreatureCard target) { 
		int totalGold = CardManager.Instance.TaxMonsters(this.amount);
		return "你获得了 " + totalGold + " 金币.";
	}

	public override string GetDescription() {
		return "获得 " + this.amount + " 金币从每个活跃怪物";
	}

}
