/*
 * Grants energy. An amount of 0, which the parameterless constructor passes, means half of the
 * player's max energy.
 */
using System;
using UnityEngine;

[Serializable]
public class GainEnergyAction : PlayerAction {
	int amount;

	public GainEnergyAction(int amount) {
		this.amount = amount;
	}

	public GainEnergyAction() : this(0) {}

	int Amount {
		get {
			// Read again on every access, so it follows changes to maxEnergy; maxEnergy 5 gives 2
			// by integer division.
			if (amount == 0) {
				return Player.GetInstance().maxEnergy / 2;
			}
			return amount;
		}
	}

	public override string Execute(CreatureCard target) { 
		CardManager.Instance.GainEnergy(Amount);
		return "你获得 " + Amount + " 能量.";
	}

	public override string GetDescription() {
		return "获得 " + Amount + " 能量";
	}

}
