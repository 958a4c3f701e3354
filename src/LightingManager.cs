/*
 * Computes what the player sees using two tilemaps: CurrentVisionMap, blurred except for squares
 * visible this turn, and ExploredMap, where FogOfWarTile marks squares still hidden.
 * UpdateLighting traces Bresenham lines from the player to every square within the vision radius.
 * plotLineOfSight clears vision along each line and reports walls and closed doors as blocking.
 * removeExtraFogOfWar then lifts fog from blocking squares near visible ones when no corner of
 * their neighborhood is fully fogged. LevelStateManager also calls LineOfSight when waking
 * monsters, which changes the same maps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Bresenhams;

public class LightingManager : MonoBehaviour
{
    public static LightingManager Instance;

    private Tilemap CurrentVisionMap;
    private Tilemap ExploredMap;
    private Tilemap FunctionalTilemap;

    public TileBase BlurredTile;
    public TileBase FogOfWarTile; // Explored but not currently visible

    /// <summary>
    /// Squares cleared this update, with repeats where lines overlap; resetCurrentVision re-blurs
    /// them at the start of the next update.
    /// </summary>
    public List<Vector2Int> currentVisibleTiles;

    /// <summary>
    /// Radius in squares; UpdateLighting traces offsets whose Euclidean distance is at most this
    /// value.
    /// </summary>
    private int visionRadius = 12;

    private void Awake()
    {
        if (Instance != this)
        {
            Destroy(Instance);
        }

        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        FunctionalTilemap = GameManager.FunctionalTilemap;
        CurrentVisionMap = GameManager.CurrentVisionTilemap;
        ExploredMap = GameManager.FogOfWarTilemap;

        // Runs after the tilemap fields are read from GameManager, since Clear writes to them.
        Clear();
    }

    public void Clear()
    {
        // Covers ten squares beyond the floor bound on every side, inclusive, so the edges start
        // blurred and fogged too.
        int maxBound = FloorGeneration.GetMaxBound() + 10;
        for (int x = -maxBound; x <= maxBound; x++)
        {
            for (int y = -maxBound; y <= maxBound; y++)
            {
                Vector3Int loc = new Vector3Int(x, y, 0);

                CurrentVisionMap.SetTile(loc, BlurredTile);
                ExploredMap.SetTile(loc, FogOfWarTile);
            }
        }

        currentVisibleTiles = new List<Vector2Int>();
    }

    void resetCurrentVision()
    {
        foreach (Vector2Int tile in currentVisibleTiles)
        {
            CurrentVisionMap.SetTile(new Vector3Int(tile.x, tile.y, 0), BlurredTile);
        }

        currentVisibleTiles = new List<Vector2Int>();
    }

    /// <summary>
    /// Returns whatever LineDrawingAlgorithm.Line returns for the line; the plotLineOfSight
    /// callback also marks every traced square visible.
    /// </summary>
    public bool LineOfSight(Vector2Int startCoords, Vector2Int endCoords)
    {
        return LineDrawingAlgorithm.Line(startCoords.x, startCoords.y, endCoords.x, endCoords.y, plotLineOfSight);
    }

    /// <summary>
    /// Marks the square visible and reports whether sight passes: walls block, doors pass only when
    /// open in LevelStateManager.Doors, and anything else passes.
    /// </summary>
    public bool plotLineOfSight(int x, int y)
    {
        CurrentVisionMap.SetTile(new Vector3Int(x, y, 0), null);
        currentVisibleTiles.Add(new Vector2Int(x, y));

        Tile currentTile = (Tile) FunctionalTilemap.GetTile(new Vector3Int(x, y, 0));
        bool res = true;

        if (currentTile == FunctionalTileTypes.Instance.WallTile)
        {
            res = false;
        }
        else if (currentTile == FunctionalTileTypes.Instance.DoorTile)
        {
            Door thisDoor;
            LevelStateManager.Instance.Doors.TryGetValue(new Vector2Int(x, y), out thisDoor);

            res = thisDoor.open;
        }

        // Passable squares lose fog, while blocking squares get fog back each time they are
        // traced, leaving removeExtraFogOfWar to decide whether to reveal them.
        ExploredMap.SetTile(new Vector3Int(x, y, 0), res ? null : FogOfWarTile);

        return res;
    }

    public void UpdateLighting(Vector2Int playerPosition)
    {
        resetCurrentVision();

        for (int x = playerPosition.x - visionRadius; x <= playerPosition.x + visionRadius; x++)
        {
            for (int y = playerPosition.y - visionRadius; y <= playerPosition.y + visionRadius; y++)
            {
                int px = playerPosition.x;
                int py = playerPosition.y;
                // Example: with radius 12, an offset of (12, 0) is traced, while (9, 9), at about
                // 12.73, is skipped, giving a circular area.
                float distance = Mathf.Sqrt((x - px) * (x - px) + (y - py) * (y - py));
                if (distance > visionRadius)
                {
                    continue;
                }

                LineDrawingAlgorithm.Line(playerPosition.x, playerPosition.y, x, y, plotLineOfSight);
            }
        }

        removeExtraFogOfWar();
    }

    private void removeExtraFogOfWar()
    {
        // Shared across the whole pass so each square is judged at most once per update.
        HashSet<Vector2Int> visited = new HashSet<Vector2Int>();

        foreach (Vector2Int loc in currentVisibleTiles)
        {
            tryRemoveExtraFOW(loc, visited);

            // Because of the math around these tiles, sometimes removing fog of war for their direct neighbors 
            // isn't enough, so we need to very actively also try to remove fog of war from them
            List<Vector2Int> orthogonalNeighbors = new List<Vector2Int>
            {
                new Vector2Int(loc.x + 1, loc.y),
                new Vector2Int(loc.x, loc.y + 1),
                new Vector2Int(loc.x - 1, loc.y),
                new Vector2Int(loc.x, loc.y - 1),
            };

            foreach (Vector2Int extra in orthogonalNeighbors)
            {
                if (hasFogOfWar(extra))
                {
                    tryRemoveExtraFOW(extra, visited);
                }
            }
        }
    }

    /// <summary>
    /// Clears fog at location unless one of the four corner triples of its neighbors is entirely
    /// fogged. The outcome depends on processing order, since an earlier clear changes hasFogOfWar
    /// for later checks.
    /// </summary>
    private void tryRemoveExtraFOW(Vector2Int location, HashSet<Vector2Int> visited)
    {
        if (visited.Contains(location))
        {
            return;
        }

        visited.Add(location);

        // We'll conveniently store this in an array so that we only have to calculate the neighbors once
        // We go in circular order, clockwise, starting with the tile to the East and ending with the tile to the Southeast
        List<Vector2Int> neighbors = new List<Vector2Int>
        {
            new Vector2Int(location.x + 1, location.y),
            new Vector2Int(location.x + 1, location.y + 1),
            new Vector2Int(location.x, location.y + 1),
            new Vector2Int(location.x - 1, location.y + 1),
            new Vector2Int(location.x - 1, location.y),
            new Vector2Int(location.x - 1, location.y - 1),
            new Vector2Int(location.x, location.y - 1),
            new Vector2Int(location.x + 1, location.y - 1),
        };

        /*Since even at the outermost part of the tilemap, 
        there's still another layer of dark behind non-visible tiles, you can remove fog of war as long as
        you're 3 of 8 directions are not verboten. Verboten, in this case, is when you have FogOfWar but no
        visible line of sight.*/

        List<List<Vector2Int>> possibleGroupings = new List<List<Vector2Int>>();

        // Stepping by two with wraparound gives four triples, (E, NE, N), (N, NW, W), (W, SW, S)
        // and (S, SE, E), the last wrapping index 8 to 0.
        for (int i = 0; i < neighbors.Count; i += 2)
        {
            List<Vector2Int> grouping = new List<Vector2Int>
            {
                neighbors[i % neighbors.Count],
                neighbors[(i + 1) % neighbors.Count],
                neighbors[(i + 2) % neighbors.Count],
            };

            possibleGroupings.Add(grouping);
        }

        bool foundValidGrouping = false;
        foreach (List<Vector2Int> attempt in possibleGroupings)
        {
            bool capableValidGrouping = true;
            foreach (Vector2Int square in attempt)
            {
                if (!hasFogOfWar(square))
                {
                    capableValidGrouping = false;
                }
            }

            if (capableValidGrouping)
            {
                foundValidGrouping = true;
                break;
            }
        }

        // Example: a wall with clear W, S and E neighbors has no fully fogged triple, so its fog
        // is removed.
        if (foundValidGrouping == false)
        {
            ExploredMap.SetTile(new Vector3Int(location.x, location.y, 0), null);
        }
    }

    private bool hasFogOfWar(Vector2Int location)
    {
        // Compares against FogOfWarTile, so a square holding any other tile, or none, counts as
        // clear.
        return ExploredMap.GetTile(new Vector3Int(location.x, location.y, 0)) == FogOfWarTile;
    }

    /// <summary>
    /// True when the square itself or any of its eight neighbors lacks fog, so a fogged wall
    /// bordering a revealed square still counts as seen.
    /// </summary>
    public bool PlayerCanSee(Vector2Int location)
    {
        if (!hasFogOfWar(location))
        {
            return true;
        }

        List<Vector2Int> neighbors = new List<Vector2Int>
        {
            new Vector2Int(location.x + 1, location.y),
            new Vector2Int(location.x + 1, location.y + 1),
            new Vector2Int(location.x, location.y + 1),
            new Vector2Int(location.x - 1, location.y + 1),
            new Vector2Int(location.x - 1, location.y),
            new Vector2Int(location.x - 1, location.y - 1),
            new Vector2Int(location.x, location.y - 1),
            new Vector2Int(location.x + 1, location.y - 1),
        };

        foreach (Vector2Int loc in neighbors)
        {
            if (!hasFogOfWar(loc)) 
            {
                return true;
            }
        }

        return false;
    }
}
