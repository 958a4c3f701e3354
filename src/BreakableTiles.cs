/*
 * Keeps one shared list of breakable tiles, loaded on first request from the Resources path
 * Tiles/Breakable. It turns a tile break into a breaking sound keyed by the tile's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BreakableTiles
{
    public List<Tile> UnbrokenTiles;
    /// <summary>
    /// Stays null until the first GetInstance call creates the shared loader.
    /// </summary>
    static BreakableTiles instance = null;

    public BreakableTiles()
    {
        // load tiles
        UnbrokenTiles = new List<Tile>();
        // LoadAll returns every Tile asset under that Resources path, so an empty folder leaves
        // UnbrokenTiles empty rather than null.
        Tile[] loadedTiles = Resources.LoadAll<Tile>("Tiles/Breakable");
        foreach(Tile t in loadedTiles)
        {
            UnbrokenTiles.Add(t);
        }
    }

    /// <summary>
    /// Creates the loader on first call only, so the tiles are loaded once and every later caller
    /// gets the same list.
    /// </summary>
    public static BreakableTiles GetInstance()
    {
        if (instance == null)
        {
            instance = new BreakableTiles();
        }
        return instance;

    }

    public Tile BreakTile(Tile unbroken)
    {
        string name = unbroken.name;
        if (name.EndsWith("_broken") || name.EndsWith("_broken2"))
        {
            name = RemoveFromEnd(name, "_broken");
            name = RemoveFromEnd(name, "_broken2");
        }

        // Passes the tile's full name, including any broken suffix, as the sound key.
        NoiseMaker.Instance.PlayBreakingSound(unbroken.name);

        return null;
    }

    /// <summary>
    /// Strips the suffix only when it is present, for example ("crate_broken", "_broken") gives
    /// "crate"; otherwise s comes back unchanged.
    /// </summary>
    public static string RemoveFromEnd(string s, string suffix)
    {
        if (s.EndsWith(suffix))
        {
            return s.Substring(0, s.Length - suffix.Length);
        }
        else
        {
            return s;
        }
    }
}
