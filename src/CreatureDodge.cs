/*
 * Creature self-buff that applies a Dodge effect of 1, set to expire after two turns.
 */
using UnityEngine;

public class CreatureDodge : CreatureSelfBuff
{
	
	public CreatureDodge (string name, string description)
		: base (name, description, "闪避率上升!", null, "Dodge")
	{
		this.effect = EffectsLib.EffectByName("Dodge", 1);
		this.effect.expiresAfterTurns = 2;
	}
}
