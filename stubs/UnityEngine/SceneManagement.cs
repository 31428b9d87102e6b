/*
 * Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene again rebuilds it
 * through the callback that the host handed to Engine.Boot.
 */
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static int activeIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
            {
                g.DestroyNow();
            }
            activeIndex = sceneBuildIndex;
            Engine.buildScene(sceneBuildIndex);
        }
    }
}
