/*
 * Represents one status effect on a creature card: its magnitude, icon, tooltip text and a
 * delegate that does the actual work. Apply runs the delegate and removes the effect from its
 * owner once the magnitude reaches zero. decrementDurationCounter counts down effects that have a
 * turn limit and removes them when the count reaches zero. Copies keep the delegate but leave
 * owner and obj unset, so owner must be assigned before Apply or decrementDurationCounter is
 * called.
 */
using System;
using UnityEngine;
using System.Linq;


[Serializable]
public class Effect{
    public string name;
    public int magnitude;
    public float delay;
    [NonSerialized] public GameObject obj;
    public string spriteFilename;
    public int spriteIdx;
    public string info;
    [NonSerialized] public CreatureCard owner;
    public EffectType Type;
    public string visual;
    /// <summary>
    /// The delegate receives the incoming damage and the effect itself, and returns the damage
    /// after modification. The parameterless Apply passes 0.
    /// </summary>
    public delegate int ApplyEffect(int originalDamageAmount, Effect effect);
    public ApplyEffect applyEffect;
    public int expiresAfterTurns = 1;
    public Effect(string name, int magnitude, EffectType type, string info, string spriteFilename, int spriteIdx, ApplyEffect applyEffect){
        this.name = name;
        this.magnitude = magnitude;
        this.Type = type;
        this.info = info;
        this.spriteFilename = spriteFilename;
        this.spriteIdx = spriteIdx;
        this.obj = null;
        this.applyEffect = applyEffect;
        // -1 means no turn limit, and it replaces the field initializer's 1. Templates that need a
        // limit set it after construction.
        this.expiresAfterTurns = -1;
        this.delay = 0;
    }
    public Effect copy(){
        Effect e = new Effect(name, magnitude, Type, info, spriteFilename, spriteIdx, applyEffect);
        e.expiresAfterTurns = this.expiresAfterTurns;
        e.delay = this.delay;
        e.visual = this.visual;
        return e;
    }
    public string GetInfo(){
        return "<sprite="+spriteIdx+"> "+name + " ("+magnitude+") : " + substituteMag(info);
    }
    /// <summary>
    /// For example, info "Deals {mag}" with magnitude 3 becomes "Deals 3".
    /// </summary>
    private string substituteMag(string orig){
        if(orig.Contains("{mag}")){
            return orig.Replace("{mag}", ""+magnitude);
        }
        return orig;
    }
    public void Apply(){
        applyEffect(0, this);
        // The delegate may have lowered the magnitude itself, so the check has to come after the
        // call.
        if(this.magnitude == 0){
            this.owner.RemoveEffect(this);
        }
    }
    public int Apply(int damage){
        int result = applyEffect(damage, this);
        if(this.magnitude == 0){
            this.owner.RemoveEffect(this);
        }
        return result;
    }

    /// <summary>
    /// With -1 the effect never expires. A value of 1 becomes 0 on the next call, and the effect is
    /// removed.
    /// </summary>
    public void decrementDurationCounter(){
        if(this.expiresAfterTurns == -1){
            return;
        }
        this.expiresAfterTurns--;
        if(this.expiresAfterTurns == 0){
            this.owner.RemoveEffect(this);
        }
    }

    public void PlayVisual(CreatureCard target){
        if(this.visual != "" && this.visual != null){
            CardManager.Instance.PlayAnimation(this.visual, target);
        }
    }
}
