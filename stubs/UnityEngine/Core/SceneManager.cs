// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager): scenes are the host's builders registered with Engine.RegisterScene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name => m_Name;

        public bool IsValid() => m_Name != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Name == b.m_Name;

        public static bool operator !=(Scene a, Scene b) => a.m_Name != b.m_Name;

        public override bool Equals(object other) => other is Scene s && s == this;

        public override int GetHashCode() => m_Name?.GetHashCode() ?? 0;

        public override string ToString() => m_Name;
    }

    public class SceneManager
    {
        /// <summary>Raised after a loaded scene's builder ran and its objects got Awake/OnEnable: (old scene, new scene).</summary>
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Inside a frame the load happens at the end of that frame; outside one, at once.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => Engine.s_ActiveScene;

        internal static void RaiseActiveSceneChanged(Scene old, Scene current)
        {
            if (activeSceneChanged == null)
            {
                return;
            }
            foreach (UnityAction<Scene, Scene> handler in activeSceneChanged.GetInvocationList())
            {
                try
                {
                    handler(old, current);
                }
                catch (System.Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }
}
