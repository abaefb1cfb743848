/*
 * InfoResult carries one player's name, score and win flag as sent with "game_over". InfoObjResult
 * groups the Text fields and win marker of one row on screen, and is Serializable so mResults can
 * be filled in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class InfoResult
    {
        public string Name;
        public int Score;
        public bool bWin;
    }

    [System.Serializable]
    public class InfoObjResult
    {
        public UnityEngine.UI.Text Name;
        public UnityEngine.UI.Text Score;
        public GameObject Win;
    }

    /// <summary>
    /// 结果面板: fills its rows (name, score, win marker) from "game_over" and shows the panel.
    /// </summary>
    public class ModuleResult : MonoBehaviour
    {
        /// <summary>
        /// 结果面板
        /// </summary>
        public GameObject mPanel;
        /// <summary>
        /// 每行结果
        /// </summary>
        public List<InfoObjResult> mResults = new List<InfoObjResult>();

        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<List<InfoResult>>("game_over", OnGameOver);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<List<InfoResult>>("game_over", OnGameOver);
        }

        void OnGameOver(List<InfoResult> results)
        {
            for (int index = 0; index < mResults.Count; ++index)
            {
                // Rows beyond the number of results are blanked and their win marker hidden, and
                // results beyond the number of rows are not shown. CalResult sends the winner
                // first, so the winner lands in the first row.
                bool show = index < results.Count;
                mResults[index].Name.text = show ? results[index].Name : string.Empty;
                mResults[index].Score.text = show ? results[index].Score.ToString() : string.Empty;
                mResults[index].Win.SetActive(show && results[index].bWin);
            }
            mPanel.SetActive(true);
        }
    }
}
