/*
 * A Graphic that builds an empty mesh and ignores dirty notifications, so it can receive UI
 * raycasts without drawing anything.
 */
using UnityEngine.UI;

public class BNonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }
    
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
