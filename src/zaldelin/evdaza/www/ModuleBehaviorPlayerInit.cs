/*
 * When enabled, asks the components on the same GameObject, through SendMessage
 * "GetPlayerWithHand", to fill an InfoHand with their player.
 */
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class ModuleBehaviorPlayerInit : MonoBehaviour
    {

        void OnEnable()
        {
            InfoHand hand = new InfoHand();
            SendMessage("GetPlayerWithHand", hand);
            if (null != hand.Player)
            {
            }
        }
    }
}
