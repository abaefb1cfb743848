using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// One line of the round result: player name, score, and whether the player won.
    /// </summary>
    public class InfoResult
    {
        public string Name;
        public int Score;
        public bool bWin;
    }

    /// <summary>
    /// Serializable so its text fields and win marker can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class InfoObjResult
    {
        public UnityEngine.UI.Text Name;
        public UnityEngine.UI.Text Score;
        public GameObject Win;
    }
}
