/*
 * Adds class-modified block to the player's defense. The description shows the same modified
 * value, so a Crusader's card lists the boosted number.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerDefend : PlayerAction {
	int amount;
	
	public PlayerDefend(int amount) {
		this.amount = amount;
	}

	public override string Execute(CreatureCard target) {
		int modifiedBlock = modifyBlock(this.amount);
		CardManager.Instance.IncreaseDefense(modifiedBlock);
		return "你获得 " + modifiedBlock + " 格挡.";
	}

	public override string GetDescription() {
		int modifiedBlock = modifyBlock(this.amount);
		return "提高你的格挡 " + modifiedBlock;	
	}
}
