/*
 * Action that, when executed, asks the shared CardManager instance to run its disarm routine, then
 * returns a message for the player; its description and fixed "Medium Magic" clip are used for
 * display.
 */
using System.Text;

public class CreatureDisarmPlayer : CreatureAction
{
    public CreatureDisarmPlayer(string name) : base(name, "Medium Magic")
    {
    }

    public override string Execute(CreatureCard creature)
    {
        // The routine runs on the CardManager singleton, so it needs that instance to exist; the
        // creature argument is ignored.
        CardManager.Instance.CreatureDisarmPlayer();
        return "It transformed your attack cards!";
    }


    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": Transmutes all attack cards in the player's hand to a useless bit of paper");
        return b.ToString();
    }
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
