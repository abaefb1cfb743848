/*
 * Shows damage numbers as floating text. On each "tip_hurt" message it takes a Text from a pool,
 * or builds one, and writes the amount at the given world position. DOTween then moves it up one
 * unit over two seconds, after which it is hidden and returned to the pool. It listens only while
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{
    public class UiHurtDisplay : MonoBehaviour
    {
        /// <summary>
        /// Idle Text objects, taken from the end. Entries come back only when their tween
        /// completes, so overlapping hits each get their own Text.
        /// </summary>
        List<Text> mPool = new List<Text>();
        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<int, Vector3>("tip_hurt", DisplayHurt);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<int, Vector3>("tip_hurt", DisplayHurt);
        }

        void DisplayHurt(int hurt, Vector3 position)
        {
            Text textDisplay = null; 
            if (0 < mPool.Count)
            {
                textDisplay = mPool[mPool.Count - 1];
                mPool.RemoveAt(mPool.Count - 1);
            }
            else
            {
                textDisplay = CreateText();
            }

            // Plain integer format, e.g. 25 becomes "25" and -5 becomes "-5".
            textDisplay.text = string.Format("{0:D}", hurt );
            textDisplay.transform.position = position;
            textDisplay.gameObject.SetActive(true);

            Vector3 targetPos = textDisplay.gameObject.transform.position + new Vector3(0, 1, 0);
            textDisplay.gameObject.transform.DOMove(targetPos, 2.0f).OnComplete(() =>
            {
                textDisplay.gameObject.SetActive(false);
                mPool.Add(textDisplay);
            });
        }

        Text CreateText()
        {
            GameObject obj = new GameObject();
            obj.transform.parent = transform;
            obj.transform.position = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.SetActive(false);
            Text textDisplay = obj.AddComponent<Text>();
            textDisplay.text = string.Empty;
            textDisplay.color = Color.green;
            textDisplay.fontSize = 28;
            textDisplay.alignment = TextAnchor.MiddleCenter;
            // Uses the first font the OS reports; when there is none, the error is logged and no
            // font is set here.
            string[] names = Font.GetOSInstalledFontNames();
            if(0 < names.Length)
            {
                textDisplay.font = Font.CreateDynamicFontFromOSFont(names[0], textDisplay.fontSize);
            }
            else
            {
                Debug.LogError("找不到系统字体");
            }
            return textDisplay;
        }
    }
}
