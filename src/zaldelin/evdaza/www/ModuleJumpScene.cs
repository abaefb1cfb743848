/*
 * On click, loads the configured scene after recording the current one under "scene.last_name". If
 * no scene is configured, it loads the recorded name instead, passing "MainScene" as the default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace zaldelin.evdaza.www
{
    public class ModuleJumpScene : MonoBehaviour {
        public string mSceneName;
        public void OnClick()
        {
            string env = mSceneName;
            if (string.Empty == env)
            {
                env = ModuleData.GetInstance().Read<string>("scene.last_name", "MainScene");
            }
            else
            {
                ModuleData.GetInstance().Write<string>("scene.last_name", SceneManager.GetActiveScene().name);
            }

            SceneManager.LoadScene(env);
        }
    }

}
