using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs the Floor scene loads: the class avatars, the shopkeeper, the awoken symbol over a
/// waking monster, the floating world text, and the name/description block of a deck thumbnail.
/// </summary>
public static class FloorPrefabs
{
    public static void Register()
    {
        foreach (CharacterClass characterClass in Enum.GetValues(typeof(CharacterClass)))
            for (int avatar = 0; avatar < 2; avatar++)
            {
                string file = characterClass + "-" + avatar;
                Engine.Prefabs["Characters/" + file] = () => Figure("Avatar", file);
            }
        Engine.Prefabs["Prefabs/Shopkeeper"] = () => Figure("Shopkeeper");
        Engine.Prefabs["Prefabs/awoken_symbol2"] = () => Figure("Awoken Symbol");
        Engine.Prefabs["Prefabs/WorldText"] = WorldText;
        Engine.Prefabs["Deck/NameDescription"] = NameDescription;
    }

    /// <summary>A figure standing on the floor: a sprite that the code can move (with its own picture when named).</summary>
    private static GameObject Figure(string name, string picture = null)
    {
        GameObject g = Make.Object(name);
        SpriteRenderer sprite = Make.Sprite(g);
        if (picture != null) sprite.sprite = Make.Picture(picture);
        g.AddComponent<Rigidbody2D>();
        return g;
    }

    /// <summary>A text floating over the floor (e.g. "+1 gold"), placed on the world canvas.</summary>
    private static GameObject WorldText()
    {
        GameObject g = Make.Rect(null, "WorldText", 0, 0, 2, 0.5f);
        g.AddComponent<TextMeshProUGUI>();
        g.AddComponent<WorldText>();
        return g;
    }

    /// <summary>A card thumbnail's texts: child 0 the name (its child 0 the energy icon), child 1 the description.</summary>
    private static GameObject NameDescription()
    {
        GameObject g = Make.Rect(null, "NameDescription", 30, 0, 300, 120);
        Text name = Make.Text(g.transform, "Name", "", 0, 30, 300, 40, 28);
        Make.Image(name.transform, "Card Energy Icon", 0, 0, 30, 30);
        Make.Text(g.transform, "Description", "", 0, -20, 300, 70, 22);
        return g;
    }
}
