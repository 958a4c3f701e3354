/*
 * Lazily created singleton that gives each TileBase found under Resources/Tiles a sequential
 * integer code, so that grid cells can be stored as ints and turned back into tiles. Codes follow
 * the order Resources.LoadAll returns, so saved codes depend on that set and order staying the
 * same.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileCodeLookup {
    static TileCodeLookup _instance;
    private Dictionary<int, TileBase> tilesByCode;
    private Dictionary<TileBase, int> codesByTile;
    private int nextCode;
    public static TileCodeLookup Instance{
        get{
            if(_instance == null){
                _instance = new TileCodeLookup();
            }
            return _instance;
        }
    }
    public TileCodeLookup(){
        this.tilesByCode = new Dictionary<int, TileBase>();
        this.codesByTile = new Dictionary<TileBase, int>();
        addAllFromPath("Tiles");
    }

    private void addAllFromPath(string path) {
        TileBase[] allTiles = Resources.LoadAll<TileBase>(path);
        foreach (TileBase tile in allTiles)
        {
            // nextCode starts at 0, so codes run from 0 to the number of loaded tiles minus 1.
            AddMapping(this.nextCode++, tile);
        }
    }
    /// <summary>
    /// A tile found twice keeps its first code, while its second code still maps back to it.
    /// </summary>
    void AddMapping(int code, TileBase tile){
        if(!tilesByCode.ContainsKey(code)){
            tilesByCode.Add(code, tile);
        }
        if(!codesByTile.ContainsKey(tile)){
            codesByTile.Add(tile, code);
        }
    }
    public TileBase GetTileByCode(int code){
        if(tilesByCode.TryGetValue(code, out TileBase tile)){
            return tile;
        }
        return null;
    }
    /// <summary>
    /// A null tile or a tile that was never loaded yields -1, the same value Floor stores for empty
    /// cells.
    /// </summary>
    public int LookupTileCode(TileBase tile){
        if(tile == null){
            return -1;
        }
        if(codesByTile.TryGetValue(tile, out int code)){
            return code;
        }
        return -1;
    }
}
