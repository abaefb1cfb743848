/*
 * Zeroes incoming damage for Item.Time seconds by registering a callback on ModuleHurt that sets
 * the Hurt of each InfoHurt it receives to 0. The item is announced as "ui_skill", and after the
 * wait the callback is removed and the component destroys itself.
 */
using UnityEngine;
using System.Collections;

namespace tank.pritevo.evdaza
{
    public class ModuleSkillShield : MonoBehaviour
    {
        public InfoItem Item { get; set; }

        ModuleHurt mHurt = null;
        private void Start()
        {
            mHurt = GetComponent<ModuleHurt>();
            StartCoroutine(Skill());
        }

        IEnumerator Skill()
        {
            System.Action<InfoHurt> call = (InfoHurt info) =>
            {
                info.Hurt = 0;
            };

            mHurt.AddCall(call, 0);

            ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill", Item);

            yield return new WaitForSeconds(Item.Time);

            mHurt.RemoveCall(call);

            Destroy(this);
        }

        
    }
}
