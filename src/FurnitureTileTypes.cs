/*
 * Lazily created singleton holding furniture tiles loaded from Resources: open and closed doors,
 * open and closed chests, and a signpost. Each field is null if its asset is absent.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class FurnitureTileTypes {
    static FurnitureTileTypes _instance;
    public Tile DoorClosedTile;
    public Tile DoorOpenTile;
    public Tile TreasureChestClosedTile;
    public Tile TreasureChestOpenTile;
    public Tile SignpostTile;
    public static FurnitureTileTypes Instance {
        get {
            if(_instance == null){
                _instance = new FurnitureTileTypes();
            }
            return _instance;
        }
    }
    public FurnitureTileTypes(){
        DoorClosedTile = Resources.Load<Tile>("Tiles/Furniture/closed_door");
        DoorOpenTile = Resources.Load<Tile>("Tiles/Furniture/open_door");
        TreasureChestClosedTile = Resources.Load<Tile>("Tiles/Furniture/closed_box");
        TreasureChestOpenTile = Resources.Load<Tile>("Tiles/Furniture/open_box");
        SignpostTile = Resources.Load<Tile>("Tiles/Furniture/signpost");
    }
}
