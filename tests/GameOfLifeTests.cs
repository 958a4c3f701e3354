using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class GameOfLifeTests
{
    [Fact]
    public void OneGenerationReadsTheMapAsItWasBefore()
    {
        Tilemap map = new GameObject("map").AddComponent<Tilemap>();
        Tile wall = new Tile();
        map.SetTile(new Vector3Int(0, 0, 0), wall);
        // Every empty cell next to a wall becomes a wall; read in order, the change would spread.
        GameOfLife.PlayGame(map, 2, true,
            (tile, ortho, all) => tile == null && ortho.Contains(wall) ? 1 : 0,
            state => wall);
        Assert.Equal(wall, map.GetTile(new Vector3Int(1, 0, 0)));
        Assert.Null(map.GetTile(new Vector3Int(2, 0, 0)));
    }
}
