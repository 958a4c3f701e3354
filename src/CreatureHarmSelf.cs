/*
 * Creature action that deals a fixed amount of damage to the creature performing it and plays a
 * shake animation.
 */
using UnityEngine;
using System.Text;

public class CreatureHarmSelf : CreatureAction
{
	
	private int amount;
	
	public CreatureHarmSelf (string name, int amount)
		: base (name, "Atonal Attack")
	{
		this.amount = amount;
	}

	public override string Execute (CreatureCard creature)
	{
		// Damage goes through CardManager against the acting creature, not the player.
		CardManager.Instance.DealDamageToCreature (creature, this.amount);
		return "它对自己造成 " + amount + " 伤害!";
	}

	public override string GetInfo ()
	{
		StringBuilder builder = new StringBuilder ();
		
		builder.Append (this.name).Append (": 造成 ").Append (this.amount).Append(" 伤害对自己");
		
		return builder.ToString();
	}

	public override CreatureAnimationType GetAnimationType ()
	{
		return CreatureAnimationType.Shake;
	}
	
}
