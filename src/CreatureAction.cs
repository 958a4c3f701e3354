using UnityEngine;

/// <summary>
/// Base of every creature move; Execute's return value is the battle message, and audioClip names
/// the sound.
/// </summary>
public abstract class CreatureAction
{
    public string name;
    public string audioClip;

    public abstract string Execute(CreatureCard creature);      // Executes the action of the creature by performing the buff/attack/whatever.
    public abstract string GetInfo();                           // Gets a description of the action
    public abstract CreatureAnimationType GetAnimationType();   // Gets the animation that will begin the sequence

    public CreatureAction(string name, string audioClip)
    {
        this.name = name;
        this.audioClip = audioClip;
    }
}
