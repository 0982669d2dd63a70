// Stand-in for the spine-unity runtime: SkeletonRenderer, SkeletonAnimation, SkeletonAnimator and the
// SetColor extension. Nothing is drawn; the skeleton data comes from fields the host fills.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        // Host-filled description of the skeleton data (what the SkeletonDataAsset holds in Unity):
        // animationNames[i] lasts animationDurations[i] seconds (SkeletonData.DefaultDuration when missing);
        // event eventNames[i] fires in animation eventAnimations[i] at eventTimes[i] seconds.
        public string[] animationNames;
        public float[] animationDurations;
        public string[] eventAnimations;
        public string[] eventNames;
        public float[] eventTimes;

        private Skeleton skeletonInstance;

        public Skeleton skeleton
        {
            get
            {
                if (skeletonInstance == null)
                {
                    skeletonInstance = new Skeleton(BuildData());
                }
                return skeletonInstance;
            }
        }

        private SkeletonData BuildData()
        {
            SkeletonData data = new SkeletonData();
            if (animationNames != null)
            {
                for (int i = 0; i < animationNames.Length; i++)
                {
                    bool hasDuration = animationDurations != null && i < animationDurations.Length;
                    data.AddAnimation(animationNames[i], hasDuration ? animationDurations[i] : SkeletonData.DefaultDuration);
                }
            }
            if (eventNames != null && eventAnimations != null && eventTimes != null)
            {
                for (int i = 0; i < eventNames.Length && i < eventAnimations.Length && i < eventTimes.Length; i++)
                {
                    data.AddEvent(eventAnimations[i], eventNames[i], eventTimes[i]);
                }
            }
            return data;
        }
    }

    // Plays on track 0 the host-filled initialAnimation (looping when initialLoop) as soon as its state is
    // made, and advances the state once a frame, while active and enabled, by the scaled frame time times
    // timeScale (and each entry's own timeScale).
    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        public string initialAnimation;
        public bool initialLoop;

        private AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    state = new AnimationState(skeleton.Data);
                    if (!string.IsNullOrEmpty(initialAnimation))
                    {
                        state.SetAnimation(0, initialAnimation, initialLoop);
                    }
                }
                return state;
            }
        }

        // The animation playing on track 0 (initialAnimation before anything plays); setting it plays it
        // looping on track 0.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry != null ? entry.Animation.Name : initialAnimation;
            }
            set
            {
                AnimationState.SetAnimation(0, value, true);
            }
        }

        private void OnEnable()
        {
            Engine.Tick -= Advance;
            Engine.Tick += Advance;
        }

        private void OnDisable()
        {
            Engine.Tick -= Advance;
        }

        private void OnDestroy()
        {
            Engine.Tick -= Advance;
        }

        private void Advance(float scaledDelta, float unscaledDelta)
        {
            if (this == null)
            {
                Engine.Tick -= Advance;
                return;
            }
            AnimationState.Update(scaledDelta * timeScale);
        }
    }

    // Driven by an Animator in Unity; here it only carries the skeleton.
    public class SkeletonAnimator : SkeletonRenderer
    {
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
