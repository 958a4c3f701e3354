/*
 * Placeholder action whose execution has no game effect and returns "..."; its info text is
 * whatever string the constructor received, prefixed with the action name.
 */
using System;
using UnityEngine;

public class CreatureDoNothing : CreatureAction
{
    /// <summary>
    /// Free text shown after "name: " in GetInfo.
    /// </summary>
    String info;

    public CreatureDoNothing(string name, String info) : base(name, "Summon")
    {
        this.info = info;
    }

    public override string Execute(CreatureCard creature)
    {
        return "...";
    }

    public override string GetInfo()
    {
        return name + ": " + info;
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
