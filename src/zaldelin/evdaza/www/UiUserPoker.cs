using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 玩家手牌: child i of mObjPokers shows card i of your hand (as ModuleUserTouch reads them), a
    /// selected card raised.
    /// </summary>
    public class UiUserPoker : MonoBehaviour
    {
        /// <summary>
        /// 玩家牌对象
        /// </summary>
        public GameObject mObjPokers;
        /// <summary>
        /// 牌间距
        /// </summary>
        public float mSpace = 0.45f;
        /// <summary>
        /// 选中抬高
        /// </summary>
        public float mRaise = 0.3f;
        private InfoPlayer mPlayer;

        /// <summary>
        /// Told by UiComputerPoker.SetPlayer on the same seat.
        /// </summary>
        public void SetPlayer(InfoPlayer player)
        {
            mPlayer = player;
        }

        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<InfoPlayer>("ui_fa_pai", UiFaPai);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoPlayer>("ui_fa_pai", UiFaPai);
        }

        void UiFaPai(InfoPlayer player)
        {
            if (player != mPlayer)
            {
                return;
            }
            Transform pokers = mObjPokers.transform;
            for (int index = pokers.childCount; index < player.Pokers.Count; ++index)
            {
                GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Poker"));
                obj.transform.SetParent(pokers);
            }
            for (int index = 0; index < pokers.childCount; ++index)
            {
                Transform child = pokers.GetChild(index);
                child.gameObject.SetActive(index < player.Pokers.Count);
                if (index >= player.Pokers.Count)
                {
                    continue;
                }
                InfoPoker poker = player.Pokers[index];
                child.GetComponent<UiPoker>().SetInfoPoker(poker);
                // Earlier cards in front, as ModuleUserTouch gives a click to the first card that holds it.
                child.localPosition = new Vector3(mSpace * (index - 0.5f * (player.Pokers.Count - 1)), poker.bSelect ? mRaise : 0, 0.01f * index);
            }
        }
    }
}
