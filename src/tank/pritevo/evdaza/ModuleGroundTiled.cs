/*
 * Tiles mGround sprites as children in a grid centred on this object, sized from InfoMap.Size at
 * 100 pixels per unit.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class ModuleGroundTiled : MonoBehaviour
    {
        // 地板图片
        public Sprite mGround;

        private void Start()
        {
            // 数量
            var count_x = (int)Mathf.Floor(100 * InfoMap.Size.x / mGround.texture.width);
            // For example, Size.y 15 with a 512-px texture gives floor(1500/512) = 2, so j runs
            // from -1 to 1: three rows.
            var count_y = (int)Mathf.Floor(100 * InfoMap.Size.y / mGround.texture.height);

            // The bounds are inclusive on both sides, so an even count such as 4 gives five
            // columns (-2 to 2).
            for(int i = -count_x/2;i<=count_x/2;i++)
            {
                for(int j = -count_y/2;j<=count_y/2;j++)
                {
                    GameObject ground = new GameObject();
                    // 铺满地板
                    ground.transform.parent = transform;
                    ground.transform.localScale = Vector3.one;
                    // Steps by the tile's world size, so neighbouring tiles touch edge to edge.
                    ground.transform.localPosition = new Vector3{x=i*mGround.texture.width*0.01f,y=j*mGround.texture.height*0.01f,z=0  };
                    var renderer = ground.AddComponent<SpriteRenderer>();
                    renderer.sprite = mGround;
                }
            }
        }
    }
}
