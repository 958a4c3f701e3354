/*
 * Creature self-buff that applies a Block effect of the given amount and describes it to the
 * player.
 */
using UnityEngine;

public class CreatureBlock : CreatureSelfBuff
{
	
	public CreatureBlock (string name, int amount)
		: base (name, null, "进行格挡!", null, "Block")
	{
		effect = EffectsLib.EffectByName("Block", amount);
		description = "格挡 {spr} 下一次攻击 " + amount + " 伤害.";
	}
}
