// Stand-in for Unity's engine (UnityEngine.Tilemaps and Grid): tiles kept by cell, as the game calls them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Grid : Behaviour
    {
        public Vector3 cellSize = Vector3.one;
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : Object { }

    public class Tile : TileBase { }

    public sealed class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) ? t : null;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }

        public void ClearAllTiles() => tiles.Clear();

        /// <summary>The smallest block holding every cell that has a tile.</summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0) return new BoundsInt();
                int minX = tiles.Keys.Min(p => p.x), minY = tiles.Keys.Min(p => p.y), maxX = tiles.Keys.Max(p => p.x), maxY = tiles.Keys.Max(p => p.y);
                return new BoundsInt(new Vector3Int(minX, minY, 0), new Vector3Int(maxX - minX + 1, maxY - minY + 1, 1));
            }
        }
    }
}
