/*
 * Sets up a match. It loads the two tank prefabs and spawns the user tank at the origin on camp 1,
 * with the main camera following it. It draws four red, colliding border lines around an
 * InfoMap.Size rectangle centred on the origin. After a 2-second delay it spawns a computer tank
 * at a random point every 2 seconds. While enabled it listens for "player_dead" and answers with
 * "ui_game_over" carrying the score.
 */
using System;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 桌面坦克
    /// </summary>
    public class ModuleDesktopTank : MonoBehaviour
    {
        // 玩家坦克
        private GameObject mTankUser;
        // 电脑坦克
        private GameObject mTankComputer;
        // 电脑计数器
        private int mIndex = 1;

        private void OnEnable()
        {
            // Subscribing in OnEnable and removing in OnDisable keeps a disabled object from
            // reacting to deaths.
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("player_dead", OnPlayerDead);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("player_dead", OnPlayerDead);
        }

        /// <summary>
        /// 玩家死亡: 显示结束面板和积分
        /// </summary>
        private void OnPlayerDead(InfoPlayer player)
        {
            // Sends false plus a label, for example score 300 gives "score:300".
            ServiceMessage.GetInstance().Notify<bool, string>("ui_game_over", false, string.Format("score:{0}", player.Score));
        }

        private void Start()
        {
            // The prefabs are loaded once and reused by every AddTank call.
            mTankUser = Resources.Load<GameObject>("Prefabs/TankUser");
            mTankComputer = Resources.Load<GameObject>("Prefabs/TankComputer");

            // 玩家
            {
                // 玩家
                GameObject tank = Instantiate(mTankUser);
                // With no parent, the local position equals the world position, so the user starts
                // at the map centre.
                tank.transform.localPosition = Vector3.zero;
                // 玩家信息
                var player = tank.GetComponent<ModulePlayer>();
                InfoPlayer info = new InfoPlayer();
                // The GUID lets OnScore in ModuleControlUser tell this player apart from the
                // computers.
                info.Id = System.Guid.NewGuid().ToString();
                info.Name = "玩家1";
                info.MaxLife = 100;
                info.Life = 100;
                info.Score = 0;
                info.Camp = 1;
                player.Player = info;

                // 相机跟随
                var follow = tank.AddComponent<ModuleCameraFollow>();
                // The follower copies the tank's whole position into the main camera, including z.
                follow.mCamera = Camera.main.gameObject;
            }

            // 电脑 
            {
                // 地图
                DrawBound(new Vector3(-0.5f * InfoMap.Size.x, 0.5f * InfoMap.Size.y, 0) ,new Vector3(0.5f * InfoMap.Size.x, 0.5f * InfoMap.Size.y, 0));
                // With Size 24 by 15 the corners are (±12, ±7.5). This call and its neighbours
                // trace the top, right, bottom and left edges in clockwise order.
                DrawBound(new Vector3(0.5f * InfoMap.Size.x, 0.5f * InfoMap.Size.y, 0), new Vector3(0.5f * InfoMap.Size.x, -0.5f * InfoMap.Size.y, 0));
                DrawBound(new Vector3(0.5f * InfoMap.Size.x, -0.5f * InfoMap.Size.y, 0), new Vector3(-0.5f * InfoMap.Size.x, -0.5f * InfoMap.Size.y, 0));
                DrawBound(new Vector3(-0.5f * InfoMap.Size.x, -0.5f * InfoMap.Size.y, 0), new Vector3(-0.5f * InfoMap.Size.x, 0.5f * InfoMap.Size.y, 0));

                // Invoked by method name, so renaming AddTank silently stops spawning.
                InvokeRepeating("AddTank", 2f, 2f);
            }
        }

        /// <summary>
        /// 增加新的坦克
        /// </summary>
        private void AddTank()
        {
            GameObject tank = Instantiate(mTankComputer);
            Vector3 posTank = Vector3.zero;
            // The 0.48 factor keeps spawns just inside the border: with a width of 24, x falls in
            // [-11.52, 11.52], clear of the lines at ±12.
            posTank.x = UnityEngine.Random.Range(-0.48f * InfoMap.Size.x, 0.48f * InfoMap.Size.x);
            posTank.y = UnityEngine.Random.Range(-0.48f * InfoMap.Size.y, 0.48f * InfoMap.Size.y);
            tank.transform.localPosition = posTank;

            // 玩家
            var player = tank.GetComponent<ModulePlayer>();
            InfoPlayer info = new InfoPlayer();
            info.Id = System.Guid.NewGuid().ToString();
            // mIndex is incremented again below, so the first tank is named 电脑1 with object name
            // Tank2, and the next is 电脑3 with Tank4.
            info.Name = string.Format("电脑{0:D}",mIndex++);
            info.MaxLife = 20;
            info.Life = 10;
            info.Score = 0;
            // Camp 100 gives Camp/100 = 1 and the user's Camp 1 gives 0, so ModuleHurt treats them
            // as opposing sides.
            info.Camp = 100;
            player.Player = info;

            tank.name = string.Format("Tank{0:D}",mIndex++);
            var modulePlayerItem = tank.AddComponent<ModuleProxyItem>();
            // ModuleProxyItem drops this item as a box when the tank's Life reaches 0.
            modulePlayerItem.Item = SingletonItemManager.GetInstance().RandomItem(1, 1);
        }

        /// <summary>
        /// 绘制边界
        /// </summary>
        /// <param name="posStart">开始位置</param>
        /// <param name="posEnd">结束位置</param>
        private void DrawBound(Vector3 posStart, Vector3 posEnd)
        {
            // 线段节点
            GameObject node = new GameObject();
            node.transform.parent = transform;
            // The collider is centred on its node, so the node sits at the segment's midpoint.
            node.transform.position = Vector3.Lerp(posStart,posEnd,0.5f);
            // The rotation turns the node's x axis along the segment, so the box's length lies
            // along the line.
            node.transform.rotation = Quaternion.FromToRotation(Vector3.right, posEnd-posStart);

            // 线渲染器
            var renderer = node.AddComponent<LineRenderer>();
            renderer.startWidth = 0.2f;
            renderer.endWidth = 0.2f;
            renderer.startColor = Color.red;
            renderer.endColor = Color.red;
            renderer.positionCount = 2;
            renderer.SetPosition(0,posStart);
            renderer.SetPosition(1,posEnd);

            // 碰撞盒
            var box = node.AddComponent<BoxCollider2D>();
            // Taking the larger of |dx| and |dy| gives the length only because the edges are
            // axis-aligned: 24 for the top and 15 for the sides. The 0.2 thickness matches the
            // line width.
            box.size = new Vector2(Mathf.Max(Mathf.Abs(posEnd.x-posStart.x),Mathf.Abs(posEnd.y-posStart.y)),0.2f);

            // 二维刚体
            var rigidbody2D = node.AddComponent<Rigidbody2D>();
            // A kinematic body lets the border take part in 2D collisions without being pushed.
            rigidbody2D.isKinematic = true;
        }
    }
}
