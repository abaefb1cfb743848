namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 玩家信息
    /// </summary>
    public class InfoPlayer
    {
        // 玩家ID
        public string Id;
        // 玩家昵称
        public string Name;
        // 生命值
        public int Life = 100;
        // 最大生命值
        public int MaxLife = 100;
        // 积分
        public int Score;
        // 阵营
        public int Camp;
    }
}
