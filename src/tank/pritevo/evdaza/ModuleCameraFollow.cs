/*
 * Each LateUpdate moves mCamera onto this object's position, z included, after the frame's
 * movement.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class ModuleCameraFollow : MonoBehaviour
    {
        // 摄像机对象
        public GameObject mCamera;

        private void LateUpdate()
        {
            mCamera.transform.position = transform.position;
        }
    }
}
