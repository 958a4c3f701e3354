using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Random = System.Random;

public abstract class CreatureActionManager
{
    // Gets the next action the creature wants to do.
    public abstract CreatureAction getNextAction();

    // Lists the actions that this could potentially perform
    public abstract List<CreatureAction> listActions();

    // Makes a copy of this object
    public abstract CreatureActionManager Copy();

    // Gets all the information from the action manager, in a nice format
    public virtual string getActionInfo()
    {
        // Entries are separated by a blank line, e.g. two actions give "A\n\nB"; no actions give
        // an empty string.
        StringBuilder b = new StringBuilder();

        // Keeps a separator from being placed before the first entry.
        bool first = true;
        foreach (CreatureAction a in listActions())
        {
            if (!first) b.Append("\n\n");
            else first = false;
            b.Append(a.GetInfo());
        }

        return b.ToString();
    }
}
