/*
 * Serializable record for one floor cell: its functional type, its floor and furniture tile codes
 * from TileCodeLookup, and whether it has been explored.
 */
using UnityEngine;

[System.Serializable]
public class GridEntry{
    public FunctionalType Type;
    public int FloorTileCode;
    public int FurnitureTileCode;
    public bool Explored;
    public GridEntry(FunctionalType type, int floorTileCode, int furnitureTileCode, bool explored){
        Type = type;
        FloorTileCode = floorTileCode;
        FurnitureTileCode = furnitureTileCode;
        Explored = explored;
    }
}
