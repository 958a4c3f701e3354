using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Cellular automaton over a tilemap: one call plays one generation, with the rules given as
/// delegates by the caller.
/// </summary>
public class GameOfLife
{
    /// <summary>
    /// Rule for one cell: 0 leaves it as it is, any other state replaces it with
    /// GetNewTileFromState(state).
    /// </summary>
    public delegate int MutateTileToState(TileBase tile, List<TileBase> orthogonalNeighbors, List<TileBase> allNeighbors);

    /// <summary>
    /// The tile for a non-zero state; null empties the cell.
    /// </summary>
    public delegate TileBase GetNewTileFromState(int state);

    /// <summary>
    /// Plays one generation over the cells -bound..bound on both axes. Every result is worked out
    /// from the map as it was before the generation, and only then are the changes written.
    /// Neighbours are read from the map as it is, so cells outside the bound count too (empty,
    /// unless something was set there).
    ///
    /// orthogonalNeighbors is up, right, down, left, so indices 0 and 2 are the vertical axis and
    /// 1 and 3 the horizontal one. allNeighbors runs clockwise from up: up, up-right, right,
    /// down-right, down, down-left, left, up-left.
    ///
    /// With includeEmptyNeighbors the lists always hold 4 and 8 entries in that order, an empty
    /// cell being null, so a rule may count empty neighbours and read a neighbour by index
    /// (FloorGeneration.CleanupWallsAndDoors does both). Without it the lists hold only the
    /// neighbours that have a tile, in the same relative order, so their Count is the number of
    /// filled neighbours.
    /// </summary>
    public static void PlayGame(Tilemap tilemap, int bound, bool includeEmptyNeighbors, MutateTileToState mutate, GetNewTileFromState getNewTile)
    {
        List<Vector3Int> changedCells = new List<Vector3Int>();
        List<int> newStates = new List<int>();

        for (int x = -bound; x <= bound; x++)
        {
            for (int y = -bound; y <= bound; y++)
            {
                List<TileBase> orthogonal = new List<TileBase>();
                List<TileBase> all = new List<TileBase>();
                for (int i = 0; i < ClockwiseX.Length; i++)
                {
                    TileBase neighbor = tilemap.GetTile(new Vector3Int(x + ClockwiseX[i], y + ClockwiseY[i], 0));
                    if (neighbor == null && !includeEmptyNeighbors)
                    {
                        continue;
                    }
                    all.Add(neighbor);
                    // Even positions of the clockwise ring are the orthogonal ones.
                    if (i % 2 == 0)
                    {
                        orthogonal.Add(neighbor);
                    }
                }

                Vector3Int cell = new Vector3Int(x, y, 0);
                int state = mutate(tilemap.GetTile(cell), orthogonal, all);
                if (state != 0)
                {
                    changedCells.Add(cell);
                    newStates.Add(state);
                }
            }
        }

        for (int i = 0; i < changedCells.Count; i++)
        {
            tilemap.SetTile(changedCells[i], getNewTile(newStates[i]));
        }
    }

    /// <summary>
    /// Offsets of the eight neighbours, clockwise from up.
    /// </summary>
    private static readonly int[] ClockwiseX = { 0, 1, 1, 1, 0, -1, -1, -1 };
    private static readonly int[] ClockwiseY = { 1, 1, 0, -1, -1, -1, 0, 1 };
}
