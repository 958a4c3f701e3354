/*
 * Defines a creature action that rolls damage in a fixed range, passes it through a list of effect
 * modifiers and deals the result to the player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CreatureAttack : CreatureAction
{
	public static int LightDamagePerLevel = 1;
	public static int MediumDamagePerLevel = 2;
	public static int HeavyDamagePerLevel = 3;
	
	public static int LightDamageBonusRange = 2;
	public static int MediumDamageBonusRange = 3;
	public static int HeavyDamageBonusRange = 5;
	
	public int minDamage;
	public int maxDamage;
	
	private List<Effect> modifiers;
	
	public CreatureAnimationType animation;
	
	public CreatureAttack (string name, CreatureAnimationType anim, int minDamage, int maxDamage, string audioClip)
		: base(name, audioClip)
	{
		this.animation = anim;
		this.minDamage = minDamage;
		this.maxDamage = maxDamage;
		this.modifiers = new List<Effect>();
	}

	public override string Execute (CreatureCard creature)
	{
		// The integer overload of Random.Range excludes its upper bound, so the +1 makes maxDamage
		// reachable: min 2 and max 4 roll 2, 3 or 4.
		int damage = UnityEngine.Random.Range (minDamage, maxDamage + 1);
		// Modifiers run in list order, each taking the previous result.
		foreach (Effect e in modifiers)
		{
			damage = e.Apply(damage);
		}
		CardManager.Instance.DamagePlayer (damage, true);
		return this.name + " 造成 " + damage + " 伤害.";
	}

	public override string GetInfo ()
	{
		StringBuilder builder = new StringBuilder ();
		
		// Shows the unmodified range, before any modifier.
		string damageRangeText = minDamage + "-" + maxDamage;
		
		builder.Append (this.name).Append (": 造成 ").Append (damageRangeText).Append(" 伤害.");
		
		return builder.ToString();
	}

	public override CreatureAnimationType GetAnimationType ()
	{
		return animation;
	}
	
	/// <summary>
	/// Stores the given list reference itself, so later changes to m affect later attacks.
	/// </summary>
	public void setModifiers(List<Effect> m)
	{
		this.modifiers = m;
	}
}
