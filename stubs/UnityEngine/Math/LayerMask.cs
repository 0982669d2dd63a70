// Stand-in for UnityEngine.LayerMask (layer names mapped to numbers by a fixed table).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Enemy", 8 },
            { "Player", 9 },
            { "PlayerDecoy", 10 },
            { "OnlyHitPlayer", 11 },
            { "EnemyProjectile", 12 },
            { "PlayerProjectile", 13 },
            { "Environment", 14 },
        };

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            return layerName != null && Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static string LayerToName(int layer)
        {
            foreach (KeyValuePair<string, int> pair in Layers)
            {
                if (pair.Value == layer)
                {
                    return pair.Key;
                }
            }
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
