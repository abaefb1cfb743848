/*
 * Swaps the gun's bullet prefab to the one at mPath for Item.Time seconds, then restores
 * "Prefabs/Bullet_1". First it removes any ModuleProxyBullet, so that skill's own timer cannot
 * restore the default early.
 */
using System.Collections;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 技能 发射不同的炮弹
    /// </summary>
    public class ModuleSkillBullet : MonoBehaviour
    {
        public InfoItem Item { get; set; }
        public string mPath;

        private void Start()
        {
            StartCoroutine(Skill());
        }

        private IEnumerator Skill()
        {
            var modulePlayer = GetComponent<ModulePlayer>();
            if (null != modulePlayer)
            {
                var moduleTank = GetComponent<ModuleTank>();
                if (null != moduleTank)
                {
                    var iGun = moduleTank.GetGun().GetComponent<IModuleGun>();
                    if (iGun != null)
                    {
                        // Destroying the other component also stops its coroutine, so it will not
                        // reset the prefab later.
                        var moduleBullet = GetComponent<ModuleProxyBullet>();
                        if (null != moduleBullet)
                        {
                            Destroy(moduleBullet);
                        }

                        // The as cast gives null if the asset at mPath is not a GameObject.
                        iGun.Bullet = Resources.Load(mPath) as GameObject;
                        yield return new WaitForSeconds(Item.Time);
                        // Restores a fixed default rather than whatever prefab was there before.
                        iGun.Bullet = Resources.Load("Prefabs/Bullet_1") as GameObject;
                    }
                }
            }
            // Runs even when a required component is missing, so the skill always removes itself.
            Destroy(this);
        }
    }
}
