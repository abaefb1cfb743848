/*
 * The base for timed skills, holding the InfoItem whose Time and Param the subclasses read.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 技能计算
    /// </summary>
    public class ModuleSkill : MonoBehaviour
    {
        // 道具信息
        private InfoItem mItem;

        public InfoItem Item
        {
            get => mItem;
            set => mItem = value;
        }
    }
}
