/*
 * Drives the Tank scene through Runner commands, then checks movement, firing, damage, items,
 * skills and the skill icon bar. Start seeds UnityEngine.Random with 1 so that spawns and item
 * draws repeat from one run to the next. Computer waits for the computer tank named Tank2, moves
 * it and zeroes its ModuleMoveAuto speed. Some tests also zero ModuleAI's mSpeed, so the only
 * thing left to happen is shooting. The later tests add skill, hurt and proxy components by hand
 * and watch the gun and ModuleMoveAuto values change and then return as the timers run.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using tank.pritevo.evdaza;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tank battle through its scene, then the rules of hurt, skills and skill icons.
    /// </summary>
    public class TankTests
    {
        /// <summary>
        /// The player's tank is a clone of the TankUser prefab. A replay makes a new one, so this
        /// lookup is repeated each time it is used.
        /// </summary>
        static GameObject User => GameObject.Find("TankUser(Clone)");

        static void Start()
        {
            World.Reset();
            // Fixes the random seed so that spawn order and item draws are the same in every run.
            UnityEngine.Random.InitState(1);
            Runner.Start("Tank");
            Runner.Wait(0.1f);
        }

        static List<string> Screen(string part) => Runner.Execute("screen").Where(l => l.Contains(part)).ToList();

        static InfoPlayer Player(GameObject tank) => tank.GetComponent<ModulePlayer>().Player;

        /// <summary>A computer tank as the desktop makes it, then placed and held still.</summary>
        static GameObject Computer(float x, float y)
        {
            // Fails the test if no Tank2 appears within 3 s of waiting.
            Assert.True(World.Until(() => null != GameObject.Find("Tank2"), 3));
            GameObject tank = GameObject.Find("Tank2");
            tank.transform.position = new Vector3(x, y, 0);
            // Only movement is stopped here. The AI's own speed is zeroed separately where a test
            // needs it.
            tank.GetComponent<ModuleMoveAuto>().mSpeed = 0;
            return tank;
        }

        static void HoldStill(GameObject tank) => tank.GetComponent<ModuleMoveAuto>().mSpeed = 0;

        [Fact]
        public void StartPutsThePlayerAtTheCentreInsideFourRedWallsAndAddsComputers()
        {
            Start();
            // Only x is compared with the centre.
            Assert.Equal(Vector3.zero, new Vector3(User.transform.position.x, 0, 0));
            Assert.Single(Screen("text \"玩家1\""));
            // The four red lines are the walls around the arena.
            Assert.Equal(4, Screen("line RGBA(1.000, 0.000, 0.000, 1.000)").Count);
            // The camera starts on the player's tank.
            Assert.Equal(User.transform.position, Camera.main.transform.position);

            // After 4 s the computers named Tank2 and Tank4 exist, and Tank2 carries an item.
            Runner.Wait(4f);
            Assert.NotNull(GameObject.Find("Tank2"));
            Assert.NotNull(GameObject.Find("Tank4"));
            Assert.NotNull(GameObject.Find("Tank2").GetComponent<ModuleProxyItem>().Item);
            Assert.Equal(2, Screen("sprite tank_computer").Count);
        }

        [Fact]
        public void TheJoysticksDriveAndAimWhileTheGunFires()
        {
            Start();
            // The tank keeps moving after the stick is released, so the 1 s of travel is measured
            // after the release.
            Runner.Execute("drag MoveStick 40 0");
            Runner.Execute("release MoveStick");
            Vector3 before = User.transform.position;
            Runner.Wait(1f);
            // A rightward drag moves the tank more than 0.45 along x and barely at all along y.
            Assert.True(User.transform.position.x - before.x > 0.45f);
            Assert.True(Mathf.Abs(User.transform.position.y - before.y) < 0.01f);

            Runner.Execute("drag GunStick 0 -40");
            Runner.Execute("release GunStick");
            Runner.Wait(1.2f);
            // The gun is child 0. Its local up vector now points almost straight down, matching
            // the downward drag.
            Vector3 gun = User.transform.GetChild(0).rotation * Vector3.up;
            Assert.True(gun.y < -0.99f);
            // Contains with an always-true match only checks that at least one bullet sprite is on
            // screen.
            Assert.Contains(Screen("sprite bullet_1"), l => true);
        }

        [Fact]
        public void TheSpeedButtonBoostsWhileTheFuelLasts()
        {
            Start();
            ModuleMoveAuto move = User.GetComponent<ModuleMoveAuto>();

            Runner.Execute("press Speed");
            // Holding Speed triples the speed rate.
            Assert.Equal(3f, move.SpeedRate);
            Runner.Wait(0.5f);
            // The power bar drains while the boost runs.
            Assert.True(GameObject.Find("PowerBar").transform.localScale.x < 0.7f);
            Runner.Execute("release Speed");
            Assert.Equal(1f, move.SpeedRate);
            float drained = GameObject.Find("PowerBar").transform.localScale.x;
            Runner.Wait(0.5f);
            // Releasing Speed lets the bar refill.
            Assert.True(GameObject.Find("PowerBar").transform.localScale.x > drained);

            Runner.Execute("press Speed");
            Runner.Wait(1.5f);
            // After 1.5 s of holding, the fuel is spent and the rate drops back to 1 while the
            // button is still pressed.
            Assert.Equal(1f, move.SpeedRate);
            Runner.Execute("release Speed");
            Assert.Equal(1f, move.SpeedRate);
        }

        [Fact]
        public void AHitComputerShowsItsDamageDiesScoresAndDropsItsItem()
        {
            Start();
            HoldStill(User);
            // The computer sits 1.2 straight above the still player, and both stand still, so it
            // is hit until destroyed.
            GameObject computer = Computer(0, 1.2f);
            computer.GetComponent<ModuleProxyItem>().Item = SingletonItemManager.GetInstance().RandomItem(1, 1);
            computer.GetComponent<ModuleAI>().mSpeed = 0;

            // An unmarked Unity object compares false once destroyed, so this waits up to 3 s for
            // the kill.
            Assert.True(World.Until(() => !computer, 3));
            Assert.Contains(Screen("text \"10\""), l => true);
            Assert.Contains(Screen("Score: text \"100\""), l => true);
            ModuleBoxItem box = PlayerLoop.Live<ModuleBoxItem>().Single();
            Runner.Wait(0.1f);
            // The dropped box's skill icon is drawn where the computer died.
            Assert.Contains(Screen("sprite skill_"), l => l.EndsWith("(0.00, 1.20)"));

            // About 8.5 s later the box is fading, and about 6 s after that it is gone.
            Runner.Wait(8.5f);
            Assert.True(box.GetComponent<SpriteRenderer>().color.a < 0.9f);
            Runner.Wait(6f);
            Assert.False(box);
        }

        [Fact]
        public void ABoxGivesItsSkillWithACountingIconAndTheBonusEnds()
        {
            Start();
            IModuleGun gun = User.transform.GetChild(0).GetComponent<IModuleGun>();
            InfoItem item = SingletonItemManager.GetInstance().RandomItem(1, 1);
            // Draws again until the item's template Id is 1, which the test then expects to add 10
            // attack.
            while (1 != item.Template.Id)
                item = SingletonItemManager.GetInstance().RandomItem(1, 1);
            ModuleBoxItem box = new GameObject("Box").AddComponent<ModuleBoxItem>();
            box.Item = item;
            // Placed 0.6 above the player, so the box is picked up without moving.
            box.transform.position = User.transform.position + new Vector3(0, 0.6f, 0);

            Assert.True(World.Until(() => !box, 2));
            Runner.Wait(0.04f);
            Assert.Equal(10, gun.AttackAddition);
            Runner.Wait(2f);
            // Reads the number after " fill " on the single skill_line image, using the invariant
            // culture.
            float fill = Screen("image skill_line").Select(l => float.Parse(l.Split(" fill ")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).Single();
            Assert.InRange(fill, 0.7f, 0.85f);
            // The icon named after template 1 is shown while the skill lasts.
            Assert.Single(Screen("image skill_1 "));

            Runner.Wait(8.5f);
            // When the skill ends, the bonus is taken back and the icon goes.
            Assert.Equal(0, gun.AttackAddition);
            Assert.Empty(Screen("image skill_1 "));
        }

        [Fact]
        public void AComputerDestroysThePlayerTheRoundEndsWithTheScoreAndReplayStartsAfresh()
        {
            Start();
            HoldStill(User);
            // The player is 0.8 below a still computer and has only 10 life, so the computer's
            // fire ends the round.
            User.transform.position = new Vector3(3, 2.2f, 0);
            Player(User).Life = 10;
            Player(User).Score = 300;
            GameObject computer = Computer(3, 3);
            computer.GetComponent<ModuleAI>().mSpeed = 0;
            GameObject user = User;
            // The InfoPlayer is kept, because the tank object is destroyed before the score is
            // read.
            InfoPlayer info = Player(user);

            Assert.True(World.Until(() => !user, 40));
            Assert.Equal(Vector3.zero, GameObject.Find("GameOver").transform.position);
            Assert.Equal("score:" + info.Score, GameObject.Find("GameOverText").GetComponent<Text>().text);
            // The score reached before death is kept, never below the 300 set above.
            Assert.True(300 <= info.Score);
            Assert.Empty(Screen("text \"玩家1\""));
            // The life bar is scaled to 0 on x.
            Assert.EndsWith("scale (0.00, 1.00)", Screen("LifeBar:").Single());

            Runner.Execute("button Replay");
            Runner.Wait(0.1f);
            // Replay builds a new player tank with full life, 100, and moves the GameOver panel
            // off screen to x 9999.
            Assert.Equal(100, Player(User).Life);
            Assert.Single(Screen("text \"玩家1\""));
            Assert.Equal(9999f, GameObject.Find("GameOver").transform.position.x);
        }

        [Fact]
        public void AHitFromTheSameCampTakesNoLifeAndLeavesTheTank()
        {
            Start();
            GameObject computer = Computer(5, 5);
            // Tank4 is another computer, so its hits come from the same camp.
            Assert.True(World.Until(() => null != GameObject.Find("Tank4"), 3));
            GameObject other = GameObject.Find("Tank4");
            int life = Player(computer).Life;

            // The hit is tried twice: directly through ModuleHurt, and through a ModuleProxyHurt
            // added to the tank.
            computer.GetComponent<ModuleHurt>().OnHurt(new InfoHurt { Hurt = 5, PlayerObject = other });
            ModuleProxyHurt proxy = computer.AddComponent<ModuleProxyHurt>();
            Runner.Wait(0.02f);
            proxy.OnProxy(new InfoHurt { Hurt = 5, PlayerObject = other });
            Runner.Wait(0.02f);

            // Neither hit changes the life, and the tank survives.
            Assert.Equal(life, Player(computer).Life);
            Assert.True(computer);
        }

        [Fact]
        public void AComputerGunCalledAgainInsideItsIntervalFiresOnce()
        {
            Start();
            GameObject computer = Computer(5, 5);
            ModuleGunComputer gun = computer.transform.GetChild(0).GetComponent<ModuleGunComputer>();
            int shots = 0;
            Runner.Wait(0.02f);
            // Counts each bullet that passes through the gun's ModuleProxyBuffer.
            computer.transform.GetChild(0).GetComponent<ModuleProxyBuffer>().AddProxy(o => ++shots);

            gun.Fire(Vector2.up);
            gun.Fire(new Vector2(-1, 0));
            // Three Fire calls in a row, with different directions, all fall inside one firing
            // interval.
            gun.Fire(Vector2.up);
            Runner.Wait(3.5f);

            // Only one shot comes out, even after 3.5 s.
            Assert.Equal(1, shots);
        }

        [Fact]
        public void HurtHandlersRunByPriorityAndAZeroStopsTheLoss()
        {
            Start();
            ModuleHurt hurt = User.GetComponent<ModuleHurt>();
            List<int> calls = new List<int>();
            hurt.AddCall(i => calls.Add(5), 5);
            hurt.AddCall(i => calls.Add(1), 1);
            hurt.AddCall(i => calls.Add(3), 3);
            // Handlers run from the lowest priority up. Two handlers with priority 3 run in the
            // order they were added, so the order is 1, 3, 30, 5.
            hurt.AddCall(i => calls.Add(30), 3);

            hurt.OnHurt(new InfoHurt { Hurt = 7 });
            Assert.Equal(new[] { 1, 3, 30, 5 }, calls);
            // 100 − 7 = 93.
            Assert.Equal(93, Player(User).Life);

            System.Action<InfoHurt> shield = i => i.Hurt = 0;
            // The shield runs at priority 2, after priority 1. Setting Hurt to 0 stops every later
            // handler and the life loss, so only 1 is recorded and life stays at 93.
            hurt.AddCall(shield, 2);
            calls.Clear();
            hurt.OnHurt(new InfoHurt { Hurt = 7 });
            Assert.Equal(new[] { 1 }, calls);
            Assert.Equal(93, Player(User).Life);
            // RemoveCall returns true for a handler that was added.
            Assert.True(hurt.RemoveCall(shield));
        }

        [Fact]
        public void ASkillsBonusIsTakenBackWhenItEndsOrIsDestroyed()
        {
            Start();
            IModuleGun gun = User.transform.GetChild(0).GetComponent<IModuleGun>();
            ModuleMoveAuto move = User.GetComponent<ModuleMoveAuto>();
            // Template Id 1 adds the value in Param, 10, for the item's Time of 1 s.
            InfoItem attack = new InfoItem { Template = new ItemTemplate { Id = 1 }, Time = 1f, Param = new List<string> { "10" } };
            User.AddComponent<ModuleSkillAttackAddition>().Item = attack;
            Runner.Wait(0.1f);
            Assert.Equal(10, gun.AttackAddition);
            Runner.Wait(1f);
            Assert.Equal(0, gun.AttackAddition);

            ModuleSkillMoveAccelerate faster = User.AddComponent<ModuleSkillMoveAccelerate>();
            faster.Item = new InfoItem { Template = new ItemTemplate { Id = 3 }, Time = 5f };
            Runner.Wait(0.1f);
            Assert.Equal(2f, move.SpeedRate);
            // Destroying the skill early also takes its speed bonus back.
            Object.Destroy(faster);
            Runner.Wait(0.02f);
            Assert.Equal(1f, move.SpeedRate);

            // A second slow stops the first, so the two do not add up.
            User.AddComponent<ModuleSkillMoveSlow>().Item = new InfoItem { Id = 201, Template = new ItemTemplate { Id = 4 }, Time = 5f };
            Runner.Wait(0.1f);
            User.AddComponent<ModuleSkillMoveSlow>().Item = new InfoItem { Id = 202, Template = new ItemTemplate { Id = 4 }, Time = 5f };
            Runner.Wait(0.1f);
            // After the second slow replaces the first, the rate is 0.6, not 0.6 × 0.6 = 0.36.
            Assert.Equal(0.6f, move.SpeedRate, 3);

            // The shell swap gives the gun its normal shell back.
            ModuleProxyBullet swap = User.AddComponent<ModuleProxyBullet>();
            swap.mPath = "Prefabs/Bullet_2";
            // The bullet is swapped for 1 s. After that the gun loads Prefabs/Bullet_1 again.
            swap.mTime = 1f;
            Runner.Wait(0.1f);
            Assert.Same(Resources.Load<GameObject>("Prefabs/Bullet_2"), gun.Bullet);
            Runner.Wait(1f);
            Assert.Same(Resources.Load<GameObject>("Prefabs/Bullet_1"), gun.Bullet);
        }

        [Fact]
        public void SkillIconsAreLaidOut40ApartAndReusedByTemplate()
        {
            Start();
            Transform skills = GameObject.Find("Skills").transform;
            // Hidden and shown again, the icons still count down.
            skills.gameObject.SetActive(false);
            Runner.Wait(0.1f);
            skills.gameObject.SetActive(true);
            InfoItem first = new InfoItem { Id = 101, Template = new ItemTemplate { Id = 1 }, Time = 1f };
            InfoItem second = new InfoItem { Id = 102, Template = new ItemTemplate { Id = 2 }, Time = 5f };
            ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", first);
            ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", second);
            Transform firstNode = skills.GetChild(0), secondNode = skills.GetChild(1);
            Assert.Equal(0f, firstNode.localPosition.x);
            // Icons are placed 40 apart in the order they were added.
            Assert.Equal(40f, secondNode.localPosition.x);

            Runner.Wait(1.2f);
            Assert.False(firstNode.gameObject.activeSelf);
            // When the 1 s icon runs out, it is hidden and the next icon slides to x 0.
            Assert.Equal(0f, secondNode.localPosition.x);

            ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", new InfoItem { Id = 103, Template = new ItemTemplate { Id = 1 }, Time = 5f });
            Assert.Equal(2, skills.childCount);
            Assert.True(firstNode.gameObject.activeSelf);
            // A new item with template 1 reuses the hidden node instead of adding a third. It goes
            // after the visible icon, at x 40.
            Assert.Equal(40f, firstNode.localPosition.x);
        }
    }
}
