/*
 * Loads a named tile set from Resources under Tiles/name/: a wall, an entrance and an exit tile,
 * plus floor tiles numbered upward from FloorTile0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileSet
{
    public TileBase WallTile;
    public TileBase EntranceTile;
    public TileBase ExitTile;

    public List<TileBase> FloorTiles;

    public TileSet(string name)
    {
        WallTile = Resources.Load<TileBase>(getFullPath(name, "WallTile"));
        EntranceTile = Resources.Load<TileBase>(getFullPath(name, "EntranceTile"));
        ExitTile = Resources.Load<TileBase>(getFullPath(name, "ExitTile"));

        FloorTiles = new List<TileBase>();
        int tileIndex = 0;
        // Stops at the first index that fails to load, so with FloorTile0 and FloorTile2 present
        // only FloorTile0 is kept.
        while (true)
        {
            TileBase floorTile = Resources.Load<Tile>(getFullPath(name, "FloorTile" + tileIndex));
            if (floorTile == null) { break; }

            FloorTiles.Add(floorTile);
            tileIndex++;
        }
    }

    private string getFullPath(string tilesetName, string tileName)
    {
        return "Tiles/" + tilesetName + "/" + tileName;
    }
}
