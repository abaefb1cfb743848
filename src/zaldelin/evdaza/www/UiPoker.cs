/*
 * Swaps the SpriteRenderer's sprite on each SetInfoPoker call. A code with no matching resource
 * makes Resources.Load return null, so no sprite is shown.
 */
using UnityEngine;

namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 一张牌的显示: the card's sprite Sprites/poker_CODE
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class UiPoker : MonoBehaviour
    {
        public void SetInfoPoker(InfoPoker poker)
        {
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(string.Format("Sprites/poker_{0}", (int)poker.Poker));
        }
    }
}
