// Stand-in for 2D Toolkit's sprites: they keep their colour and draw nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private Color _color = Color.white;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}
