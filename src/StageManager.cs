/*
 * Builds a stage from YAML map data loaded from resources. It positions the camera, the level
 * bounds and the start, goal, switch, cannon and drain objects. It then instantiates blocks, the
 * key, coins, enemies and sprite tiles at grid positions scaled to world units. Every spawned
 * object is tracked in stageTiles, so the next Load destroys it first. platformBlocks holds only
 * the blocks whose sprites act as a debug overlay toggled by ShowDebugData. Awake must run before
 * Load because it creates the parent object and the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using YamlDotNet.Serialization;
using Sirenix.OdinInspector;

public class StageManager : SerializedMonoBehaviour
{
    /// <summary>
    /// Entries after an explicit value continue from it: OneWayBlock is 1, Key is 11, TopBorder 17,
    /// TopLadder 25 and RightBorder 26.
    /// </summary>
    public enum Platform
    {
        RegularBlock = 0,
        OneWayBlock,
        Ladder,
        OneWayLadder,
        KillPlayerBlock,
        Fall = 5,

        Coins = 10,
        Key,

        TopLeftBoder = 16,
        TopBorder,
        TopRightBorder,

        LeftBoder = 24,
        TopLadder,
        RightBorder
    }
    public enum EnemyName
    {
        Snake,
        Bat,
        Skull,
        DamageBall,
    }

    private class ImageTile
    {
        public string Layer { get; set; }
        public List<int> Values { get; set; }
    }

    private class YamlMapData
    {
        public class EnemyGrid
        {
            public SerializeTypes.SVector2 Grid { get; set; }
            public EnemyName Name { get; set; }
        }

        public SerializeTypes.SVector2 StageSize { get; set; }
        public SerializeTypes.SVector2 Start { get; set; }
        public SerializeTypes.SVector2 Goal { get; set; }
        public SerializeTypes.SVector2 Key { get; set; }
        public SerializeTypes.SVector2 Switch { get; set; }
        public SerializeTypes.SVector2 Cannon { get; set; }
        public SerializeTypes.SVector2 Drain { get; set; }
        public SerializeTypes.SVector2 PlayerSpawn { get; set; }
        public Dictionary<int, SerializeTypes.SVector2> Checkpoints { get; set; }
        public Dictionary<int, SerializeTypes.SVector2> Npc { get; set; }
        public Dictionary<int, SerializeTypes.SVector2> Event { get; set; }

        public List<SerializeTypes.SVector2> Regular { get; set; }
        public List<SerializeTypes.SVector2> OneWay { get; set; }
        public List<SerializeTypes.SVector2> Ladder { get; set; }
        public List<SerializeTypes.SVector2> OneWayLadder { get; set; }
        public List<SerializeTypes.SVector2> KillPlayerBlock { get; set; }
        public List<SerializeTypes.SVector2> Fall { get; set; }
        public List<SerializeTypes.SVector2> Coin { get; set; }

        public List<SerializeTypes.SVector2> TopLeftBorder { get; set; }
        public List<SerializeTypes.SVector2> TopBorder { get; set; }
        public List<SerializeTypes.SVector2> TopRightBorder { get; set; }
        public List<SerializeTypes.SVector2> LeftBorder { get; set; }
        public List<SerializeTypes.SVector2> TopLadder { get; set; }
        public List<SerializeTypes.SVector2> RightBorder { get; set; }

        public List<EnemyGrid> Enemies { get; set; }
        public List<ImageTile> Tiles { get; set; }
    }

    public GameObject LevelStart;
    public GameObject LevelGoal;
    public GameObject Switch;
    public GameObject Cannon;
    public GameObject Drain;
    public MwLevelManager MwLevelManager;
    public Dictionary<Platform, GameObject> PlatformPrefabs;
    public Dictionary<EnemyName, GameObject> EnemyPrefabs;
    public List<Sprite> TileImagePrefabs;
    /// <summary>
    /// Maps a tile's layer name to its sortingOrder inside the Platforms sorting layer, where
    /// higher values draw in front. A layer name not listed here makes DrawImageTiles throw
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, int> layerNameDepth = new Dictionary<string, int>
    {
        { "Platform", 0 },
        { "MiddleBackground", -1 },
        { "FlowerBackground", -2 },
        { "Background", -3 },
        { "BackBackground", -4 },
    };

    private GameObject tilesParent;
    private List<GameObject> platformBlocks;
    private List<GameObject> stageTiles;

    private void Awake()
    {
        tilesParent = new GameObject("Tiles");
        platformBlocks = new List<GameObject>();
        stageTiles = new List<GameObject>();
    }
    /// <summary>
    /// Scales x and y by the grid ratios and keeps z; for example, grid (3, 2) becomes
    /// (3·GridRatioX, 2·GridRatioY, 0).
    /// </summary>
    public static Vector3 FixedGrid(Vector3 value)
    {
        return new Vector3(value.x * Constant.GridRatioX, value.y * Constant.GridRatioY, value.z);
    }
    /// <summary>
    /// The getter reads only the first block's renderer, which matches the rest because the setter
    /// writes all of them together. It needs at least one platform block to exist.
    /// </summary>
    public bool ShowDebugData
    {
        get
        {
            return platformBlocks[0].GetComponent<SpriteRenderer>().enabled;
        }
        set
        {
            foreach (var block in platformBlocks)
            {
                block.GetComponent<SpriteRenderer>().enabled = value;
            }
        }
    }

    public List<GameObject> Enemies { get; set; }

    private void ClearTiles()
    {
        foreach (var b in stageTiles)
        {
            Destroy(b);
        }
        // Destroy removes the objects at the end of the frame, and the list is emptied at once so
        // new spawns start from zero.
        stageTiles.Clear();
        // Enemies, coins and the key go with the tiles; the owner sets a new Enemies list before Load.
        platformBlocks.Clear();
    }
    public void Load(string path)
    {
        ClearTiles();

        var data = YamlAccessor.LoadFromResources<YamlMapData>(path);

        // Centres the camera on the stage, shifted half a cell left like the level bounds, then
        // adds the offset. For example, a 20×10 stage centres at (9.5·GridRatioX, 5·GridRatioY)
        // before the offset.
        Camera.main.transform.position = FixedGrid(data.StageSize) / 2 + Vector3.left * Constant.GridRatioX * 0.5f + Constant.CameraOffset;
        MwLevelManager.StageSize = data.StageSize;

        LevelStart.transform.position = FixedGrid(data.Start);
        LevelGoal.transform.position = FixedGrid(data.Goal);
        Switch.transform.position = FixedGrid(data.Switch);
        Cannon.transform.position = FixedGrid(data.Cannon);
        Drain.transform.position = FixedGrid(data.Drain);

        PlaceBlocks(data.Regular, PlatformPrefabs[Platform.RegularBlock]);
        PlaceBlocks(data.OneWay, PlatformPrefabs[Platform.OneWayBlock]);
        PlaceBlocks(data.Ladder, PlatformPrefabs[Platform.Ladder]);
        PlaceBlocks(data.OneWayLadder, PlatformPrefabs[Platform.OneWayLadder]);
        PlaceBlocks(data.KillPlayerBlock, PlatformPrefabs[Platform.KillPlayerBlock]);
        // Fall blocks are cleared with the stage but kept out of platformBlocks, so the debug
        // toggle leaves them untouched.
        PlaceBlocks(data.Fall, PlatformPrefabs[Platform.Fall], false);
        PlaceBlocks(data.TopLeftBorder, PlatformPrefabs[Platform.TopLeftBoder]);
        PlaceBlocks(data.TopBorder, PlatformPrefabs[Platform.TopBorder]);
        PlaceBlocks(data.TopRightBorder, PlatformPrefabs[Platform.TopRightBorder]);
        PlaceBlocks(data.LeftBorder, PlatformPrefabs[Platform.LeftBoder]);
        PlaceBlocks(data.TopLadder, PlatformPrefabs[Platform.TopLadder]);
        PlaceBlocks(data.RightBorder, PlatformPrefabs[Platform.RightBorder]);
        // The key is handed to the goal, whose Update opens the door once this object becomes
        // inactive.
        var key = PlaceKey(data.Key, PlatformPrefabs[Platform.Key]);
        stageTiles.Add(key);
        LevelGoal.GetComponent<LevelGoal>().KeyItem = key;

        PlaceCoins(data.Coin, PlatformPrefabs[Platform.Coins]);
        PlaceEnemies(data.Enemies);

        DrawImageTiles(data.Tiles, TileImagePrefabs);

        // Runs after all spawning, so every platform block placed above starts hidden.
        ShowDebugData = false;
    }
    /// <summary>
    /// Places one instance per grid cell under tilesParent and records each for cleanup;
    /// isPlatformBlock also adds it to the debug overlay. A null list places nothing.
    /// </summary>
    private void PlaceBlocks(List<SerializeTypes.SVector2> grids, GameObject prefab, bool isPlatformBlock = true)
    {
        if (grids == null)
        {
            return;
        }
        foreach (var grid in grids)
        {
            var block = Instantiate(prefab, new Vector3(grid.x * Constant.GridRatioX, grid.y * Constant.GridRatioY, 0), Quaternion.identity, tilesParent.transform);
            stageTiles.Add(block);
            if (isPlatformBlock)
            {
                platformBlocks.Add(block);
            }
        }
    }
    private GameObject PlaceKey(SerializeTypes.SVector2 grid, GameObject prefab)
    {
        // The key is lifted a fixed 0.5 world units, not scaled by GridRatioY; coins use the same
        // lift.
        return Instantiate(prefab, new Vector3(grid.x * Constant.GridRatioX, grid.y * Constant.GridRatioY + 0.5f, 0), Quaternion.identity, tilesParent.transform);
    }
    private void PlaceCoins(List<SerializeTypes.SVector2> grids, GameObject prefab)
    {
        if (grids == null)
        {
            return;
        }
        foreach (var grid in grids)
        {
            stageTiles.Add(Instantiate(prefab, new Vector3(grid.x * Constant.GridRatioX, grid.y * Constant.GridRatioY + 0.5f, 0), Quaternion.identity, tilesParent.transform));
        }
    }
    private void PlaceEnemies(List<YamlMapData.EnemyGrid> enemyGrids)
    {
        if (enemyGrids == null)
        {
            return;
        }
        foreach (var enemy in enemyGrids)
        {
            // Enemies are created at the scene root rather than under tilesParent and are lifted
            // half a grid cell. Each one is added to both Enemies and stageTiles. An enemy name
            // with no prefab entry throws.
            var enemyObject = Instantiate(EnemyPrefabs[enemy.Name]);
            enemyObject.transform.position = FixedGrid(enemy.Grid) + Vector3.up * Constant.GridRatioY * 0.5f;
            Enemies.Add(enemyObject);
            stageTiles.Add(enemyObject);
        }
    }
    private void DrawImageTiles(List<ImageTile> tiles, List<Sprite> sprites)
    {
        if (tiles == null)
        {
            return;
        }
        foreach (var tile in tiles)
        {
            // Values[0] is the sprite index, and Values[1] and Values[2] are grid x and y; for
            // example, [4, 7, 3] draws sprite 4 at FixedGrid(7, 3).
            var index = tile.Values[0];
            var layer = layerNameDepth[tile.Layer];
            var tileObject = new GameObject("Tile");
            tileObject.transform.parent = tilesParent.transform;
            var renderer = tileObject.AddComponent<SpriteRenderer>();
            renderer.sortingLayerName = "Platforms";
            renderer.sortingOrder = layer;
            renderer.sprite = sprites[index];
            // Setting position after parenting places the tile in world space wherever tilesParent
            // sits.
            tileObject.transform.position = FixedGrid(new Vector3(tile.Values[1], tile.Values[2]));

            stageTiles.Add(tileObject);
        }
    }
}
