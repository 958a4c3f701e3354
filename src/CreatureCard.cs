/*
 * Defines the data for a creature type (blueprint) and the creature instances built from it.
 * Create rolls a health total for the requested level and gives the new card its own copy of the
 * action manager. A card keeps effects in a list, and each distinct effect has a sprite parented
 * under the card's scene object. Adding, removing and healing all use that scene object, so it
 * must be assigned before those calls.
 */
using System.Collections.Generic;
using UnityEngine;
using static CardManager;
using System.Linq;

public class CreatureBlueprint
{
    public string name;
    public string prefab;
    public int hitDie;
    public CreatureActionManager actions;
    public List<string> sayings;
    public string info;
    public List<Effect> startingEffects;
    public bool isUndead;
    public CreatureBlueprint(string name, string prefab, int hitDie) : this(name, prefab, hitDie, new List<CreatureAction>(), null, null) { }
    public CreatureBlueprint(string name, string prefab, int hitDie, List<CreatureAction> attacks, List<string> sayings, string info) : this(name, prefab, hitDie, new DefaultActionManager(attacks), sayings, info) { }
    public CreatureBlueprint(string name, string prefab, int hitDie, CreatureActionManager attacks, List<string> sayings, string info)
    {
        this.name = name;
        this.prefab = prefab;
        this.hitDie = hitDie;
        this.actions = attacks;
        this.sayings = sayings;
        this.info = info;
        this.startingEffects = new List<Effect>();        
        this.isUndead = false;
    }
    public CreatureCard Create(int level)
    {
        return new CreatureCard(this.name, this.prefab, this.genHealthAtLevel(level), this.actions.Copy(), this.sayings, level, this.info) { isUndead = this.isUndead };
    }

    /// <summary>
    /// Starts from hitDie and adds one roll per level above 1. For example, with hitDie 8 at level
    /// 3, that is 8 plus two rolls. A level of 0 or below skips both the loop and the level-one
    /// bonus, leaving exactly hitDie.
    /// </summary>
    private int genHealthAtLevel(int level)
    {
        int health = this.hitDie;
        for(int i = 1; i < level; i++)
        {            
            health += Player.GetInstance().deck.rng.Next(1, this.hitDie);            
        }
        // hitDie/2 is integer division, so with hitDie 8 the bonus roll is Next(0, 4).
        if (level == 1)
        {
            // give the monster a little bit more at level one, 
            // this is so that there is a bit of a difference between
            // the toughness of the monsters
            health += Player.GetInstance().deck.rng.Next(0, this.hitDie/2);
        }
        return health;
    }
}
public class CreatureCard
{
    public string name;
    public string prefab;
    public int currentHealth;
    public int maxHealth;
    public CreatureActionManager actions;
    public List<string> sayings;
    /// <summary>
    /// This is null after construction; AddEffect and Heal dereference it, so it must be set first.
    /// </summary>
    public GameObject obj;
    public int level;
    public string info;
    /// <summary>
    /// Effect names are unique in this list, because AddEffect merges an effect into any existing
    /// one with the same name.
    /// </summary>
    public List<Effect> currentEffects;
    public bool isUndead;

    public CreatureCard(string name, string prefab, int maxHealth, CreatureActionManager attacks, List<string> sayings, int level, string info)
    {
        this.obj = null;
        this.name = name;
        this.prefab = prefab;
        this.currentHealth = maxHealth;
        this.maxHealth = maxHealth;
        this.actions = attacks;
        this.sayings = sayings;
        this.level = level;
        this.info = info;
        // This appends a period only when info ends with neither "." nor "!". For example, "Bites
        // hard" becomes "Bites hard.".
        if((!info.EndsWith(".")) && (!info.EndsWith("!")))
        {
            this.info += ".";
        }

        this.currentEffects = new List<Effect>();
    }

    public List<Effect> getEffectsOfType(EffectType type)
    {
        List<Effect> effectsToRet = new List<Effect>();
        foreach (Effect eff in this.currentEffects)
        {
            if (eff.Type == type)
            {
                effectsToRet.Add(eff);
            }
        }
        return effectsToRet;
    }

    public Effect getEffectByName(string name)
    {
        foreach (Effect eff in this.currentEffects)
        {
            if (eff.name == name)
            {
                return eff;
            }
        }
        return null;
    }

    public void AddEffect(Effect eff)
    {
        // The visual plays even when the effect is merged into an existing one below.
        eff.PlayVisual(this);
        foreach (Effect currentEff in this.currentEffects)
        {
            if(currentEff.name == eff.name)
            {
                // On a merge, only the magnitudes are summed and the method returns. The incoming
                // eff gets no sprite and no owner, and it is not stored.
                currentEff.magnitude = currentEff.magnitude + eff.magnitude;
                return;
            }
        }

        // Loads the sprite asset "Sprites/" plus spriteFilename and parents it to the card object,
        // so it moves with the card.
        GameObject next = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Sprites/"+eff.spriteFilename), this.obj.transform);
        // The current count is the index this effect will have once added, so new icons stack
        // above the existing ones.
        next.transform.localPosition = getPositionOfEffect(this.currentEffects.Count);
        next.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        next.GetComponent<SpriteRenderer>().sortingOrder = 13;
        eff.obj = next;
        this.currentEffects.Add(eff);
        eff.owner = this;
    }

    private Vector3 getPositionOfEffect(int index)
    {
        // Each slot sits 0.121 above the previous one. Index 0 is at y -0.187, and index 2 is at y
        // 0.055.
        return new Vector3(0.3f, -0.187f + index * 0.121f, 0.2f);
    }

    public void RemoveEffect(Effect eff)
    {
        int index = this.currentEffects.IndexOf(eff);
        if(index < 0)
        {
            // the effect was not in the list
            return;
        }
        MonoBehaviour.Destroy(this.currentEffects[index].obj);
        this.currentEffects.RemoveAt(index);
        // Removal shifts later effects down one index, so their icons are moved to close the gap.
        this.resetEffectPositions();
    }

    private void resetEffectPositions()
    {
        for(int i = 0; i < this.currentEffects.Count; i++)
        {
            if(this.currentEffects[i].obj != null)
            {
                this.currentEffects[i].obj.transform.localPosition = this.getPositionOfEffect(i);
            }
        }
    }

    public void Heal(int mag)
    {
        // Current health is capped at maxHealth. For example, 7 of 10 healed by 5 ends at 10.
        this.currentHealth = this.currentHealth + mag;
        if(this.currentHealth > this.maxHealth)
        {
            this.currentHealth = this.maxHealth;
        }
        // The health bar is found by taking the first child four levels deep under the card
        // object, so this depends on the prefab's hierarchy.
        SimpleHealthBar sb = this.obj.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<SimpleHealthBar>();
        sb.UpdateBar(this.currentHealth, this.maxHealth);
    }

    /// <summary>
    /// Two cards are equal when they share the same scene object reference, including when both
    /// objects are still null.
    /// </summary>
    public bool Equals(CreatureCard card)
    {
        // this should be fine since they only get added to the 
        // player when they get instantiated
        return (this.obj == card.obj);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Any argument that is not a CreatureCard compares unequal; otherwise the typed overload
        // decides.
        CreatureCard cc = obj as CreatureCard;
        if (cc == null)
        {
            return false;
        }
        return this.Equals(cc);
    }
}
