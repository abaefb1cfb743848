/*
 * The host's part, as the Unity player would do it: builds the first scene (and, started at a scene
 * other than Loading, the persistent services first), then reads commands from stdin, one a line,
 * and feeds them to the engine as device input. At the end of input, or on Application.Quit, it stops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Drives the engine without a device: each stdin line becomes input events, frames or a screen
    /// dump.
    /// </summary>
    public static class Runner
    {
        /// <summary>
        /// Objects that got BeginDrag through "drag" and no EndDrag yet; "release" uses it to
        /// decide whether to end a drag.
        /// </summary>
        static readonly HashSet<GameObject> sDragging = new HashSet<GameObject>();

        public static int Main(string[] args)
        {
            // With no argument the run starts at Loading.
            Start(0 < args.Length ? args[0] : "Loading");
            string line;
            // ReadLine returns null at the end of input, which ends the loop as a quit request
            // does.
            while (!PlayerLoop.QuitRequested && null != (line = Console.ReadLine()))
            {
                foreach (string output in Execute(line))
                    Console.WriteLine(output);
            }
            return 0;
        }

        /// <summary>Builds the first scene, after the persistent services when it is not Loading.</summary>
        public static void Start(string scene)
        {
            // Cleared so drag state from an earlier run does not leak into this one.
            sDragging.Clear();
            Scenes.Register();
            if ("Loading" != scene)
            {
                // The services keep themselves alive (ModuleSingleton) in their Start.
                PlayerLoop.Build(() => Scenes.Services(false));
                // One frame runs so the services' Start has run before the first scene is loaded.
                PlayerLoop.Frame();
            }
            PlayerLoop.LoadSceneNow(scene);
        }

        /// <summary>Runs frames for that much game time, letting about 1 ms of real time pass a frame.</summary>
        public static void Wait(float seconds)
        {
            // Rounded, not truncated: with a frame time of 0.02, 0.5 s gives 25 frames,
            // Wait(FrameTime) gives exactly one, and anything under half a frame gives none.
            int frames = (int)Math.Round(seconds / PlayerLoop.FrameTime);
            for (int i = 0; i < frames && !PlayerLoop.QuitRequested; ++i)
            {
                PlayerLoop.Frame();
                // About 1 ms of real time per frame, so game time runs much faster than real time.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same under every locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>One command; returns what it prints.</summary>
        public static List<string> Execute(string line)
        {
            List<string> output = new List<string>();
            int hash = line.IndexOf('#');
            // Anything from '#' on is a comment; splitting with a null separator cuts on any
            // whitespace and drops empty pieces.
            string[] words = (hash < 0 ? line : line.Substring(0, hash)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank or comment-only line prints nothing and runs no frame.
            if (0 == words.Length)
                return output;
            // A missing argument, a bad number or key name, or Find's exception is logged by
            // Debug.LogException and the command is dropped, leaving the run going.
            try
            {
                switch (words[0])
                {
                    case "wait":
                        Wait(Number(words[1]));
                        break;
                    case "key":
                        // Enum.Parse takes the KeyCode member name as written.
                        Input.HostKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        Wait(PlayerLoop.FrameTime);
                        break;
                    case "click":
                        Vector3 mouse = new Vector3(Number(words[1]), Number(words[2]), 0);
                        // Mouse button 0 goes down, a frame runs, then it goes up at the same
                        // point and another frame runs, so a click takes two frames.
                        Input.HostMouse(0, true, mouse);
                        Wait(PlayerLoop.FrameTime);
                        Input.HostMouse(0, false, mouse);
                        Wait(PlayerLoop.FrameTime);
                        break;
                    case "touch":
                        Vector2 touch = new Vector2(Number(words[1]), Number(words[2]));
                        // A tap takes two frames, like a click: Began, one frame, then Ended at
                        // the same point and one more frame.
                        Input.HostTouch(touch, TouchPhase.Began);
                        Wait(PlayerLoop.FrameTime);
                        Input.HostTouch(touch, TouchPhase.Ended);
                        Wait(PlayerLoop.FrameTime);
                        break;
                    case "press":
                        // Press and release send the position (0, 0); only "drag" sends real
                        // coordinates.
                        Pointer<IPointerDownHandler>(words[1], (h, e) => h.OnPointerDown(e), Vector2.zero);
                        break;
                    case "release":
                        GameObject released = Pointer<IPointerUpHandler>(words[1], (h, e) => h.OnPointerUp(e), Vector2.zero);
                        // EndDrag is sent only when this object had begun a drag, and Remove also
                        // clears that state.
                        if (null != released && sDragging.Remove(released))
                            Pointer<IEndDragHandler>(words[1], (h, e) => h.OnEndDrag(e), Vector2.zero);
                        break;
                    case "drag":
                        GameObject dragged = Find(words[1]);
                        // Add returns true only on the first drag of an object, so BeginDrag is
                        // sent once, straight to the handlers and without a frame.
                        if (sDragging.Add(dragged))
                            Handle<IBeginDragHandler>(dragged, (h, e) => h.OnBeginDrag(e), Vector2.zero);
                        Pointer<IDragHandler>(words[1], (h, e) => h.OnDrag(e), new Vector2(Number(words[2]), Number(words[3])));
                        break;
                    case "button":
                        // An object with no Button gives null here, and the Invoke below throws,
                        // which is logged like any other failure.
                        Button button = Find(words[1]).GetComponent<Button>();
                        EventSystem.current.HostPointerOverUi();
                        button.onClick.Invoke();
                        Wait(PlayerLoop.FrameTime);
                        break;
                    case "screen":
                        // Each drawn line gets a "[screen] " prefix.
                        output.AddRange(PlayerLoop.Draw().Select(l => "[screen] " + l));
                        break;
                    default:
                        output.Add("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (!(e is ThreadInterruptedException))
            {
                Debug.LogException(e);
            }
            return output;
        }

        /// <summary>
        /// GameObject.Find skips inactive objects, hence the wording of the error.
        /// </summary>
        static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (null == go)
                throw new ArgumentException("no active object named " + name);
            return go;
        }

        /// <summary>
        /// One PointerEventData, with only its position set, is shared by every component on the
        /// object that implements T, in GetComponents order.
        /// </summary>
        static void Handle<T>(GameObject go, Action<T, PointerEventData> call, Vector2 position)
        {
            PointerEventData data = new PointerEventData { position = position };
            foreach (T handler in go.GetComponents<T>())
                call(handler, data);
        }

        /// <summary>The pointer goes to that UI object's handlers, then a frame runs.</summary>
        static GameObject Pointer<T>(string name, Action<T, PointerEventData> call, Vector2 position)
        {
            GameObject go = Find(name);
            EventSystem.current.HostPointerOverUi();
            Handle(go, call, position);
            Wait(PlayerLoop.FrameTime);
            // The object is returned so "release" can check it against sDragging.
            return go;
        }
    }
}
