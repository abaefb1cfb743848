/*
 * Creates a red UI Text with the player's name under the object named "Canvas". Each LateUpdate
 * keeps it 0.3 units to the right of the tank, and it is destroyed with the tank. The name is read
 * in Start, so ModulePlayer.Player must be set before then, as the spawner does right after
 * Instantiate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{
    public class ModulePlayerName : MonoBehaviour
    {
        // 名称对象
        private GameObject mName;
        // 偏移
        private Vector3 mOffset = new Vector3{x = 0.3f, y = 0, z = 0};

        private void Start()
        {
            var player = GetComponent<ModulePlayer>();
            // Requires a scene object named exactly "Canvas".
            var canvas = GameObject.Find("Canvas");

            // 姓名绘制
            mName = new GameObject();
            mName.transform.parent = canvas.transform;
            // Placed by world position, so it lines up with the tank whatever the canvas layout.
            mName.transform.position = transform.position + mOffset;
            mName.transform.localScale = Vector3.one;
            var text = mName.AddComponent<Text>();
            text.text = player.Player.Name;
            text.color = Color.red;
            // Uses the first installed OS font at the Text's default size; with none, the text has
            // no font and an error is logged.
            var fonts = Font.GetOSInstalledFontNames();
            if(0 < fonts.Length)
            {
                text.font = Font.CreateDynamicFontFromOSFont(fonts[0], text.fontSize);
            }
            else
            {
                Debug.LogError("找不到系统字体");
            }
        }

        private void LateUpdate()
        {
            // LateUpdate runs after the tank has moved this frame, so the label does not lag a
            // frame.
            mName.transform.position = transform.position + mOffset;
        }

        // 坦克销毁时名称一起销毁
        private void OnDestroy()
        {
            // The label lives under the canvas, not under the tank, so it must be destroyed
            // explicitly.
            Destroy(mName);
        }
    }
}
