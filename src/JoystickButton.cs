/*
 * Scales a joystick button's transform evenly in x and y while keeping z, and carries an
 * editor-mode flag that this class only stores and returns.
 */
using UnityEngine;

public class JoystickButton : MonoBehaviour {

    public float Scale
    {
        get { return transform.localScale.x; }
        set
        {
            Vector3 scale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
            scale.x = scale.y = value;
            transform.localScale = scale;
        }
    }
    bool mEditorMode = false;
    public bool EditorMode
    {
        get
        {
            return mEditorMode;
        }
        set
        {
            mEditorMode = value;
        }
    }
}
