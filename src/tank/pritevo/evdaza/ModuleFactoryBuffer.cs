/*
 * For Item.Time seconds, registers AddBuffer on this object's ModuleProxyBuffer so that each
 * bullet passed through it gets Item.Template.Init. It then unregisters the callback and removes
 * itself.
 */
using System.Collections;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 技能 给发射的炮弹附加效果
    /// </summary>
    public class ModuleFactoryBuffer : ModuleSkill
    {
        private void Start()
        {
            StartCoroutine(Skill());
        }

        private IEnumerator Skill()
        {
            var moduleBuffer = GetComponent<ModuleProxyBuffer>();
            if(null != moduleBuffer) {
                // The delegate is held in a variable so RemoveProxy receives the same instance
                // that was added.
                var action = new System.Action<GameObject>(AddBuffer);
                moduleBuffer.AddProxy(action);

                yield return new WaitForSeconds(Item.Time);

                moduleBuffer.RemoveProxy(action);
            }
            // Runs whether or not a ModuleProxyBuffer was found, so the skill always ends.
            Destroy(this);
        }

        private void AddBuffer(GameObject obj)
        {
            Item.Template.Init(obj, Item);
        }
    }
}
