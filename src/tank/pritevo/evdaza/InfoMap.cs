using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 地图信息
    /// </summary>
    public class InfoMap
    {
        // 地图大小
        public static Vector3 Size = new Vector3(24,15);
    }
}
