/*
 * Snapshots a Unity Grid's tagged tilemaps into a serializable array of GridEntry records. It sits
 * alongside per-coordinate dictionaries of encounters, doors, treasures, buyables and signs. The
 * constructor finds the four tilemaps by child tag and throws if any is missing. It then reads
 * each cell of a square centred on the origin, turning tiles into functional types and integer
 * codes through the two singleton lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable]
public class Floor {
    /// <summary>
    /// Indexed as [MaxBound+x, MaxBound+y], which shifts negative tile coordinates to array indices
    /// starting at 0.
    /// </summary>
    public GridEntry[,] GridEntries;
    public int MaxBound;
    public int seed;
    public Vector2Int PlayerCurrentCoords;
    public Dictionary<Vector2Int, Encounter> Encounters;
    public Dictionary<Vector2Int, Door> Doors;
    public Dictionary<Vector2Int, Treasure> Treasures;
    public Dictionary<Vector2Int, string> Buyables;
    public Dictionary<Vector2Int, string> Signs;
    public Floor(Grid grid, int maxBound) {
        Tilemap functional = null;
        Tilemap floor = null;
        Tilemap furniture = null;
        Tilemap fogOfWar = null;
        // Only direct children are searched. If two children share a tag, the later one wins.
        foreach (Transform child in grid.transform) {
            if (child.tag == "Functional") {
                functional = child.gameObject.GetComponent<Tilemap>();
            } else if (child.tag == "Floors") {
                floor = child.gameObject.GetComponent<Tilemap>();
            } else if (child.tag == "Furniture") {
                furniture = child.gameObject.GetComponent<Tilemap>();
            } else if (child.tag == "FogOfWar") {
                fogOfWar = child.gameObject.GetComponent<Tilemap>();
            }
        }
        MaxBound = maxBound;
        if(functional == null){
            throw new System.Exception("Can't find functional tilemap!");
        }
        if(floor == null){
            throw new System.Exception("Can't find floor tilemap!");
        }
        if(furniture == null){
            throw new System.Exception("Can't find furniture tilemap!");
        }
        if(fogOfWar == null){
            throw new System.Exception("Can't find fog of war tilemap!");
        }
        // With MaxBound 10, x and y run from -10 to 9 and map to indices 0 to 19. Cells at
        // +MaxBound are never read.
        GridEntries = new GridEntry[MaxBound*2, MaxBound*2];
        for(int x=-MaxBound; x<MaxBound; x++){
            for(int y=-MaxBound; y<MaxBound; y++){
                Vector3Int tileCoords = new Vector3Int(x, y, 0);
                FunctionalType funcType = FunctionalTileTypes.Instance.FunctionalTypeFromTile(functional.GetTile(tileCoords));
                // An empty or unregistered tile yields code -1.
                int floorCode = TileCodeLookup.Instance.LookupTileCode(floor.GetTile(tileCoords));
                int furnitureCode = TileCodeLookup.Instance.LookupTileCode(furniture.GetTile(tileCoords));
                // A cell counts as explored when the fog-of-war tilemap has no tile there.
                bool explored = (fogOfWar.GetTile(tileCoords) == null);
                GridEntry entry = new GridEntry(funcType, floorCode, furnitureCode, explored);
                GridEntries[MaxBound+x, MaxBound+y] = entry;
            }
        }
    }
}
