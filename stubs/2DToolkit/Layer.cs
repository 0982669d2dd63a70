// Stand-in for 2D Toolkit's tile map layer: the tile ids (-1 = empty) and tile flags of one layer, row by row.
using System;

namespace tk2dRuntime.TileMap
{
    [Serializable]
    public class Layer
    {
        public int[] tiles;
        public int[] flags;
    }
}
