using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// Toggles the selection of a card tapped by the player owning this object, only on that
    /// player's turn.
    /// </summary>
    public class ModuleUserTouch : MonoBehaviour
    {
        /// <summary>
        /// 玩家牌对象
        /// </summary>
        public GameObject mObjPokers;
        /// <summary>
        /// 玩家
        /// </summary>
        private InfoPlayer mPlayer;

        // Use this for initialization
        void Start()
        {

            InfoHand hand = new InfoHand();
            // The owning player comes from a sibling component that answers GetPlayerWithHand.
            SendMessage("GetPlayerWithHand", hand);
            mPlayer = hand.Player;
        }

        // Update is called once per frame
        void Update()
        {
            Vector2 position = Vector2.zero;
            bool bTouch = false;
            // Mouse and touch positions are mapped to an 8 by 4.8 area centred on the screen, e.g.
            // a click at the screen centre gives (0, 0).
            if (Input.GetMouseButtonDown(0))
            {
                // 屏幕尺寸 8.0f x 4.8f
                position = new Vector2()
                {
                    x = 8f * ((Input.mousePosition.x - Screen.width * 0.5f) / Screen.width),
                    y = 4.8f * ((Input.mousePosition.y - Screen.height * 0.5f) / Screen.height),
                };
                bTouch = true;
            }
            else if (0 < Input.touchCount && TouchPhase.Began == Input.touches[0].phase)
            {
                // Mapped as the mouse path.
                Vector2 touch = Input.touches[0].position;
                position = new Vector2(8f * ((touch.x - Screen.width * 0.5f) / Screen.width), 4.8f * ((touch.y - Screen.height * 0.5f) / Screen.height));
                bTouch = true;
            }

            if (true == bTouch)
            {

                // 检查牌
                InfoPlayer Current = GameModel.GetInstance().PlayerCurrent;
                if (mPlayer != Current)
                {
                    return;
                }
                Transform trans = null;
                // Child i is taken to show card i, so the loop stops at the shorter of the two
                // lists.
                for(int index=0; index<mObjPokers.transform.childCount && index<mPlayer.Pokers.Count; ++index)
                {
                    trans = mObjPokers.transform.GetChild(index);
                    if (!trans.gameObject.activeSelf)
                        continue;

                    // Hit box is 0.96 by 1.28 centred on the card; the first match in child order
                    // wins.
                    Rect rect = new Rect(trans.position.x - 0.48f, trans.position.y - 0.64f, 0.96f, 1.28f);
                    if (true == rect.Contains(position))
                    {
                        // 点中牌
                        mPlayer.Pokers[index].bSelect = !mPlayer.Pokers[index].bSelect;

                        // 刷新牌
                        ServiceMessage.GetInstance().Notify<InfoPlayer>("ui_fa_pai", mPlayer);
                        break;
                    }
                }
            }
        }
    }
}
