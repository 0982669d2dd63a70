// Stand-in for the spine-unity SetColor extension where files without `using Spine.Unity;` find it (the
// global namespace, as in old spine-unity): BCharacterMove.cs calls skeleton.SetColor with only UnityEngine
// imported. Global-namespace extensions are looked up before imported ones, so there is no ambiguity.
using UnityEngine;

public static class SpineGlobalSkeletonExtensions
{
    public static void SetColor(this Spine.Skeleton skeleton, Color color)
    {
        Spine.Unity.SkeletonExtensions.SetColor(skeleton, color);
    }
}
