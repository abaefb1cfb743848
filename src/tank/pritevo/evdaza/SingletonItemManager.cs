/*
 * Keeps a table of item templates and hands out random items from it. Each template's Init
 * callback sets the item's duration and parameters and attaches the matching skill component to a
 * target object. Awake registers the single instance and fills the table. RandomItem picks a
 * template and gives the item a fresh Id from a counter that the factory callback also draws on.
 */
using UnityEngine;
using System.Collections.Generic;
using tank.pritevo.evdaza;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// Shared by every item of one kind; Init receives the target object and the item it should set
    /// up.
    /// </summary>
    public class ItemTemplate
    {
        //ID
        public int Id;
        //道具物品类型
        public int ItemType;
        //道具物品等级
        public int ItemLevel;
        //道具初始化接口
        public System.Action<GameObject, InfoItem> Init;
    }

    /// <summary>
    /// One item instance. The template's Init fills Time and Param, and Id tells apart items of the
    /// same template, as UiSkill matches its displayed entries by this Id.
    /// </summary>
    public class InfoItem
    {
        //道具唯一ID
        public int Id;
        //时间参数
        public float Time;
        //道具模板信息
        public ItemTemplate Template;
        //道具特殊参数
        public List<string> Param = new List<string>();
    }

    public class SingletonItemManager : MonoBehaviour
    {
        static SingletonItemManager sInstance = null;
        /// <summary>
        /// Next item Id, starting at 1 and rising by one per item. It is shared by RandomItem and
        /// the factory callback, so their Ids don't collide.
        /// </summary>
        int mIndex = 1;

        public static SingletonItemManager GetInstance()
        {
            // Null before Awake and after OnDestroy.
            return sInstance;
        }

        List<ItemTemplate> mTemplates = new List<ItemTemplate>();

        public InfoItem RandomItem(int ItemType, int ItemLevel)
        {
            // Random.Range with int bounds excludes the maximum, so with five templates index runs
            // from 0 to 4.
            int index = Random.Range(0, mTemplates.Count); 
            return new InfoItem()
            {
                Id = mIndex++,
                Template = mTemplates[index],
                Time = 0
            };
        }

        void Awake()
        {
            sInstance = this;
            System.Action<GameObject, InfoItem> actionAttackAddition = (GameObject obj, InfoItem item) =>
            {
                item.Time = 10.0f;
                item.Param.Add("10");
                ModuleSkillAttackAddition skillAttack = obj.AddComponent<ModuleSkillAttackAddition>();
                skillAttack.Item = item;
            };
            sInstance.mTemplates.Add(new ItemTemplate()
            {
                Id = 1,
                ItemType = 1,
                ItemLevel = 1,
                Init = actionAttackAddition,
            });
            System.Action<GameObject, InfoItem> actionFireAccelerate = (GameObject obj, InfoItem item) =>
            {
                item.Time = 9.0f;
                item.Param.Add("1.0");
                ModuleSkillFireAccelerate skill = obj.AddComponent<ModuleSkillFireAccelerate>();
                skill.Item = item;
            };
            sInstance.mTemplates.Add(new ItemTemplate()
            {
                Id = 2,
                ItemType = 1,
                ItemLevel = 1,
                Init = actionFireAccelerate,
            });
            System.Action<GameObject, InfoItem> actionMoveAccelerate = (GameObject obj, InfoItem item) =>
            {
                item.Time = 8.0f;
                item.Param.Add("1.0");
                ModuleSkillMoveAccelerate skill = obj.AddComponent<ModuleSkillMoveAccelerate>();
                skill.Item = item;
            };
            sInstance.mTemplates.Add(new ItemTemplate()
            {
                Id = 3,
                ItemType = 1,
                ItemLevel = 1,
                Init = actionMoveAccelerate,
            });
            // This template is not added to mTemplates, so RandomItem never picks it. Its Id stays
            // 0, so UiSkill would load the sprite skill_0 for its items.
            ItemTemplate templateMoveSlow = new ItemTemplate()
            {
                ItemType = 2,
                Init = (GameObject subObj, InfoItem subItem) =>
                {
                    subItem.Time = 3.0f;
                    subItem.Param.Add("-0.3f");
                    ModuleSkillMoveSlow skill = subObj.AddComponent<ModuleSkillMoveSlow>();
                    skill.Item = subItem;
                },
            };
            // Attaches a ModuleFactoryBuffer holding an item of the slow template with a 10-second
            // Time; that template's Init replaces Time with 3.0 when it runs.
            System.Action<GameObject, InfoItem> action = (GameObject obj, InfoItem item) =>
            {
                item.Time = 12.0f;
                ModuleFactoryBuffer skillFactory = obj.AddComponent<ModuleFactoryBuffer>();
                skillFactory.Item = new InfoItem()
                {
                    Id = mIndex++,
                    Time = 10.0f,
                    Template = templateMoveSlow
                };
            };
            sInstance.mTemplates.Add(new ItemTemplate()
            {
                Id = 4,
                ItemType = 2,
                ItemLevel = 1,
                Init = action,
            });
            System.Action<GameObject, InfoItem> actionBullet = (GameObject obj, InfoItem item) =>
            {
                item.Time = 15.0f;
                ModuleSkillBullet skill = obj.AddComponent<ModuleSkillBullet>();
                skill.Item = item;
                skill.mPath = "Prefabs/Bullet_2";
            };
            sInstance.mTemplates.Add(new ItemTemplate()
            {
                Id = 5,
                ItemType = 1,
                ItemLevel = 1,
                Init = actionBullet,
            });
        }

        public void OnDestroy()
        {
            sInstance = null;
        }
    }

}
