/*
 * Mirrors string messages into a Text: while enabled it listens on the message name held in mTag
 * and writes each received string to the Text on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{
    public class UiText : MonoBehaviour
    {
        public string mTag;
        Text mText;
        // Use this for initialization
        void Start()
        {
            mText = GetComponent<Text>();
        }

        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<string>(mTag, OnText);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<string>(mTag, OnText);
        }


        void OnText(string data)
        {
            mText.text = data;
        }
    }
}
