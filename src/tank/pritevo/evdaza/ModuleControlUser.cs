/*
 * Turns touch messages from ServiceMessage into calls on the tank's IModuleBase and IModuleGun,
 * and runs a boost fuel gauge. OnEnable subscribes and OnDisable unsubscribes. The handlers rely
 * on the interfaces that Start fetches. Boosting adds 2 to SpeedRate while fuel drains at 0.7 per
 * second; when not boosting, fuel refills at a fifth of that rate. Each change is sent as
 * "ui_power", and score updates for this player are sent on as "ui_score".
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 玩家控制接口
    /// </summary>
    public class ModuleControlUser : MonoBehaviour
    {
        // 基础接口
        private IModuleBase mIBase;
        // 炮台接口
        private IModuleGun mIGun;
        // 玩家信息
        private InfoPlayer mPlayer;

        // 加速燃料消耗速度
        private float mPowerStep = 0.7f;
        // 加速燃料
        private float mPower = 1f;

        // 当前是否加速
        private bool mStatusPower;

        /// <summary>
        /// The interfaces and player info are read from this same object, so ModulePlayer.Player
        /// must already be assigned.
        /// </summary>
        private void Start()
        {
            // 控制接口
            mIBase = GetComponent<IModuleBase>();
            // 炮筒接口
            mIGun = GetComponent<IModuleGun>();
            // 玩家信息
            mPlayer = GetComponent<ModulePlayer>().Player;
        }

        /// <summary>
        /// The service check skips subscribing when no ServiceMessage instance exists.
        /// </summary>
        private void OnEnable()
        {
            var service = ServiceMessage.GetInstance();
            if (service)
            {
                ServiceMessage.GetInstance().AddListener<Vector2>("touch_direction", OnDirection);
                ServiceMessage.GetInstance().AddListener<Vector2>("touch_gun", OnGun);
                ServiceMessage.GetInstance().AddListener("touch_speed_down", OnSpeedStart);
                ServiceMessage.GetInstance().AddListener("touch_speed_up", OnSpeedEnd);
                ServiceMessage.GetInstance().AddListener<InfoPlayer>("score_player", OnScore);
            }
        }

        private void OnDisable()
        {
            var service = ServiceMessage.GetInstance();
            if (service)
            {
                ServiceMessage.GetInstance().RemoveListener<Vector2>("touch_direction", OnDirection);
                ServiceMessage.GetInstance().RemoveListener<Vector2>("touch_gun", OnGun);
                ServiceMessage.GetInstance().RemoveListener("touch_speed_down", OnSpeedStart);
                ServiceMessage.GetInstance().RemoveListener("touch_speed_up", OnSpeedEnd);
                ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("score_player", OnScore);
            }
        }

        // 方向
        private void OnDirection(Vector2 direction)
        {
            mIBase.Move(direction);
        }

        private void OnGun(Vector2 direction)
        {
            mIGun.Fire(direction);
        }

        // 加速开启
        private void OnSpeedStart()
        {
            // This guard keeps repeated presses from stacking: SpeedRate 1 becomes 3 once, not 5.
            if(!mStatusPower)
            {
                // 2倍速
                mIBase.SpeedRate += 2;
                mStatusPower = true;
            }
        }

        // 加速结束
        private void OnSpeedEnd()
        {
            if(mStatusPower)
            {
                // Subtracts only if the boost is on, returning SpeedRate to its value before the
                // boost.
                mIBase.SpeedRate -= 2;
                mStatusPower = false;
            }
        }

        private void OnScore(InfoPlayer player)
        {
            // "score_player" is broadcast for every player, so only the message whose Id matches
            // this tank updates the score label.
            if(mPlayer.Id != player.Id)
            {
                return;
            }
            ServiceMessage.GetInstance().Notify<string>("ui_score", string.Format("{0:D}", mPlayer.Score));
        }

        private void Update()
        {
            if(mStatusPower)
            {
                // A full tank of 1 lasts about 1/0.7 ≈ 1.43 seconds of boosting.
                mPower -= Time.deltaTime * mPowerStep;
                // Running dry ends the boost here too. A later OnSpeedEnd then finds mStatusPower
                // false and does not subtract 2 a second time.
                if(0 > mPower) {
                    mPower = 0;
                    mIBase.SpeedRate -= 2;
                    mStatusPower = false;
                }
                ServiceMessage.GetInstance().Notify<float>("ui_power", mPower);
            }
            else if(1 > mPower)
            {
                // Refills at 0.14 per second, so going from 0 to 1 takes about 7.1 seconds; the
                // value is clamped at 1 below.
                mPower += Time.deltaTime * mPowerStep *0.2f;
                if(1 < mPower) {
                    mPower = 1;
                }
                ServiceMessage.GetInstance().Notify<float>("ui_power", mPower);
            }
        }
    }
}
