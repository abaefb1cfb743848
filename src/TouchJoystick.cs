using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 摇杆系统
/// </summary>
public class TouchJoystick : MonoBehaviour
{
    /// <summary>
    /// 触摸摇杆
    /// </summary>
    public JoystickTouch mJoystick;
    /// <summary>
    /// 触摸按钮
    /// </summary>
    public List<JoystickButton> mButtons = new List<JoystickButton>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设置摇杆缩放
    /// </summary>
    /// <param name="scale">摇杆缩放</param>
    public void SetJostickScale(float scale)
    {
        mJoystick.Scale = scale;
    }

    /// <summary>
    /// 设置按钮缩放
    /// </summary>
    /// <param name="scale">设置缩放</param>
    /// <param name="index">按钮索引</param>
    public void SetButtonScale(float scale, int index)
    {
        // Only an index past the end is checked; a negative index reaches the list indexer.
        if (mButtons.Count <= index)
        {
            // An index past the end is logged and ignored rather than thrown.
            Debug.LogError("超出按钮索引:" + index + ";  按钮个数:" + mButtons.Count);
            return;
        }
        mButtons[index].Scale = scale;
    }
}
