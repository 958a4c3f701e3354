/*
 * Composite action that runs a list of other actions as a single step, under one animation, name
 * and description chosen by the caller rather than taken from the sub-actions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class CreatureMultiBuff : CreatureAction
{
    public List<CreatureAction> actions;
    public CreatureAnimationType animation;
    public string description;

    /// <summary>
    /// Passes a null audio clip to the full constructor.
    /// </summary>
    public CreatureMultiBuff(string name, CreatureAnimationType anim, List<CreatureAction> actions, string description) : this(name, anim, actions, description, null) { }

    public CreatureMultiBuff(string name, CreatureAnimationType anim, List<CreatureAction> actions, string description, string audioClip) : base(name, audioClip)
    {
        this.animation = anim;
        // The list is stored by reference, not copied.
        this.actions = actions;
        this.description = description;
    }

    /// <summary>
    /// Runs each sub-action in list order on the same creature and joins their messages, each
    /// followed by a space; sub-actions returning "A" and "B" give "A B ", and an empty list gives
    /// "".
    /// </summary>
    public override string Execute(CreatureCard creature)
    {
        StringBuilder builder = new StringBuilder();
        foreach(CreatureAction a in actions)
        {
            builder.Append(a.Execute(creature));
            builder.Append(" ");
        }
        return builder.ToString();
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": ").Append(description);
        return b.ToString();
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return animation;
    }
}
