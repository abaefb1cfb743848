namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 玩家类型
    /// </summary>
    public enum TypePlayer
    {
    }
}
