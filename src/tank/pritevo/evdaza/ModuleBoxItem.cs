/*
 * Drops a pickup that, when touched by anything other than its source object, applies its item
 * template to that object and disappears. Item and ObjFrom must be set before Start, which builds
 * the sprite and trigger collider and starts the lifetime coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace tank.pritevo.evdaza
{
    public class ModuleBoxItem : MonoBehaviour
    {
        public GameObject ObjFrom
        {
            get { return mObjFrom; }
            set { mObjFrom = value; }
        }

        private GameObject mObjFrom;
        public InfoItem Item { get; set; }
        SpriteRenderer mRenderer;

        void Start()
        {
            mRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            // The sprite path is built from the item template's Id.
            mRenderer.sprite = Resources.Load<Sprite>(string.Format("Sprites/Tank/skill_{0:D}", Item.Template.Id));
            transform.localScale = Vector3.one;

            BoxCollider2D box = this.gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            StartCoroutine(Skill());
        }

        /// <summary>
        /// The pickup waits 8 seconds, then blinks six times by fading between 0.2 and full alpha
        /// over one second each, and is destroyed. That gives 14 seconds in total if nothing picks
        /// it up.
        /// </summary>
        IEnumerator Skill()
        {
            yield return new WaitForSeconds(8.0f);
            for (int i = 0; i < 6; i++)
            {
                mRenderer.DOFade(i % 2 == 0 ? 0.2f : 1, 1.0f);
                yield return new WaitForSeconds(1.0f);
            }
            Destroy(this.gameObject);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject == mObjFrom)
            {
                return;
            }
            // Init receives the touching object and this item, and the pickup is destroyed right
            // after, so it applies only once.
            Item.Template.Init(other.gameObject, Item);
            Destroy(this.gameObject);
        }
    }
}
