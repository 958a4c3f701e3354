/*
 * Passes a fixed cost to the card manager for the next card played and ignores the target; Execute
 * and the description return the same sentence.
 */
using System;
using UnityEngine;

[Serializable]
public class NextCardCostsAction : PlayerAction {
	private int nextCardCost;

	public NextCardCostsAction(int n) {
		this.nextCardCost = n;
	}

	public override string Execute(CreatureCard target) { 
		CardManager.Instance.SetNextCardCost(nextCardCost);
		return "The next card you play will cost " + this.nextCardCost + " energy";
	}

	public override string GetDescription() {
		return "The next card you play will cost " + this.nextCardCost + " energy";
	}

}
