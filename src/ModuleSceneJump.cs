/*
 * Forwards a scene name to the shared ModuleSceneLoader, which loads bundles first.
 */
using UnityEngine;

public class ModuleSceneJump : MonoBehaviour
{
    public void OnSceneJump(string sceneName)
    {
        ModuleSceneLoader.GetInstance().LoadScene(sceneName);
    }
}
