/*
 * Creature self-buff that grants a Strength effect of the given amount, with matching description
 * text.
 */
using UnityEngine;

public class CreatureChargeUp : CreatureSelfBuff
{

	public int amount;
	
	public CreatureChargeUp (string name, int amount)
		: base (name, null, "它越来越强壮了!", null, "Charge Up")
	{
		effect = EffectsLib.EffectByName("Strength", amount);
		this.description = "提高它的 {spr} 力量 " + amount + ".";
	}
}
