using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>What a player would see on the screen, as text: the engine's listing of the scene.</summary>
public static class ScreenText
{
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder(Engine.Describe());
        if (Engine.ActiveScene == "Floor") FloorMap(sb, 10);
        BattleObjects.Describe(sb);
        return sb.ToString();
    }

    private const string Legend = "legend: @ you, m monster asleep, M monster awake, # wall, + closed door, / open door, C chest, c opened chest, o pot, ? sign, < stairs up, > stairs down, $ shop item, S shopkeeper, x target, . floor, blank: dark";

    /// <summary>The floor around the player while it is on screen (not in a battle), as a grid of characters, top row first.</summary>
    private static void FloorMap(StringBuilder sb, int radius)
    {
        PlayerCharacterController player = PlayerCharacterController.Instance;
        if (player == null || !player.floorCamera.activeInHierarchy || LevelStateManager.Instance.Encounters == null || LightingManager.Instance.currentVisibleTiles == null) return;
        Vector2Int p = player.PlayerCurrentCoords;
        Vector3 w = DivineFavor.TilemapUtils.GridCoordsToWorldCoords(p);
        Camera camera = player.myCam;
        sb.Append(string.Format(CultureInfo.InvariantCulture, "floor {0}/{1}, player cell {2} {3} at world point {4:0.##} {5:0.##}; cell x y is at world point x+0.5 y+0.5; camera at {6:0.##} {7:0.##}, size {8:0.##}\n",
            GameManager.Instance.CurrentGameState.CurrentFloor + 1, GameManager.totalFloors, p.x, p.y, w.x, w.y, camera.transform.position.x, camera.transform.position.y, camera.orthographicSize));
        sb.Append("map x ").Append(p.x - radius).Append("..").Append(p.x + radius).Append(" left to right (last digit above), y ").Append(p.y + radius).Append("..").Append(p.y - radius).Append(" top to bottom\n     ");
        for (int x = p.x - radius; x <= p.x + radius; x++) sb.Append(System.Math.Abs(x) % 10);
        sb.Append('\n');
        for (int y = p.y + radius; y >= p.y - radius; y--)
        {
            sb.Append(y.ToString().PadLeft(4)).Append(' ');
            for (int x = p.x - radius; x <= p.x + radius; x++) sb.Append(Cell(new Vector2Int(x, y), p));
            sb.Append('\n');
        }
        sb.Append(Legend).Append('\n');
    }

    private static char Cell(Vector2Int c, Vector2Int player)
    {
        if (c == player) return '@';
        if (!LightingManager.Instance.PlayerCanSee(c)) return ' ';
        LevelStateManager level = LevelStateManager.Instance;
        if (level.Encounters.TryGetValue(c, out Encounter monster)) return monster.State == MonsterState.Sleeping ? 'm' : 'M';
        Vector3Int cell = new Vector3Int(c.x, c.y, 0);
        TileBase tile = GameManager.FunctionalTilemap.GetTile(cell);
        FunctionalTileTypes types = FunctionalTileTypes.Instance;
        if (tile == types.WallTile) return '#';
        if (tile == types.DoorTile) return level.Doors.TryGetValue(c, out Door door) && door.open ? '/' : '+';
        if (tile == types.TreasureTile) return level.Treasures.TryGetValue(c, out Treasure chest) && chest.open ? 'c' : 'C';
        if (tile == types.BreakableTile) return 'o';
        if (tile == types.SignpostTile) return '?';
        if (tile == types.EntranceTile) return '<';
        if (tile == types.ExitTile) return '>';
        if (tile == types.BuyableItemTile) return '$';
        if (tile == types.ShopkeeperTile) return 'S';
        if (GameManager.UIIndicatorsTilemap.GetTile(cell) != null) return 'x';
        return '.';
    }
}
