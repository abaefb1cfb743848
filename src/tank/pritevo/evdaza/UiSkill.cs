/*
 * Draws a row of icons for active timed items, each with a vertical fill that drains over the
 * item's Time. "ui_skill_add" shows an item unless its Id is already shown, and "ui_skill_remove"
 * hides it at once. A coroutine updates the fills every 0.1 seconds and retires expired entries.
 * Hidden entries go to a pool and are reused for later items of the same template, since their
 * icon depends on the template Id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{

    /// <summary>
    /// One icon slot. Id is the shown item's Id, or 0 while pooled; IdTemplate picks the slot for
    /// reuse; TimeStart and TimeSkill give the span the fill covers.
    /// </summary>
    class InfoUiSkill
    {
        public int Id;
        public int IdTemplate;
        public GameObject Node;
        public Image mIcon;
        public Image mSkill;
        public float TimeStart;
        public float TimeSkill;
    }
    public class UiSkill : MonoBehaviour
    {
        List<InfoUiSkill> mSkillDisplays = new List<InfoUiSkill>();
        List<InfoUiSkill> mSkillPools = new List<InfoUiSkill>();
        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<InfoItem>("ui_skill_add", OnSkillAdd);
            ServiceMessage.GetInstance().AddListener<InfoItem>("ui_skill_remove", OnSkillRemove);
            // 失活时协程停止，重新激活时再启动
            StartCoroutine(SkillDisplay());
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<InfoItem>("ui_skill_add", OnSkillAdd);
            ServiceMessage.GetInstance().RemoveListener<InfoItem>("ui_skill_remove", OnSkillRemove);
        }

        InfoUiSkill AddSkill(InfoItem item)
        {
            InfoUiSkill skillCreate = new InfoUiSkill();
            skillCreate.Node = new GameObject();
            skillCreate.Node.transform.parent = transform;
            skillCreate.Node.transform.localPosition = Vector3.zero;
            skillCreate.Node.transform.localScale = Vector3.one;

            // With TimeSkill 0 the next tick would retire the slot; OnSkillAdd sets the real
            // duration right after this call.
            skillCreate.TimeStart = Time.time;
            skillCreate.TimeSkill = 0;
            skillCreate.IdTemplate = item.Template.Id;

            GameObject obj = new GameObject();
            obj.transform.parent = skillCreate.Node.transform;
            obj.transform.localPosition = new Vector3() { x = 0.0f, y = 0.0f, z = 1.0f };
            obj.transform.localScale = Vector3.one;
            skillCreate.mIcon = obj.AddComponent<Image>();
            // The icon is chosen by template Id, e.g. template 3 loads "Sprites/Tank/skill_3".
            skillCreate.mIcon.sprite = Resources.Load<Sprite>(string.Format("Sprites/Tank/skill_{0:D}", item.Template.Id)) ;
            skillCreate.mIcon.SetNativeSize();

            obj = new GameObject();
            obj.transform.parent = skillCreate.Node.transform;
            obj.transform.localPosition = new Vector3() { x = 0.0f, y = 0.0f, z = 0.0f };
            obj.transform.localScale = Vector3.one;
            skillCreate.mSkill = obj.AddComponent<Image>();
            skillCreate.mSkill.sprite = Resources.Load<Sprite>("Sprites/Tank/skill_line");
            skillCreate.mSkill.SetNativeSize();
            skillCreate.mSkill.type = Image.Type.Filled;
            skillCreate.mSkill.fillMethod = Image.FillMethod.Vertical;
            // Fill origin 1 is Top for a vertical fill.
            skillCreate.mSkill.fillOrigin = 1;
            skillCreate.mSkill.fillAmount = 1;
            skillCreate.mSkill.fillClockwise = false;
            // Starts hidden; OnSkillAdd shows it after setting its times.
            skillCreate.Node.SetActive(false);
            return skillCreate;
        }

        IEnumerator SkillDisplay()
        {
            float timeCurrent = Time.time;
            bool bResetPosition = false;
            while (true)
            {
                bResetPosition = false;
                timeCurrent = Time.time;
                // Runs backwards so RemoveAt doesn't shift entries not yet visited.
                for (int index = mSkillDisplays.Count - 1; index >= 0; --index)
                {
                    InfoUiSkill info = mSkillDisplays[index];
                    // Entries with a near-zero duration or an elapsed time are retired. Otherwise
                    // the fill drops linearly, e.g. with TimeSkill 9 and 3 seconds gone,
                    // fillAmount is 1 - 3/9 ≈ 0.67.
                    if (0.00001f < info.TimeSkill && timeCurrent - info.TimeStart < info.TimeSkill)
                    {
                        info.mSkill.fillAmount = 1.0f - (timeCurrent - info.TimeStart) / info.TimeSkill;
                    }
                    else
                    {
                        info.Node.SetActive(false);
                        info.Id = 0;
                        mSkillPools.Add(info);
                        mSkillDisplays.RemoveAt(index);
                        bResetPosition = true;
                    }
                }

                // Closes the gaps left by retired entries.
                if(bResetPosition)
                {
                    ResetSkillPosition();
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        void OnSkillAdd(InfoItem item)
        {
            InfoUiSkill skill = null;
            foreach(InfoUiSkill info in mSkillDisplays)
            {
                if(info.Id == item.Id)
                {
                    skill = info;
                    break;
                }
            }

            // An item whose Id is already shown is left as is, with its start time unchanged.
            if(null == skill)
            {
                for(int index=0; index<mSkillPools.Count; ++index)
                {
                    // Reuse requires the same template because the icon sprite was loaded for that
                    // template and is not reloaded.
                    if(mSkillPools[index].IdTemplate == item.Template.Id)
                    {
                        skill = mSkillPools[index];
                        mSkillPools.RemoveAt(index); 
                        break;
                    }
                }
                if(null == skill)
                {
                    skill = AddSkill(item);
                }
                skill.Id = item.Id;
                skill.TimeStart = Time.time;
                // The fill spans item.Time, the duration set by the template's Init, counted from
                // this call.
                skill.TimeSkill = item.Time;
                skill.mSkill.fillAmount = 1;
                skill.Node.SetActive(true);
                mSkillDisplays.Add(skill);
                ResetSkillPosition();
            }
        }

        void ResetSkillPosition()
        {
            // Slots are placed 40 units apart from the left in list order, e.g. the third at x 80.
            float width = 40.0f;
            for (int index = 0; index < mSkillDisplays.Count; ++index)
            {
                mSkillDisplays[index].Node.transform.localPosition = new Vector3() { x = index * width, y = 0.0f, z = 0.0f };
            }
        }

        void OnSkillRemove(InfoItem item)
        {
            for (int index = mSkillDisplays.Count - 1; index >= 0; --index)
            {
                InfoUiSkill info = mSkillDisplays[index];
                // Only the first match from the end is removed, then the loop stops.
                if (info.Id == item.Id)
                {
                    info.Node.SetActive(false);
                    info.Id = 0;
                    mSkillPools.Add(info);
                    mSkillDisplays.RemoveAt(index);
                    ResetSkillPosition();
                    break;
                }
            }
           
        }
    }
}
