namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 玩家类型
    /// </summary>
    public enum TypePlayer
    {
        // 玩家
        TYPE_PLAYER_USER = 0,
        // 电脑
        TYPE_PLAYER_COMPUTER = 1,
    }
}
