/*
 * Action that has the CardManager singleton reshuffle the player's deck and returns a message; it
 * is the only action in these files with no animation.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public class CreatureReshufflePlayerDeck : CreatureAction
{
    public CreatureReshufflePlayerDeck(string name) : base(name, "Medium Magic")
    {
    }

    public override string Execute(CreatureCard creature)
    {
        CardManager.Instance.ReshuffleDeck();
        return "It reshuffled your hand!";
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": Discards all the player's cards and draws new ones");
        return b.ToString();
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        // None, where most other actions here use Swirl.
        return CreatureAnimationType.None;
    }
}
