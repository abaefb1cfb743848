// Stand-in for UnityEngine's renderers (SpriteRenderer, LineRenderer): they hold what would be drawn;
// PlayerLoop.Draw prints it.
namespace UnityEngine
{
    /// <summary>
    /// Values set on these renderers are only stored; LineRenderer keeps its points in an array
    /// that positionCount resizes.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[0];

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { System.Array.Resize(ref mPositions, value); }
        }

        public void SetPosition(int index, Vector3 position) => mPositions[index] = position;
        public Vector3 GetPosition(int index) => mPositions[index];
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }
}
