/*
 * Builds a lazily created singleton catalogue of effect templates keyed by name, and hands out
 * copies of them. Each template's delegate either changes the damage passed in or acts on
 * effect.owner through CardManager. Many of them lower their magnitude, so that Effect.Apply
 * removes them once it reaches zero. EffectByName copies a template, so callers get their own
 * magnitude and never change the shared original.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsLib{
    static EffectsLib _instance;
    Dictionary<string, Effect> effects;
    public static EffectsLib Instance{
        get{
            if(_instance == null){
                _instance = new EffectsLib();
            }
            return _instance;
        }
    }
    public EffectsLib(){
        effects = new Dictionary<string, Effect>();
        LoadEffects();
    }
    void LoadEffects(){
        // Skips the owner's turn and uses up one point of magnitude per turn, so Stun with
        // magnitude 2 lasts two turns.
        Effect stun = new Effect("Stun", 1, EffectType.StartOfTurn, "敌人不能使用 {mag} 回合.", "EffectIcon05", 5, delegate(int origDamage, Effect effect){
            CardManager.Instance.SkipCreatureTurn(effect.owner);
            effect.magnitude --;
            return 0;
        });
        stun.delay = 1;
        stun.visual = "Shake";
        AddEffect(stun);
        // Damage falls each turn: magnitude 3 deals 3, then 2, then 1, and then the effect is
        // removed.
        Effect poison = new Effect("Poison", 1, EffectType.StartOfTurn, "造成 {mag} 每回合伤害，然后减少1.", "EffectIcon04", 4, delegate(int origDamage, Effect effect){
            CardManager.Instance.DealDamageToCreature(effect.owner, effect.magnitude);
            effect.magnitude --;
            return 0;
        });
        poison.delay = 1;
        poison.visual = "Poison";
        AddEffect(poison);
        // Integer halving, so 7 damage becomes 3. Each attack spends one magnitude, so the default
        // of 2 covers two attacks.
        Effect weak = new Effect("Weak", 2, EffectType.AttackModifier, "造成50%伤害 {mag} 回合.", "EffectIcon08", 8, delegate(int origDamage, Effect effect){
            effect.magnitude--;
            return origDamage/2;
        });
        AddEffect(weak);
        // The magnitude only grows (1, 2, 3…), so Apply never removes Burning on its own.
        Effect burning = new Effect("Burning", 1, EffectType.StartOfTurn,  "造成 {mag} 伤害每回合, 然后提高 1.", "EffectIcon02", 2, delegate(int origDamage, Effect effect){
            CardManager.Instance.DealDamageToCreature(effect.owner, effect.magnitude);
            effect.magnitude ++;
            return 0;
        });
        burning.delay = 1;
        burning.visual = "Fire";
        AddEffect(burning);
        Effect strength = new Effect("Strength", 1, EffectType.AttackModifier,  "提高伤害 {mag}.", "EffectIcon09", 9, delegate(int origDamage, Effect effect){
            return origDamage + effect.magnitude;
        });
        AddEffect(strength);
        // Adds a fresh Strength copy of magnitude 1 to the owner on every hit and leaves the
        // damage unchanged.
        Effect enraged = new Effect("Enrage", 1, EffectType.DefendModifier, "每次受到伤害获得1点力量.", "EffectIcon12", 12, delegate(int origDamage, Effect effect){
            effect.owner.AddEffect(EffectByName("Strength", 1));
            return origDamage;
        });
        AddEffect(enraged);
        // Heals the owner by the damage it dealt and passes that damage on unchanged.
        Effect vampiric = new Effect("Vampiric", 1, EffectType.AttackModifier, "治疗它造成的每一点伤害.", "EffectIcon06", 6, delegate(int origDamage, Effect effect){
            effect.owner.Heal(origDamage);
            return origDamage;
        });
        AddEffect(vampiric);
        Effect ethereal = new Effect("Ethereal", 1, EffectType.DefendModifier, "受到所有攻击的一半伤害.", "EffectIcon08", 8, delegate(int origDamage, Effect effect){
            return origDamage/2;
        });
        AddEffect(ethereal);

        // Block 5 against 3 damage leaves Block 2 and lets 0 through. Against 8 damage it lets 3
        // through, drops to 0, and Apply removes it.
        Effect block = new Effect("Block", 1, EffectType.DefendModifier, "格挡 {mag} 伤害. 1回合到期.", "EffectIcon10", 10, delegate(int origDamage, Effect effect){
            if(effect.magnitude >= origDamage){
                effect.magnitude -= origDamage;
                origDamage = 0;
            } else {
                origDamage -= effect.magnitude;
                effect.magnitude = 0;
            }
            return origDamage;
        });
        // Set after construction so that Block is removed at its next duration decrement.
        block.expiresAfterTurns = 1;
        AddEffect(block);
        // Removes itself and cancels the whole hit, however large.
        Effect dodge = new Effect("Dodge", 1, EffectType.DefendModifier, "格挡对其造成的下一个损坏，无论伤害如何 {mag} 回合到期.", "EffectIcon13", 13, delegate(int origDamage, Effect effect){
            effect.owner.RemoveEffect(effect);
            return 0;
        });
        AddEffect(dodge);
    }

    void AddEffect(Effect e){
        // Dictionary.Add throws on a duplicate name, so each template name must be unique.
        effects.Add(e.name, e);
    }
    /// <summary>
    /// An unknown name throws KeyNotFoundException. A mag of 0 keeps the template's magnitude. Only
    /// a non-zero Poison amount goes through Player.modifyPoisonAmount.
    /// </summary>
    public static Effect EffectByName(string name, int mag){
        Effect original = Instance.effects[name];
        Effect origCopy = original.copy();
        if(mag != 0){ // 0 keeps the effect's default magnitude.
            if(name == "Poison"){
                mag = Player.modifyPoisonAmount(mag);
            }
            origCopy.magnitude = mag;
        }
        return origCopy;
    }
}
