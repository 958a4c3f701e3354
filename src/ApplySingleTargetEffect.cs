/*
 * Adds the result of copy() on the stored effect to the chosen target only; target is dereferenced
 * directly, so it cannot be null here.
 */
using System;
using UnityEngine;

[Serializable]
public class ApplySingleTargetEffect : PlayerAction {
	Effect effect;

	public ApplySingleTargetEffect(Effect effect) {
		this.effect = effect;
	}

	public override string Execute(CreatureCard target) { 
		target.AddEffect(this.effect.copy());
		return "你造成 " + this.effect.magnitude + " " + this.effect.name + "!";
	}

	public override string GetDescription() {
		return "造成" + this.effect.magnitude + " " + this.effect.name;
	}
}
