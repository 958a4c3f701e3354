/*
 * Lazily created singleton that loads the marker tiles of the functional tilemap from Resources
 * and maps between those tile assets and FunctionalType values in both directions. Floor uses
 * FunctionalTypeFromTile to turn each cell of the functional layer into the type stored in its
 * GridEntry. FunctionalTileFromType returns the asset for a given type.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class FunctionalTileTypes {
    static FunctionalTileTypes _instance;
    public Tile DoorTile;
    public Tile EntranceTile;
    public Tile ExitTile;
    public Tile TreasureTile;
    public Tile WallTile;
    public Tile TorchTile;
    public Tile BreakableTile;
    public Tile ShopkeeperTile;
    public Tile BuyableItemTile;
    public Tile SignpostTile;
    public static FunctionalTileTypes Instance {
        get {
            if(_instance == null){
                _instance = new FunctionalTileTypes();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Resources.Load returns null when no asset exists at a path, and the field is then left null.
    /// </summary>
    public FunctionalTileTypes(){
        DoorTile = Resources.Load<Tile>("Tiles/Functional/DoorTile");
        ExitTile = Resources.Load<Tile>("Tiles/Functional/ExitTile");
        EntranceTile = Resources.Load<Tile>("Tiles/Functional/EntranceTile");
        TreasureTile = Resources.Load<Tile>("Tiles/Functional/TreasureTile");
        WallTile = Resources.Load<Tile>("Tiles/Functional/WallTile");
        TorchTile = Resources.Load<Tile>("Tiles/Functional/TorchTile");
        BreakableTile = Resources.Load<Tile>("Tiles/Functional/BreakableTile");
        ShopkeeperTile = Resources.Load<Tile>("Tiles/Functional/ShopkeeperTile");
        BuyableItemTile = Resources.Load<Tile>("Tiles/Functional/BuyableItemTile");
        SignpostTile = Resources.Load<Tile>("Tiles/Functional/SignpostTile");
    }

    /// <summary>
    /// Compares by reference against the loaded assets. Any other tile, or an empty cell when every
    /// asset loaded, yields None.
    /// </summary>
    public FunctionalType FunctionalTypeFromTile(TileBase tile){
        if(tile == DoorTile){
            return FunctionalType.Door;
        } else if(tile == ExitTile){
            return FunctionalType.Exit;
        } else if(tile == EntranceTile){
            return FunctionalType.Entrance;
        } else if(tile == TreasureTile){
            return FunctionalType.Treasure;
        } else if(tile == WallTile){
            return FunctionalType.Wall;
        } else if(tile == TorchTile){
            return FunctionalType.Torch;
        } else if(tile == BreakableTile){
            return FunctionalType.Breakable;
        } else if(tile == ShopkeeperTile){
            return FunctionalType.Shopkeeper;
        } else if(tile == BuyableItemTile){
            return FunctionalType.BuyableItem;
        } else if(tile == SignpostTile){
            return FunctionalType.Signpost;
        }
        return FunctionalType.None;
    }
    /// <summary>
    /// None, and any value not listed, yields null.
    /// </summary>
    public Tile FunctionalTileFromType(FunctionalType type){
        switch(type){
            case FunctionalType.Door: return DoorTile;
            case FunctionalType.Entrance: return EntranceTile;
            case FunctionalType.Exit: return ExitTile;
            case FunctionalType.Treasure: return TreasureTile;
            case FunctionalType.Wall: return WallTile;
            case FunctionalType.Torch: return TorchTile;
            case FunctionalType.Breakable: return BreakableTile;
            case FunctionalType.Shopkeeper: return ShopkeeperTile;
            case FunctionalType.BuyableItem: return BuyableItemTile;
            case FunctionalType.Signpost: return SignpostTile;
            default: return null;
        }
    }
}
