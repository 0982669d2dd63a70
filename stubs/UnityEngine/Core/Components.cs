// Stand-in for UnityEngine Renderer, MeshRenderer, Camera, Canvas, CanvasGroup, AudioClip, AudioSource, AudioRolloffMode, AudioSettings, Animator and AnimatorStateInfo (state only; nothing drawn or played).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        /// <summary>
        /// Unity sets isVisible only while some camera renders the object; this stub ignores
        /// cameras and answers true for any enabled renderer on an active object.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;

        /// <summary>A unit box at the object's position, scaled by its lossyScale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    if (c.enabled && first == null)
                    {
                        first = c;
                    }
                }
                // Unity returns null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera it found.
                return first;
            }
        }

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private Camera m_WorldCamera;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private int m_SortingOrder;

        public Camera worldCamera
        {
            get => m_WorldCamera;
            set => m_WorldCamera = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        public float planeDistance
        {
            get => m_PlaneDistance;
            set => m_PlaneDistance = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>A placeholder clip: a name and a length (default 1 s).</summary>
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public AudioClip(string name, float length = 1f)
        {
            m_Name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioSettings
    {
        /// <summary>The audio clock: unscaled time.</summary>
        public static double dspTime => Engine.s_UnscaledTime;
    }

    /// <summary>Keeps its settings and a play state; a non-looping clip stops being "playing" when its length has passed on the audio clock.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float maxDistance = 500f;
        private bool m_Playing;
        private bool m_Paused;
        private double m_Start;
        private double m_PausedAt;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused)
                {
                    return false;
                }
                double len = clip == null ? 0 : clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-3f);
                return loop || clip == null || AudioSettings.dspTime < m_Start + len;
            }
        }

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double time)
        {
            m_Playing = true;
            m_Paused = false;
            m_Start = time;
        }

        /// <summary>
        /// Plays nothing and leaves isPlaying as it was, unlike Unity, where the clip is heard once
        /// on top of whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Paused = true;
                m_PausedAt = AudioSettings.dspTime;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_Start += AudioSettings.dspTime - m_PausedAt;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        /// <summary>True for the state's name, or its "Layer.State" path.</summary>
        public bool IsName(string name) => m_Name != null && (name == m_Name || name.EndsWith("." + m_Name));
    }

    /// <summary>Keeps parameters and a current state name; the host (or a test) sets the state with SetCurrentState.</summary>
    public class Animator : Behaviour
    {
        [SerializeField] private string m_State = "";
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetCurrentState(string stateName) => m_State = stateName ?? "";

        public string currentStateName => m_State;

        /// <summary>
        /// The layer index is ignored here, so every layer reports the same state name, unlike
        /// Unity, where each layer has its own current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State);

        public void SetBool(string name, bool value) => m_Parameters[name] = value;

        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out object v) && v is bool b && b;

        public void SetFloat(string name, float value) => m_Parameters[name] = value;

        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;

        public void SetInteger(string name, int value) => m_Parameters[name] = value;

        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0;

        /// <summary>
        /// A trigger stays set here until ResetTrigger removes it; in Unity a transition that fires
        /// on the trigger consumes it.
        /// </summary>
        public void SetTrigger(string name) => m_Parameters[name] = true;

        public void ResetTrigger(string name) => m_Parameters.Remove(name);
    }
}
