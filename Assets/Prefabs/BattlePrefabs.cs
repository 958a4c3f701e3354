using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs a battle loads: a card for every card prefab name (also the deck thumbnails' icons),
/// a creature for every creature prefab name (also the monsters on the floor), the creatures'
/// health bar, the effect icons, the visual effects, the explosion and the energy icon.
/// </summary>
public static class BattlePrefabs
{
    /// <summary>Cards made outside the card library, by creatures and by CardManager; "*" where the card costs health alone, "+" where it costs energy and health.</summary>
    private const string OtherCards = "PaperCard JadeShard DiseasedBite+ BlackHole* BlueGooCard RockPileCard GreenGooCard BurnCard+";
    private const string EffectIcons = "EffectIcon02 EffectIcon04 EffectIcon05 EffectIcon06 EffectIcon08 EffectIcon09 EffectIcon10 EffectIcon12 EffectIcon13";
    private const string VisualEffects = "Fire Poison DispelMagic Plague";

    /// <summary>The size of a card's collider: a little narrower than the hand slots (1.13 apart).</summary>
    public static readonly Vector2 CardSize = new Vector2(1.1f, 1.5f);

    public static void Register()
    {
        // Card prefab name to whether a card of that prefab costs health; the prefabs whose cards cost energy and health.
        Dictionary<string, bool> cards = OtherCards.Split(' ').ToDictionary(n => n.TrimEnd('*', '+'), n => n.EndsWith("*") || n.EndsWith("+"));
        HashSet<string> costsBoth = new HashSet<string>(OtherCards.Split(' ').Where(n => n.EndsWith("+")).Select(n => n.TrimEnd('+')));
        List<PlayerCard> library = new PlayerCards().library.Values.ToList();
        foreach (PlayerCard c in library.Concat(library.Select(c => c.leavesBehindCard).Where(c => c != null)))
        {
            cards[c.prefab] = c.healthCost > 0 || cards.TryGetValue(c.prefab, out bool h) && h;
            if (c.healthCost > 0 && c._energyCost > 0) costsBoth.Add(c.prefab);
        }
        foreach (var card in cards)
            Engine.Prefabs["Cards/" + card.Key] = () => Card(card.Key, card.Value, costsBoth.Contains(card.Key));

        foreach (string creature in new Creatures().AllCreatures.Values.Select(b => b.prefab).Distinct())
            Engine.Prefabs["Prefabs/" + creature] = () => Creature(creature);
        Engine.Prefabs["Prefabs/HealthBar"] = HealthBar;

        foreach (string icon in EffectIcons.Split(' '))
            Engine.Prefabs["Sprites/" + icon] = () => { GameObject g = Make.Object(icon); Make.Sprite(g); return g; };
        foreach (string effect in VisualEffects.Split(' '))
            Engine.Prefabs["VisualEffects/" + effect] = () => Make.Object<ParticleSystem>(effect).gameObject;
        Engine.Prefabs["Prefabs/Explosion"] = () => Make.Object<ParticleSystem>("Explosion").gameObject;
        Engine.Prefabs["Prefabs/Energy"] = () => { GameObject g = Make.Object("Energy"); Make.Sprite(g); return g; };
    }

    /// <summary>
    /// A card: its background; child 0 the icon; child 1 the cost canvas, whose child 1 is the cost
    /// text (the health cost, tagged HealthCostText, on a card that costs health alone; on a card
    /// that costs energy and health, the energy cost, with the health cost as child 2); child 2 the
    /// crumble particles; child 3 the crumble, shown while a used-up card fades.
    /// </summary>
    private static GameObject Card(string prefab, bool costsHealth, bool costsEnergyAndHealth)
    {
        GameObject card = Make.Object(prefab);
        Make.Sprite(card);
        Make.Collider(card, CardSize.x, CardSize.y);
        Make.Sprite(Make.Object("Icon", card.transform));
        GameObject canvas = Make.Rect(card.transform, "Cost Canvas", -0.4f, 0.6f, 40, 40);
        canvas.transform.localScale = Vector3.one / 100;
        bool costsHealthAlone = costsHealth && !costsEnergyAndHealth;
        Make.Image(canvas.transform, costsHealthAlone ? "Health Icon" : "Energy Icon", 0, 0, 40, 40);
        Text cost = Make.Text(canvas.transform, prefab + (costsHealthAlone ? " Health Cost" : " Cost"), "", 0, 0, 40, 40, 30);
        if (costsHealthAlone) cost.tag = "HealthCostText";
        if (costsEnergyAndHealth) Make.Text(canvas.transform, prefab + " Health Cost", "", 0, -40, 40, 40, 30).tag = "HealthCostText";
        Make.Object<ParticleSystem>("Particles", card.transform);
        Make.Object<ParticleSystem>("Crumble", card.transform).gameObject.SetActive(false);
        return card;
    }

    /// <summary>A creature: its picture and a collider of one unit (CardManager scales it to its slot).</summary>
    private static GameObject Creature(string prefab)
    {
        GameObject creature = Make.Object(prefab);
        Make.Sprite(creature);
        Make.Collider(creature, 1, 1);
        return creature;
    }

    /// <summary>The bar over a creature: SimpleHealthBar three levels down, where CardManager and CreatureCard look.</summary>
    private static GameObject HealthBar()
    {
        GameObject bar = Make.Object("HealthBar");
        Transform frame = Make.Rect(bar.transform, "Bar Frame", 0, 0, 0.8f, 0.12f).transform;
        Transform background = Make.Image(frame, "Bar Background", 0, 0, 0.8f, 0.12f).transform;
        Make.Image(background, "Bar Fill", 0, 0, 0.8f, 0.12f).gameObject.AddComponent<SimpleHealthBar>();
        return bar;
    }
}
