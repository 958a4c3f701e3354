/*
 * Hits one target with damage scaled by the number of cards played this turn. The class bonus is
 * applied to the per-card amount before the multiplication.
 */
using System;
using UnityEngine;

[Serializable]
public class NumCardAttack : PlayerAction {
	int damage;
	
	public NumCardAttack(int dmg, DamageType type) {
		this.damage = dmg;
		this.damageType = type;
	}

	public override string Execute(CreatureCard target) {
		int modifiedDamage = modifyDamageType(this.damage);
		Debug.Log(modifiedDamage);
		
		//subtract 1 so its how many cards in addition to 
		int totalDamage = modifiedDamage * (CardTracker.Instance().cardsPlayedThisTurn - 1);
		
		// With a per-card damage of 3 and cardsPlayedThisTurn at 4, totalDamage is 3 * 3 = 9.
		CardManager.Instance.DealDamageToCreature(target, totalDamage);
		
		return "你造成 " + totalDamage + " " + this.damageType.ToString() + " 伤害";
	}

	public override string GetDescription() {
		string dmgRange = getModifiedDmgRangeDescription(this.damage);
		return "这回合使用的每张卡造成 "+dmgRange+" "+ this.damageType.ToString() + " 伤害"; 
	}

}
