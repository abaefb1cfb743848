namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 玩家标识
    /// </summary>
    public enum TagPlayer
    {
    }
}
