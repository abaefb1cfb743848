/*
 * The IModuleProxyItem that ModuleHurt calls after each applied hit. When this tank's Life is 0
 * and Item is set, it spawns a ModuleBoxItem at the tank's position with ObjFrom set to this tank.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class ModuleProxyItem : MonoBehaviour, IModuleProxyItem
    {
        // 道具
        public InfoItem Item {get;set;}

        public void OnProxy(GameObject other)
        {
            var player = GetComponent<ModulePlayer>();
            // Called after every hit, but drops only on the fatal one; a missing ModulePlayer
            // means no drop.
            if(null != player && 0 >= player.Player.Life)
            {
                if(null != Item)
                {
                    // A fresh root object, so the box stays after the tank is destroyed.
                    var go = new GameObject();
                    go.transform.position = transform.position;
                    var itemBox = go.AddComponent<ModuleBoxItem>();
                    itemBox.Item = Item;
                    itemBox.ObjFrom = gameObject;
                }
            }
        }
    }
}
