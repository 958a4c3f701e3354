/*
 * Action that applies a stored effect to the acting creature and returns a caller-supplied verb as
 * its message; its description may hold a "{spr}" placeholder that GetInfo turns into a sprite
 * tag.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class CreatureSelfBuff : CreatureAction
{
    protected Effect effect;
    protected String description;
    protected String verb;

    public CreatureSelfBuff(string name, string description, string verb, Effect effect, string audioClip) : base(name, audioClip)
    {
        this.effect = effect;
        this.description = description;
        this.verb = verb;
    }

    public override string Execute(CreatureCard creature)
    {
        // Adds the result of effect.copy() rather than the stored effect, so the stored effect
        // object itself is never handed to the creature.
        creature.AddEffect(effect.copy());
        return verb;
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": ").Append(substituteSpriteInfo(description));
        return b.ToString();
    }

    /// <summary>
    /// Replaces every "{spr}" with a sprite tag built from the effect's spriteIdx; with spriteIdx
    /// 3, "Gains {spr}" becomes "Gains &lt;sprite=3&gt;". Text without the placeholder is returned
    /// unchanged.
    /// </summary>
    private String substituteSpriteInfo(String orig)
    {
        if (orig.Contains("{spr}"))
        {
            return orig.Replace("{spr}", "<sprite=" + effect.spriteIdx + ">");
        }

        return orig;
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
