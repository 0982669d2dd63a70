// Stand-in for 2D Toolkit's tile map: tile ids and flags per layer and cell (empty = -1). Build/ForceBuild
// make, under renderData, a static one-tile BoxCollider2D for each solid tile and an instance of each tile's
// prefab; nothing is drawn. All state is in serialized fields, so an instantiated map keeps it.
using System;
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using UnityEngine;

[Flags]
public enum tk2dTileFlags
{
    /// <summary>
    /// Only FlipX is declared here, and it is the only flag Build reads. 2D Toolkit's tk2dTileFlags
    /// also has FlipY and Rot90, and this stub never applies those to a placed instance.
    /// </summary>
    FlipX = 0x01000000,
}

public class tk2dTileMap : MonoBehaviour
{
    [Serializable]
    public class TilemapPrefabInstance
    {
        public int x;
        public int y;
        public int layer;
        public GameObject instance;
        // The tile id the instance was made for (not in 2D Toolkit): a rebuild keeps instances whose tile is unchanged.
        public int tile;
    }

    public tk2dTileMapData data;
    public GameObject renderData;
    public int width;
    public int height;
    public Layer[] Layers = new Layer[0];

    [SerializeField] private List<TilemapPrefabInstance> tilePrefabsList = new List<TilemapPrefabInstance>();
    [SerializeField] private List<GameObject> tileColliders = new List<GameObject>();

    public List<TilemapPrefabInstance> TilePrefabsList
    {
        get { return tilePrefabsList; }
    }

    public int GetTile(int x, int y, int layer)
    {
        Layer l = GetLayer(x, y, layer, false);
        return l != null ? l.tiles[y * width + x] : -1;
    }

    public void SetTile(int x, int y, int layer, int tile)
    {
        Layer l = GetLayer(x, y, layer, true);
        if (l != null)
        {
            l.tiles[y * width + x] = tile;
        }
    }

    public void SetTileFlags(int x, int y, int layer, tk2dTileFlags flags)
    {
        Layer l = GetLayer(x, y, layer, true);
        if (l != null)
        {
            l.flags[y * width + x] = (int)flags;
        }
    }

    public void ForceBuild()
    {
        // Here this just calls Build, so prefab instances whose cell still holds the same tile are
        // kept. 2D Toolkit's ForceBuild instead rebuilds the whole map.
        Build();
    }

    // Replaces the colliders of the last build and the prefab instances whose cell changed or that were
    // destroyed; a cell's objects sit at (x * tileSize.x, y * tileSize.y) under renderData.
    public void Build()
    {
        if (renderData == null)
        {
            renderData = new GameObject(name + " Render Data");
            renderData.transform.SetParent(transform, false);
        }
        foreach (GameObject tileCollider in tileColliders)
        {
            if (tileCollider != null)
            {
                Destroy(tileCollider);
            }
        }
        tileColliders.Clear();

        HashSet<(int, int, int)> kept = new HashSet<(int, int, int)>();
        List<TilemapPrefabInstance> instances = new List<TilemapPrefabInstance>();
        foreach (TilemapPrefabInstance item in tilePrefabsList)
        {
            if (item.instance != null && GetTile(item.x, item.y, item.layer) == item.tile && kept.Add((item.x, item.y, item.layer)))
            {
                instances.Add(item);
            }
            else if (item.instance != null)
            {
                Destroy(item.instance);
            }
        }

        Vector3 tileSize = data != null ? data.tileSize : new Vector3(1f, 1f, 0f);
        int layerCount = Layers != null ? Layers.Length : 0;
        for (int layer = 0; layer < layerCount; layer++)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int tile = GetTile(x, y, layer);
                    if (tile < 0 || data == null)
                    {
                        continue;
                    }
                    Vector3 position = new Vector3(x * tileSize.x, y * tileSize.y, 0f);
                    if (data.solidTiles != null && tile < data.solidTiles.Length && data.solidTiles[tile])
                    {
                        GameObject tileCollider = new GameObject("Tile " + x + "," + y);
                        tileCollider.layer = renderData.layer;
                        tileCollider.transform.SetParent(renderData.transform, false);
                        tileCollider.transform.localPosition = position;
                        tileCollider.AddComponent<BoxCollider2D>().size = new Vector2(tileSize.x, tileSize.y);
                        tileColliders.Add(tileCollider);
                    }
                    GameObject prefab = data.tilePrefabs != null && tile < data.tilePrefabs.Length ? data.tilePrefabs[tile] : null;
                    if (prefab != null && !kept.Contains((x, y, layer)))
                    {
                        GameObject instance = Instantiate(prefab);
                        instance.transform.SetParent(renderData.transform, false);
                        instance.transform.localPosition = position;
                        if ((GetTileFlags(x, y, layer) & tk2dTileFlags.FlipX) != 0)
                        {
                            Vector3 scale = instance.transform.localScale;
                            scale.x = -scale.x;
                            instance.transform.localScale = scale;
                        }
                        instances.Add(new TilemapPrefabInstance { x = x, y = y, layer = layer, instance = instance, tile = tile });
                    }
                }
            }
        }
        tilePrefabsList = instances;
    }

    private tk2dTileFlags GetTileFlags(int x, int y, int layer)
    {
        Layer l = GetLayer(x, y, layer, false);
        return l != null ? (tk2dTileFlags)l.flags[y * width + x] : 0;
    }

    // The layer's arrays for a cell inside the map; with create, missing layers and arrays are made (all empty).
    private Layer GetLayer(int x, int y, int layer, bool create)
    {
        if (x < 0 || x >= width || y < 0 || y >= height || layer < 0)
        {
            return null;
        }
        if (Layers == null || layer >= Layers.Length)
        {
            if (!create)
            {
                return null;
            }
            Layer[] grown = new Layer[layer + 1];
            if (Layers != null)
            {
                Array.Copy(Layers, grown, Layers.Length);
            }
            Layers = grown;
        }
        Layer l = Layers[layer];
        if (l == null || l.tiles == null || l.tiles.Length != width * height)
        {
            if (!create)
            {
                return null;
            }
            if (l == null)
            {
                l = new Layer();
                Layers[layer] = l;
            }
            l.tiles = new int[width * height];
            for (int i = 0; i < l.tiles.Length; i++)
            {
                l.tiles[i] = -1;
            }
        }
        if (l.flags == null || l.flags.Length != width * height)
        {
            l.flags = new int[width * height];
        }
        return l;
    }
}
