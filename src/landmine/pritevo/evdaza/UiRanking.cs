/*
 * Shows the ranking rows sent as ui_ranking in the Text fields listed in mRanking, one row per
 * field. Rows beyond the number of fields are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace landmine.pritevo.evdaza
{
    public class UiRanking : MonoBehaviour
    {
        public List<Text> mRanking = new List<Text>();

        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<List<InfoRanking>>("ui_ranking", OnRanking);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<List<InfoRanking>>("ui_ranking", OnRanking);
        }

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < mRanking.Count; i++)
            {
                mRanking[i].text = string.Empty;
            }
        }

        void OnRanking(List<InfoRanking> rankings)
        {
            // Clears every field first, so a shorter list does not leave old rows showing.
            for (int i = 0; i < mRanking.Count; i++)
            {
                mRanking[i].text = string.Empty;
            }
            // Stops at whichever list is shorter, so five fields and eight rows show the first
            // five rows.
            for (int i = 0; i < mRanking.Count && i < rankings.Count; i++)
            {
                mRanking[i].text = string.Format("{0}        {1}        {2}", rankings[i].Index, rankings[i].Name, rankings[i].Score);
            }
        }
    }
}
