using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// eg. view中的层级都在80上下
    /// </summary>
    public class ModuleSetOrder : MonoBehaviour
    {
        public int mOrder = 100;
        // Use this for initialization
        void Start()
        {
            transform.SetSiblingIndex(mOrder);
        }
    }
}
