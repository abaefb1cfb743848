/*
 * Builds the tank battle. Two bullet prefabs are registered first, then a user tank and a computer
 * tank prefab, which differ in their hurt, control and gun modules but both fire Bullet_1. The
 * scene then gets a camera, the item manager and a tiled ground, and a canvas with two joysticks,
 * a speed button, the score label, life and power bars, damage display, skills and a game-over
 * panel. The desktop object is created last. Sprites for all of it are loaded by name from
 * Resources/Sprites/Tank.
 */
using tank.pritevo.evdaza;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Resources.Load returns null when no sprite exists at that path.
        /// </summary>
        static Sprite TankSprite(string name) => Resources.Load<Sprite>("Sprites/Tank/" + name);

        static SpriteRenderer Draw(GameObject go, string sprite)
        {
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = TankSprite(sprite);
            return renderer;
        }

        /// <summary>A tank prefab: the body, and its gun as a child firing Bullet_1.</summary>
        static GameObject TankPrefab(string name, bool user, GameObject bullet)
        {
            GameObject tank = new GameObject(name);
            tank.AddComponent<ModulePlayer>();
            // Kept so the gun built below can be stored in its mGun.
            ModuleTank moduleTank = tank.AddComponent<ModuleTank>();
            tank.AddComponent<ModuleMoveAuto>();
            // The user tank takes player hurt and control modules; the computer tank takes
            // computer hurt and the AI.
            if (user)
            {
                tank.AddComponent<ModuleHurtUser>();
                tank.AddComponent<ModuleControlUser>();
            }
            else
            {
                tank.AddComponent<ModuleHurtComputer>();
                tank.AddComponent<ModuleAI>();
            }
            tank.AddComponent<ModuleProxyBuffer>();
            tank.AddComponent<ModulePlayerName>();
            Draw(tank, user ? "tank_user" : "tank_computer");
            // The body's collider is 0.5 by 0.5; the bullet's below is 0.1 by 0.2.
            tank.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            tank.AddComponent<Rigidbody2D>();

            GameObject gun = Node("Gun", tank.transform);
            // Both gun kinds get the same bullet object passed in, which is Bullet_1 for both
            // prefabs.
            if (user)
                gun.AddComponent<ModuleGunAuto>().mBullet = bullet;
            else
                gun.AddComponent<ModuleGunComputer>().mBullet = bullet;
            // The gun child gets its own SpriteRenderer, so it is drawn apart from the body.
            Draw(gun, "gun");
            moduleTank.mGun = gun;
            return tank;
        }

        /// <summary>
        /// Qualified as the tank namespace's UiProgress, not the one the Loading scene uses.
        /// </summary>
        static void Bar(tank.pritevo.evdaza.UiProgress bar, string name)
        {
            bar.mBack = Ui(name + "Back", bar.transform, 0, 0, 100, 10);
            bar.mBack.AddComponent<Image>().sprite = TankSprite("bar");
            // Back and fill share position, size and sprite; the fill is added later, so it is the
            // later sibling and draws over the back.
            bar.mProgress = Ui(name + "Bar", bar.transform, 0, 0, 100, 10);
            bar.mProgress.AddComponent<Image>().sprite = TankSprite("bar");
        }

        static void Stick(string name, Transform canvas, float x, string tag)
        {
            // Both sticks sit at y -150 and differ only in x and tag.
            GameObject stick = Ui(name, canvas, x, -150, 100, 100);
            ScrollCircle circle = stick.AddComponent<ScrollCircle>();
            circle.content = (RectTransform)Ui(name + "Knob", stick.transform, 0, 0, 40, 40).transform;
            JoystickTouchTank touch = stick.AddComponent<JoystickTouchTank>();
            touch.mScrollCircle = circle;
            touch.mTag = tag;
            // Each knob move on the ScrollCircle is passed on to JoystickTouchTank's
            // OnValueChanged.
            circle.onValueChanged.AddListener(touch.OnValueChanged);
        }

        /// <summary>The tank battle: the desktop, the items, the ground, and the Canvas with the two
        /// joysticks, the speed button, score, life and power bars, damage numbers, skill icons and the
        /// game-over panel.</summary>
        static void Tank()
        {
            GameObject bullet = new GameObject("Bullet_1");
            bullet.AddComponent<ModuleBullet>();
            bullet.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.2f);
            // Set through GetComponent because the line above only keeps the size assignment.
            bullet.GetComponent<BoxCollider2D>().isTrigger = true;
            Draw(bullet, "bullet_1");
            PlayerLoop.RegisterPrefab("Prefabs/Bullet_1", bullet);

            GameObject laser = new GameObject("Bullet_2");
            laser.AddComponent<ModuleBulletLaser>();
            // Unlike Bullet_1, the laser's collider keeps its default size.
            laser.AddComponent<BoxCollider2D>().isTrigger = true;
            Draw(laser, "bullet_2");
            PlayerLoop.RegisterPrefab("Prefabs/Bullet_2", laser);

            // Bullet_2 is registered but given to neither tank prefab.
            PlayerLoop.RegisterPrefab("Prefabs/TankUser", TankPrefab("TankUser", true, bullet));
            PlayerLoop.RegisterPrefab("Prefabs/TankComputer", TankPrefab("TankComputer", false, bullet));

            MakeCamera(0, 0);
            new GameObject("Items").AddComponent<SingletonItemManager>();
            new GameObject("Ground").AddComponent<ModuleGroundTiled>().mGround = TankSprite("ground");

            Transform canvas = Canvas();
            MenuButton(canvas);
            // The tags tell the two sticks apart: "touch_direction" for moving and "touch_gun" for
            // aiming.
            Stick("MoveStick", canvas, -300, "touch_direction");
            Stick("GunStick", canvas, 300, "touch_gun");
            JoystickButtonTank speed = Ui("Speed", canvas, 180, -180, 60, 60).AddComponent<JoystickButtonTank>();
            // Down and up are wired to the button's own handlers.
            speed.mEventButtonDown.AddListener(speed.OnButtonDown);
            speed.mEventButtonUp.AddListener(speed.OnButtonUp);
            // Starts at "0" and is tagged "ui_score".
            Label("Score", canvas, 300, 210, "0").gameObject.AddComponent<tank.pritevo.evdaza.UiText>().mTag = "ui_score";
            Bar(Ui("Life", canvas, -300, 210).AddComponent<UiLife>(), "Life");
            Bar(Ui("Power", canvas, -300, 190).AddComponent<UiPower>(), "Power");
            Ui("HurtDisplay", canvas).AddComponent<UiHurtDisplay>();
            Ui("Skills", canvas, -100, 210).AddComponent<UiSkill>();
            UiGameOver over = Ui("GameOver", canvas, 0, 0, 300, 200).AddComponent<UiGameOver>();
            over.mContent = Label("GameOverText", over.transform, 0, 40);
            MakeButton("OverMenu", over.transform, -80, -60, () => over.OnMenu("Menu"));
            MakeButton("Replay", over.transform, 80, -60, over.OnReplay);

            // Created last, after the prefabs and every view it may use.
            new GameObject("Desktop").AddComponent<ModuleDesktopTank>();
        }
    }
}
