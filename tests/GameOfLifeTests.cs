using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class GameOfLifeTests : GameTest
{
    private static readonly Tile Wall = FunctionalTileTypes.Instance.WallTile, Door = FunctionalTileTypes.Instance.DoorTile;

    private static void Cleanup(Tilemap map) =>
        GameOfLife.PlayGame(map, 6, true, FloorGeneration.Instance.CleanupWallsAndDoors, FloorGeneration.Instance.GetCleanupWallsAndDoorsTiles);

    [Fact]
    public void CleanupHollowsSolidRockInOneGenerationFromTheMapAsItWas()
    {
        Tilemap map = new GameObject("map").AddComponent<Tilemap>();
        for (int x = -2; x <= 2; x++)
            for (int y = -2; y <= 2; y++)
                map.SetTile(new Vector3Int(x, y, 0), Wall);
        Cleanup(map);
        // Every wall with eight filled neighbours empties, not only the first one visited.
        for (int x = -1; x <= 1; x++)
            for (int y = -1; y <= 1; y++)
                Assert.Null(map.GetTile(new Vector3Int(x, y, 0)));
        Assert.Equal(Wall, map.GetTile(new Vector3Int(2, 0, 0)));
    }

    [Fact]
    public void CleanupKeepsDoorsBetweenTwoWallsOnly()
    {
        Tilemap map = new GameObject("map").AddComponent<Tilemap>();
        // A door in a wall line, a pair of doors in a wall column, and a door at a wall's end.
        foreach (int x in new[] { -1, 1, 3 }) map.SetTile(new Vector3Int(x, 0, 0), Wall);
        map.SetTile(new Vector3Int(0, 0, 0), Door);
        map.SetTile(new Vector3Int(4, 0, 0), Door);
        foreach (int y in new[] { -3, 0 }) map.SetTile(new Vector3Int(-4, y, 0), Wall);
        map.SetTile(new Vector3Int(-4, -2, 0), Door);
        map.SetTile(new Vector3Int(-4, -1, 0), Door);
        Cleanup(map);
        Assert.Equal(Door, map.GetTile(new Vector3Int(0, 0, 0)));
        Assert.Null(map.GetTile(new Vector3Int(4, 0, 0)));
        Assert.Equal(Wall, map.GetTile(new Vector3Int(-4, -2, 0)));
        Assert.Equal(Wall, map.GetTile(new Vector3Int(-4, -1, 0)));
    }
}
