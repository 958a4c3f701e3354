using UnityEngine;

namespace DivineFavor
{
    /// <summary>
    /// Provides a cleaner API to the Grid -> TileMap -> Tile functions that are a little strange.
    /// </summary>
    public class TilemapUtils
    {
        /// <summary>
        /// Convert WorldCoords (ie $x=14.2f,y=7.4f$) to Tilemap coords (ie $x=14,y=7$). This is essentially
        /// using division to find the Integer part of the number.
        /// This function assumes that we are using a bounded region for the Grid.
        /// Make sure that the grid's cell size matches the pixels per unity in the Project ->
        /// Sprite -> Pixels per Unit settings!
        /// </summary>
        /// <param name="worldCoords">World coordinates, ie new Vector2(4.1f, 5f)</param>
        /// <returns>Tile Coordinates, ie new Vector2Int(4, 5)</returns>
        public static Vector2Int WorldCoordsToGridCoords(Vector2 worldCoords) 
        {
            // Depends on GameManager.Instance.GameGrid being set before any conversion.
            Grid grid = GameManager.Instance.GameGrid;

            Vector2 gridSpaceCoords = new Vector2( 
                worldCoords.x - grid.transform.position.x,
                worldCoords.y - grid.transform.position.y
            );

            // Floor rather than a cast, so negative positions round down: -0.3 maps to cell -1,
            // not 0. With the grid at (2,1) and cell size 1, world (14.2,7.4) gives (12,6).
            Vector2Int gridCoords = new Vector2Int(
                (int)Mathf.Floor(gridSpaceCoords.x / grid.cellSize.x),
                (int)Mathf.Floor(gridSpaceCoords.y / grid.cellSize.y)
            );
            return gridCoords;
        }

        /// <summary>
        /// Find the WorldCoordinates for the center of the cell at the specific grid coords.
        /// $cellCoords(4,5)$ -> $worldCoords(4.5f, 5.5f)$
        /// </summary>
        /// <param name="gridCoords">Coordinates in Cell Space (Tile Space). </param>
        /// <returns>World Space that matches the Cell Space coords, centered on the tile.</returns>
        public static Vector3 GridCoordsToWorldCoords(Vector2 gridCoords) {

            Grid grid = GameManager.Instance.GameGrid;

            // Inverse of WorldCoordsToGridCoords, returning the cell centre. With cell size 1 and
            // the grid at the origin, (4,5) gives (4.5,5.5,0). z is always 0.
            float x = gridCoords.x * grid.cellSize.x;
            float y = gridCoords.y * grid.cellSize.y;

            x += 0.5f * grid.cellSize.x;      // now make it the center of the grid
            y += 0.5f * grid.cellSize.y;

            x += grid.transform.position.x;    // now consider where the tilemap anchor is relative to the world
            y += grid.transform.position.y;


            return new Vector3(x, y, 0);
        }
    }
}
