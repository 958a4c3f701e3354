/*
 * Action that hands one stored effect to the CardManager singleton to apply to every creature,
 * returning a caller-supplied verb as its message. Its description uses the same "{spr}"
 * substitution as the self buff.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

// When a creature applies an effect to all other creatures
public class EffectAllCreatures : CreatureAction
{
    protected Effect effect;
    protected String description;
    protected String verb;

    /// <summary>
    /// Passes a null audio clip to the full constructor.
    /// </summary>
    public EffectAllCreatures(string name, string description, string verb, Effect effect) : this(name, description, verb, effect, null) { }

    public EffectAllCreatures(string name, string description, string verb, Effect effect, string audioClip) : base(name, audioClip)
    {
        this.effect = effect;
        this.description = description;
        this.verb = verb;
    }

    public override string Execute(CreatureCard creature)
    {
        // Passes the stored effect object itself, with no copy, unlike CreatureSelfBuff; the
        // creature argument is not used.
        CardManager.Instance.EffectAllCreatures(effect);
        return verb;
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": ").Append(substituteSpriteInfo(description));
        return b.ToString();
    }

    /// <summary>
    /// Each "{spr}" becomes "&lt;sprite=N&gt;" with N the effect's spriteIdx; text without the
    /// placeholder is returned as is.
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
