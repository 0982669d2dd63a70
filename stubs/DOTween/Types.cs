// Stand-in for DOTween's delegates, enums and plug-in option types (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options).
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        OutQuad = 6,
        InOutQuad = 7,
        InBack = 26,
        OutBack = 27,
        InOutBack = 28,
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1,
        Incremental = 2,
    }

    /// <summary>
    /// Unlike DOTween, whose UpdateType also has Late and Manual, this stub offers only Normal and
    /// Fixed.
    /// </summary>
    public enum UpdateType
    {
        Normal = 0,
        Fixed = 2,
    }

    public enum RotateMode
    {
        Fast = 0,
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}
