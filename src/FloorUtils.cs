using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Singleton, built on first use, with the floor's grid helpers: cell distances, neighbours, path
/// finding on the functional tilemap and the step animation of floor objects. It needs no scene
/// object; the coroutine runs on whichever MonoBehaviour starts or awaits it.
/// </summary>
public class FloorUtils
{
    private static FloorUtils _instance;

    /// <summary>
    /// Added to a cell's world centre wherever a floor object (player, monster, shopkeeper, awoken
    /// symbol) is placed, so the figure stands a little up in its cell. Both parts stay under half a
    /// cell, so the object's position still converts back to its own cell.
    /// </summary>
    public static Vector3 PrefabOffset = new Vector3(0f, 0.25f, 0f);

    public static FloorUtils Instance
    {
        get
        {
            if (_instance == null)
                _instance = new FloorUtils();
            return _instance;
        }
    }

    /// <summary>
    /// Straight-line (Euclidean) distance between two cells. For example (0,0) to (3,4) is 5.
    /// </summary>
    public static float RealDistBetween(Vector2Int a, Vector2Int b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// The four cells sharing a side with coords, in the order up, right, down, left.
    /// </summary>
    public List<Vector2Int> getOrthoAdjacentSquares(Vector2Int coords)
    {
        return new List<Vector2Int>() {
            new Vector2Int(coords.x, coords.y + 1),
            new Vector2Int(coords.x + 1, coords.y),
            new Vector2Int(coords.x, coords.y - 1),
            new Vector2Int(coords.x - 1, coords.y)
        };
    }

    /// <summary>
    /// Shortest path over orthogonal steps on the functional tilemap (breadth-first search). The
    /// list starts with the first step and ends with to; it is empty when to is from or cannot be
    /// reached. Steps before the last go only through cells a walker can enter (see
    /// canWalkThrough); the last cell may be anything, such as the chest, pot, stairs or
    /// shopkeeper that was tapped. The search stays within the generated floor,
    /// -GetMaxBound()..GetMaxBound() on both axes, so an unreachable target ends it.
    /// </summary>
    public List<Vector2Int> FindPath(Vector2Int from, Vector2Int to)
    {
        List<Vector2Int> path = new List<Vector2Int>();
        int bound = FloorGeneration.GetMaxBound();
        if (from == to || !isWithin(to, bound))
        {
            return path;
        }

        // Each reached cell maps to the cell it was reached from.
        Dictionary<Vector2Int, Vector2Int> cameFrom = new Dictionary<Vector2Int, Vector2Int>();
        Queue<Vector2Int> frontier = new Queue<Vector2Int>();
        cameFrom[from] = from;
        frontier.Enqueue(from);

        while (frontier.Count > 0)
        {
            Vector2Int cell = frontier.Dequeue();
            foreach (Vector2Int next in getOrthoAdjacentSquares(cell))
            {
                if (cameFrom.ContainsKey(next) || !isWithin(next, bound))
                {
                    continue;
                }
                if (next == to)
                {
                    cameFrom[next] = cell;
                    // Walk back from the target; from itself is not part of the path.
                    for (Vector2Int step = to; step != from; step = cameFrom[step])
                    {
                        path.Add(step);
                    }
                    path.Reverse();
                    return path;
                }
                if (canWalkThrough(next))
                {
                    cameFrom[next] = cell;
                    frontier.Enqueue(next);
                }
            }
        }
        return path;
    }

    private static bool isWithin(Vector2Int cell, int bound)
    {
        return cell.x >= -bound && cell.x <= bound && cell.y >= -bound && cell.y <= bound;
    }

    /// <summary>
    /// A path may pass through an empty cell, a door that is not locked (a door tile without an
    /// entry in Doors counts as a new, unlocked Door), a shop item or a signpost:
    /// moveCharacterAlongPath steps onto those and goes on, opening only the dialog of the last
    /// one. Walls, torches, chests, pots, stairs and the shopkeeper only end a path. Monsters are
    /// not obstacles here: walking into one starts its battle.
    /// </summary>
    private bool canWalkThrough(Vector2Int cell)
    {
        TileBase tile = GameManager.FunctionalTilemap.GetTile(new Vector3Int(cell.x, cell.y, 0));
        if (tile == null)
        {
            return true;
        }
        if (tile == FunctionalTileTypes.Instance.DoorTile)
        {
            Door door = null;
            Dictionary<Vector2Int, Door> doors = LevelStateManager.Instance.Doors;
            if (doors != null)
            {
                doors.TryGetValue(cell, out door);
            }
            return door == null || !door.locked;
        }
        return tile == FunctionalTileTypes.Instance.BuyableItemTile
            || tile == FunctionalTileTypes.Instance.SignpostTile;
    }

    /// <summary>
    /// Coroutine moving floorObject in a straight line to target over speed frames (rounded up),
    /// ending with it exactly there, so a larger speed is a longer move. It stops early if the
    /// object is destroyed on the way.
    /// </summary>
    public IEnumerator MoveFloorObject(GameObject floorObject, Vector3 target, float speed)
    {
        Vector3 start = floorObject.transform.position;
        int frames = Mathf.CeilToInt(speed);
        for (int i = 1; i <= frames; i++)
        {
            yield return null;
            if (floorObject == null)
            {
                yield break;
            }
            floorObject.transform.position = start + (target - start) * ((float)i / frames);
        }
        floorObject.transform.position = target;
    }
}
