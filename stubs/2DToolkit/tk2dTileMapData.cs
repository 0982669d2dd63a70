// Stand-in for 2D Toolkit's tile map data asset: tile size plus, filled by the host, which tile ids are
// solid (a box collider per tile) and which prefab each tile id places.
using UnityEngine;

public class tk2dTileMapData : ScriptableObject
{
    public Vector3 tileSize = new Vector3(1f, 1f, 0f);
    public bool[] solidTiles;
    public GameObject[] tilePrefabs;
}
