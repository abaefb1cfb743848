/*
 * The scenes and prefabs, built in code as the editor would have them: each builder makes the
 * scene's objects and sets their inspector fields; the engine wakes them after the builder returns.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using zaldelin.evdaza.www;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Registers every scene's builder under its name.</summary>
        public static void Register()
        {
            // Each name is the one that scene loading and the scene jump buttons use.
            PlayerLoop.RegisterScene("Loading", Loading);
            PlayerLoop.RegisterScene("Menu", Menu);
            PlayerLoop.RegisterScene("Tetris", Tetris);
            PlayerLoop.RegisterScene("Landmine", Landmine);
            PlayerLoop.RegisterScene("Poker", Poker);
            PlayerLoop.RegisterScene("Tank", Tank);
        }

        /// <summary>The persistent services, each with ModuleSingleton. The Loading scene makes them
        /// all; a run started elsewhere makes them without the network client and the hot update.</summary>
        public static void Services(bool loading)
        {
            GameObject service = new GameObject("ServiceMessage");
            service.AddComponent<ServiceMessage>();
            // Each service object gets ModuleSingleton, which the Runner comment says keeps it
            // alive in its Start.
            service.AddComponent<ModuleSingleton>();
            new GameObject("Loom", typeof(Loom), typeof(ModuleSingleton));
            new GameObject("SceneLoader", typeof(ModuleSceneLoader), typeof(ModuleSingleton));

            // The RectTransform lets the message box and tip below use anchored positions; the
            // UiMessageBoxExit here is the one the Menu scene finds by the name "Messages".
            GameObject messages = new GameObject("Messages", typeof(RectTransform), typeof(ModuleSingleton), typeof(UiMessageBoxExit));
            UiMessageBox box = Ui("MessageBox", messages.transform, 0, 0, 400, 200).AddComponent<UiMessageBox>();
            box.mContent = Label("MessageText", box.transform, 0, 40);
            // Yes and No get no listeners here.
            box.mButton1 = MakeButton("Yes", box.transform, -80, -60, null);
            box.mButton2 = MakeButton("No", box.transform, 80, -60, null);
            UiMessageTip tip = Ui("MessageTip", messages.transform, 0, -200).AddComponent<UiMessageTip>();
            tip.mText = Label("TipText", tip.transform, 0, 0);

            // Only the Loading path adds the network client and its heartbeat route.
            if (loading)
            {
                GameObject network = new GameObject("Network", typeof(ClientPomeloDonet), typeof(ModuleHeartbeat), typeof(ModuleSingleton));
                network.GetComponent<ModuleHeartbeat>().mRoute = "connector.connectorHandler.heartbeat";
            }
        }

        /// <summary>A button that goes back to Menu through ModuleJumpScene, which remembers this scene.</summary>
        public static void MenuButton(Transform canvas)
        {
            // The button sits at (350, 210), the same spot in every scene that uses it.
            Button button = MakeButton("Menu", canvas, 350, 210, null);
            ModuleJumpScene jump = button.gameObject.AddComponent<ModuleJumpScene>();
            jump.mSceneName = "Menu";
            button.onClick.AddListener(jump.OnClick);
        }

        public static GameObject Node(string name, Transform parent, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            // false keeps the local values as given rather than preserving a world position; a
            // null parent leaves the object at the root.
            go.transform.SetParent(parent, false);
            // Set after parenting, so x and y are relative to the parent, or world coordinates at
            // the root.
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 30)
        {
            // Created with a RectTransform, so the cast two lines down always holds.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, y);
            // Without a width and height given, the size is 100 by 30.
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }

        public static Text Label(string name, Transform parent, float x, float y, string text = "")
        {
            Text label = Ui(name, parent, x, y).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// With a null onClick, the caller wires the click itself later, as MenuButton and the Tool
        /// button do.
        /// </summary>
        public static Button MakeButton(string name, Transform parent, float x, float y, UnityAction onClick)
        {
            GameObject go = Ui(name, parent, x, y);
            // The Image is added to the same object before the Button.
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (null != onClick)
                button.onClick.AddListener(onClick);
            return button;
        }

        public static Camera MakeCamera(float x, float y)
        {
            GameObject go = new GameObject("Main Camera");
            // z -10 puts the camera in front of the objects the scenes place at z 0.
            go.transform.position = new Vector3(x, y, -10);
            return go.AddComponent<Camera>();
        }

        public static Transform Canvas()
        {
            // Only a RectTransform is added, with no Canvas component; the UI builders above
            // parent their objects to it.
            return new GameObject("Canvas", typeof(RectTransform)).transform;
        }
    }
}
