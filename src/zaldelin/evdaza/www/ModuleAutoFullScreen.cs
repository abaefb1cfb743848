/*
 * Sets this object's local scale when Start runs, so that a layout designed at DesignWidth by
 * DesignHeight fills the screen plus a margin of mSpaceWidth and mSpaceHeight on each side.
 */
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class ModuleAutoFullScreen : MonoBehaviour
    {
        public int mSpaceHeight = 0;
        public int mSpaceWidth = 0;
        public float DesignHeight = 480.0f;
        public float DesignWidth = 800.0f;

        void Start()
        {
            // For example, a 1080-pixel-high screen with no margin and a design height of 480
            // gives a scale of 2.25.
            float height = (Screen.height + 2 * mSpaceHeight) / DesignHeight;
            float width = (Screen.width + 2 * mSpaceWidth) / DesignWidth;
            this.transform.localScale = new Vector3(width, height, 1);
        }
    }
}
