/*
 * Builds the Tetris scene: a camera placed over the board, the desktop with a fresh Board object
 * as its client, a control for player 0, and a canvas with the menu button, a joystick with a
 * rotate button, and the score label. The next-pieces view for the same player 0 sits in world
 * space beside the board, with three stacked slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Tetris: the board, its control, the joystick with the rotate button, the score and
        /// the three next pieces.</summary>
        static void Tetris()
        {
            // This equals half the board's extent from InfoTetris: 10 cells × 0.24 / 2 = 1.2 and
            // 20 × 0.24 / 2 = 2.4.
            MakeCamera(1.2f, 2.4f);
            ModuleDesktopTetris desktop = new GameObject("Desktop").AddComponent<ModuleDesktopTetris>();
            desktop.mClient = new GameObject("Board");
            ModuleUserControl control = new GameObject("Control").AddComponent<ModuleUserControl>();
            // Player number 0, the same number the next-pieces view uses below.
            control.mNumber = 0;

            Transform canvas = Canvas();
            MenuButton(canvas);
            TouchJoystick joystick = Ui("Joystick", canvas, -300, -150, 200, 200).AddComponent<TouchJoystick>();
            GameObject stick = Ui("Stick", joystick.transform, 0, 0, 100, 100);
            ScrollCircle circle = stick.AddComponent<ScrollCircle>();
            circle.content = (RectTransform)Ui("Knob", stick.transform, 0, 0, 40, 40).transform;
            JoystickTouch touch = stick.AddComponent<JoystickTouch>();
            touch.mScrollCircle = circle;
            // The knob's value changes go to JoystickTouch, which the TouchJoystick then holds as
            // its mJoystick.
            circle.onValueChanged.AddListener(touch.OnValueChanged);
            joystick.mJoystick = touch;
            // Parented to the joystick, so x 550 is relative to its -300, which puts the button at
            // canvas x 250.
            Button rotate = MakeButton("Rotate", joystick.transform, 550, 0, control.OnButtonChange);
            joystick.mButtons = new List<JoystickButton> { rotate.gameObject.AddComponent<JoystickButton>() };

            Text score = Label("Score", canvas, 300, 200, "0");
            UiText uiScore = score.gameObject.AddComponent<UiText>();
            // mText is set explicitly to the label on the same object.
            uiScore.mText = score;
            uiScore.mTag = "ui_score";

            UiTetrisNext next = new GameObject("Next").AddComponent<UiTetrisNext>();
            // A world position, not a canvas one, since Next is a plain GameObject.
            next.transform.position = new Vector3(3.0f, 4.0f, 0);
            next.mNumber = 0;
            next.mNexts = new List<GameObject>();
            for (int index = 0; index < 3; ++index)
            {
                // Slots step 1.2 down: 0, -1.2 and -2.4 below the Next node.
                next.mNexts.Add(Node("Next" + index, next.transform, 0, -1.2f * index));
            }
        }
    }
}
