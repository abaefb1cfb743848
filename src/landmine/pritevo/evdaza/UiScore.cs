/*
 * Shows the latest ui_score value as Score: N in the Text component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landmine.pritevo.evdaza
{
    public class UiScore : MonoBehaviour
    {
        private Text mScore;

        // Use this for initialization
        void Start()
        {
            // The Text is looked up in Start, and OnScore writes to it.
            mScore = GetComponent<Text>();
        }

        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<int>("ui_score", OnScore);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<int>("ui_score", OnScore);
        }

        void OnScore(int score)
        {
            mScore.text = string.Format("Score: {0}", score);
        }
    }
}
