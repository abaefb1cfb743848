using UnityEngine;
using UnityEngine.UI;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 座位操作: shows this seat's give-up, tip and chu-pai buttons and counts its timer down once a
    /// second while its player chooses cards, as ModuleUserControl tells; an empty button is skipped.
    /// </summary>
    public class UiUserControl : MonoBehaviour
    {
        /// <summary>
        /// 放弃
        /// </summary>
        public GameObject mGiveUp;
        /// <summary>
        /// 提示
        /// </summary>
        public GameObject mTip;
        /// <summary>
        /// 出牌
        /// </summary>
        public GameObject mChuPai;
        /// <summary>
        /// 倒计时
        /// </summary>
        public Text mTimer;
        private InfoPlayer mPlayer;
        private int mTime;

        /// <summary>
        /// Told by UiComputerPoker.SetPlayer on the same seat.
        /// </summary>
        public void SetPlayer(InfoPlayer player)
        {
            mPlayer = player;
        }

        void OnEnable()
        {
            Show(mGiveUp, false);
            Show(mTip, false);
            Show(mChuPai, false);
            Show(mTimer.gameObject, false);
            ServiceMessage.GetInstance().AddListener<InfoPlayer, bool>("ui_user_give_up", UiGiveUp);
            ServiceMessage.GetInstance().AddListener<InfoPlayer, bool>("ui_user_tip", UiTip);
            ServiceMessage.GetInstance().AddListener<InfoPlayer, bool>("ui_user_chu_pai", UiChuPai);
            ServiceMessage.GetInstance().AddListener<InfoPlayer, int>("ui_user_timer", UiTimer);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer, bool>("ui_user_give_up", UiGiveUp);
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer, bool>("ui_user_tip", UiTip);
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer, bool>("ui_user_chu_pai", UiChuPai);
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer, int>("ui_user_timer", UiTimer);
        }

        void UiGiveUp(InfoPlayer player, bool show)
        {
            if (player == mPlayer) Show(mGiveUp, show);
        }

        void UiTip(InfoPlayer player, bool show)
        {
            if (player == mPlayer) Show(mTip, show);
        }

        void UiChuPai(InfoPlayer player, bool show)
        {
            if (player == mPlayer) Show(mChuPai, show);
        }

        /// <summary>
        /// 计时: counts down from time once a second; 0 stops and hides it
        /// </summary>
        void UiTimer(InfoPlayer player, int time)
        {
            if (player != mPlayer)
            {
                return;
            }
            CancelInvoke("OnTimer");
            mTime = time;
            mTimer.text = mTime.ToString();
            Show(mTimer.gameObject, 0 < mTime);
            if (0 < mTime)
            {
                InvokeRepeating("OnTimer", 1.0f, 1.0f);
            }
        }

        void OnTimer()
        {
            mTimer.text = (--mTime).ToString();
            if (0 >= mTime)
            {
                CancelInvoke("OnTimer");
            }
        }

        void Show(GameObject obj, bool show)
        {
            if (null != obj)
            {
                obj.SetActive(show);
            }
        }
    }
}
