/*
 * Grows a laser sprite along its local Y axis from nothing up to mHeight world units at mSpeed
 * units per second, then holds it. Start flattens the Y scale to 0 and records the texture's pixel
 * size. Each Update in status 0 raises the scale and resizes the collider. Once the length reaches
 * mHeight, it snaps to exactly mHeight and moves to status 1, after which the laser no longer
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 激光命中后的效果
    /// </summary>
    public class ModuleBulletLaser : ModuleBullet
    {
        // 贴图实际大小
        private Vector2 mTextureSize;
        // 状态
        private int mStatus;

        /// <summary>
        /// Trigger box resized on every growth frame so hits match the visible length.
        /// </summary>
        private BoxCollider2D mBox;

        // 笔刷的长度
        public float mHeight = 0.96f;

        /// <summary>
        /// Y scale starts at 0, so the laser is invisible on its first frame and grows from its
        /// pivot.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            var scale = transform.localScale;
            scale.y = 0;
            transform.localScale = scale;
            mTextureSize = new Vector2(GetComponent<SpriteRenderer>().sprite.texture.width, GetComponent<SpriteRenderer>().sprite.texture.height);
            mBox = GetComponent<BoxCollider2D>();
        }

        protected override void Update()
        {
            base.Update();

            if (0 == mStatus)
            {
                // 逐步修改笔刷长度
                var scale = transform.localScale;
                // Current world length, taking 100 pixels per unit: for a 96-px-tall texture at
                // scale.y 0.5, this gives 0.01*96*0.5 = 0.48.
                var localHeight = 0.01f * mTextureSize.y * scale.y;
                if (localHeight < mHeight)
                {
                    // 笔刷变粗
                    scale.y = (localHeight + mSpeed * Time.deltaTime) / (0.01f * mTextureSize.y);
                    transform.localScale = scale;
                }
                else
                {
                    // Snaps to the exact length so the last frame's step cannot overshoot: mHeight
                    // 0.96 on a 96-px texture gives scale.y 1.
                    scale.y = mHeight / (0.01f * mTextureSize.y);
                    transform.localScale = scale;
                    // From here Update does nothing, so length and collider stay fixed.
                    mStatus = 1;
                }

                // 调整碰撞盒的长度
                mBox.size = new Vector2(0.01f * mTextureSize.x, 0.01f * mTextureSize.y);
                // The size is in unscaled local units, and the transform's Y scale stretches it.
                // The half-height offset makes the box run from the pivot upward instead of being
                // centred on it.
                mBox.offset = new Vector2(0, 0.5f * mBox.size.y);
            }
            else if (1 == mStatus)
            {
                // 稳定状态
            }
            else if (2 == mStatus)
            {
            }
        }
    }
}
