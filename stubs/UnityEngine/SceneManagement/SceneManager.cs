// Stand-in for the Unity engine (UnityEngine.SceneManagement): not Unity's code, only the members this project calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    // What a scene holds: a name and its root objects.
    internal class SceneData
    {
        static int s_Handles;
        public readonly int handle = ++s_Handles;
        public string name;
        public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;
        public int handle => m_Data?.handle ?? 0;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects() => m_Data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.m_Data, b.m_Data);
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static SceneData s_Active;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData ActiveData
        {
            get
            {
                if (s_Active == null) s_Scenes.Add(s_Active = new SceneData { name = "Main" });
                return s_Active;
            }
        }

        internal static void Clear() { s_Scenes.Clear(); s_Active = null; DontDestroyScene.roots.Clear(); }

        internal static IEnumerable<GameObject> AllGameObjects() =>
            s_Scenes.Append(DontDestroyScene).SelectMany(s => s.roots.ToList()).SelectMany(g => g.transform.SelfAndDescendants()).Select(t => t.gameObject);

        // Makes a root object a root of the given scene (null: of none).
        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = scene;
            scene?.roots.Add(go);
        }

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index]);
        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !s_Scenes.Contains(scene.m_Data)) return false;
            s_Active = scene.m_Data;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(s => s.name == name));
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => MoveToScene(go, scene.m_Data);

        // As in Unity, the scene is listed at once and reports isLoaded when the load completes.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int frame = Time.frameCount;
            // The new scene starts empty under any name, since no scene content is read, whereas
            // Unity loads the named scene's objects and fails for a scene it cannot find.
            var data = new SceneData { name = sceneName, isLoaded = false };
            s_Scenes.Add(data);
            return new AsyncOperation(() => Time.frameCount > frame, () => Load(data, mode));
        }

        static void Load(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in s_Scenes.ToList()) if (s != data) Unload(s);
            data.isLoaded = true;
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            int frame = Time.frameCount;
            // Any scene can be unloaded here, even the last one left, whereas Unity does not
            // unload the last loaded scene.
            return scene.m_Data == null ? null : new AsyncOperation(() => Time.frameCount > frame, () => Unload(scene.m_Data));
        }

        static void Unload(SceneData s)
        {
            foreach (var go in s.roots.ToList()) StandInEngine.DestroyNow(go);
            s.isLoaded = false;
            s_Scenes.Remove(s);
            if (s_Active == s) s_Active = s_Scenes.FirstOrDefault();
        }
    }
}
