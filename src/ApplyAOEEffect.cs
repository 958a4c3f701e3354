/*
 * Adds to every creature the result of copy() on one stored effect, so the stored effect itself is
 * never handed to a creature.
 */
using System;
using UnityEngine;

[Serializable]
public class ApplyAOEEffect : PlayerAction {
	Effect effect;

	public ApplyAOEEffect(Effect effect) {
		this.effect = effect;
	}

	public override string Execute(CreatureCard target) {
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			creature.AddEffect(this.effect.copy());
		}
		return "你造成 " + this.effect.magnitude + " " + this.effect.name + "!";
	}

	public override string GetDescription() {
		return "造成 " + this.effect.magnitude + " " + this.effect.name + " 对所有敌人";
	}

}
