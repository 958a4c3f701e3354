/*
 * Multiplies the magnitude of every effect with the target name on all creatures. It plays an
 * animation on each creature that had at least one match and counts those creatures.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiplyEffect : PlayerAction {
	string targetEffect;
	int multiplicationFactor;
	
	public MultiplyEffect(string targetEffect, int multiplicationFactor) {
		this.targetEffect = targetEffect;
		this.multiplicationFactor = multiplicationFactor;
	}

	public override string Execute(CreatureCard target) {
		int affectedCount = 0;
		foreach (CreatureCard creature in CardManager.Instance.creatureCards) {
			bool affected = false;
			foreach (Effect effect in creature.currentEffects) {
				if (effect.name == this.targetEffect) {
					// Works in place, so factor 2 turns a magnitude of 3 into 6. Several matching
					// effects on one creature are each multiplied, but that creature is counted
					// once.
					effect.magnitude = effect.magnitude * multiplicationFactor;
					affected = true;
				}
			}
			if (affected == true) {
				CardManager.Instance.PlayAnimation("Plague", creature);
				affectedCount++;
			}
		}
		return "You doubled " + this.targetEffect + " on " + affectedCount + " enemies!";
	}

	public override string GetDescription() {
		return "Doubles the amount of poison on all enemies";
	}
}
