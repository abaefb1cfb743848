/*
 * Shows one player's seat: how many cards they hold and the last hand they played. SetPlayer binds
 * the seat and passes the player to other components on the GameObject, and GetPlayerWithHand
 * answers SendMessage queries for it. "ui_fa_pai" refreshes the count, and "ui_chu_pai" lays out
 * the played cards or hides them when another player plays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace zaldelin.evdaza.www
{
    public class UiComputerPoker : MonoBehaviour
    {
        /// <summary>
        /// 当前出牌
		/// </summary>
		public GameObject mObjChuPai;
        /// <summary>
        /// 牌数
        /// </summary>
        public Text mPokerCount;

        /// <summary>
        /// 用户
        /// </summary>
        private InfoPlayer mPlayer;

		public void SetPlayer(InfoPlayer player)
		{
            // This check also ends the recursion. SendMessage below calls SetPlayer on every
            // component of this GameObject, this one included, so mPlayer must be set before it.
            if (player == mPlayer)
                return;
			mPlayer = player;
            SendMessage("SetPlayer", mPlayer, SendMessageOptions.DontRequireReceiver);
		}

		public void GetPlayerWithHand(InfoHand hand)
		{
			hand.Player = mPlayer;
		}

		void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("ui_fa_pai", UiFaPai);
            ServiceMessage.GetInstance().AddListener<InfoHand>("ui_chu_pai", UiChuPai);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("ui_fa_pai", UiFaPai);
            ServiceMessage.GetInstance().RemoveListener<InfoHand>("ui_chu_pai", UiChuPai);
        }

        /// <summary>
        /// 玩家发牌
        /// </summary>
        void UiFaPai(InfoPlayer player)
        {
            if (player != mPlayer)
            {
                return;
            }
            SetPokerCount(player.Pokers.Count);
        }

        /// <summary>
        /// the pokers
        /// </summary>
        /// <param name="hand">hand</param>
        void UiChuPai(InfoHand hand)
        {
            if (hand.Player != mPlayer)
            {
                // Someone else played, so this seat's previous cards are hidden.
                for (int index = 0; index < mObjChuPai.transform.childCount; ++index)
                {
                    if (mObjChuPai.transform.GetChild(index).gameObject.activeSelf)
                        mObjChuPai.transform.GetChild(index).gameObject.SetActive(false);
                }
                return;
            }

            // 牌不够 添加
            for (int index = mObjChuPai.transform.childCount; index < hand.Pokers.Count; ++index)
            {
                // Card objects are pooled: the child list only grows, adding new Prefabs/Poker
                // instances until there is one per played card.
                GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Poker"));
                obj.transform.SetParent(mObjChuPai.transform);
                obj.transform.localPosition = Vector3.zero;
            }

            for (int index = 0; index < mObjChuPai.transform.childCount; ++index)
            {
                mObjChuPai.transform.GetChild(index).gameObject.SetActive(index < hand.Pokers.Count);
            }

            // 显示牌
            for (int index = 0; index < hand.Pokers.Count; ++index)
            {
                mObjChuPai.transform.GetChild(index).GetComponent<UiPoker>().SetInfoPoker(hand.Pokers[index]);
                Vector3 pos = mObjChuPai.transform.GetChild(index).transform.localPosition;
                // Cards are centred around x = 0 in steps of 10, using integer division: 5 cards
                // give -20 to 20, and 4 cards give -10 to 20. Setting z to the index orders the
                // overlap.
                pos.x = 10 * (index - (hand.Pokers.Count - 1) / 2);
                pos.z = index;
                mObjChuPai.transform.GetChild(index).transform.localPosition = pos;
            }
        }

        /// <summary>
        /// 设置牌数
        /// </summary>
        /// <param name="count">牌数</param>
        void SetPokerCount(int count)
        {
            mPokerCount.text = string.Format("{0}", count);
        }
    }
}
