/*
 * Shows each string sent under the key mTag in mText. mTag should not change while the component
 * is enabled, because OnDisable unregisters using its current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiText : MonoBehaviour
{
    public Text mText;
    public string mTag;

    void OnEnable()
    {
        ServiceMessage.GetInstance().AddListener<string>(mTag, OnMessage);
    }

    void OnDisable()
    {
        ServiceMessage.GetInstance().RemoveListener<string>(mTag, OnMessage);
    }

    void OnMessage(string data)
    {
        mText.text = data;
    }

}
