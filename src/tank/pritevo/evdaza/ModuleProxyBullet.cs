using System.Collections;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 技能 发射不同的炮弹
    /// </summary>
    public class ModuleProxyBullet : MonoBehaviour
    {
        public InfoItem Item {get;set;}
        public string mPath;
        public float mTime;

        private void Start()
        {
            StartCoroutine(Skill());
        }

        /// <summary>
        /// Swaps the gun's shell prefab for mTime seconds, then restores Prefabs/Bullet_1, as
        /// ModuleSkillBullet does.
        /// </summary>
        private IEnumerator Skill()
        {
            var modulePlayer = GetComponent<ModulePlayer>();
            if(null != modulePlayer) {
                var moduleTank = GetComponent<ModuleTank>();
                if(null != moduleTank)
                {
                    var iGun = moduleTank.GetGun().GetComponent<IModuleGun>();
                    if(iGun!=null)
                    {
                        // Removes an earlier ModuleProxyBullet on the same object, not this one.
                        var moduleBullet = GetComponent<ModuleProxyBullet>();
                        if(null != moduleBullet && this != moduleBullet) {
                            Destroy(moduleBullet);
                        }

                        iGun.Bullet = Resources.Load<GameObject>(mPath);
                        yield return new WaitForSeconds(mTime);
                        iGun.Bullet = Resources.Load<GameObject>("Prefabs/Bullet_1");
                    }
                }
            }
        }
    }
}
