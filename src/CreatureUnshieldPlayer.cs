using System.Text;

/// <summary>
/// Counterpart to the disarm action: asks the CardManager singleton to transmute the player's
/// non-attack cards, ignoring the acting creature, and returns a message describing it.
/// </summary>
public class CreatureUnshieldPlayer : CreatureAction
{
    public CreatureUnshieldPlayer(string name) : base(name, "Medium Magic")
    {
    }

    public override string Execute(CreatureCard creature)
    {
        // Needs the CardManager instance to exist when the action executes.
        CardManager.Instance.CreatureUnshieldPlayer();
        return "It transformed your non-attack cards!";
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": Transmutes all cards EXCEPT attack cards from the player's hand into useless bits of paper");
        return b.ToString();
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
