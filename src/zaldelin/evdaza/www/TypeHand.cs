namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 牌型
    /// </summary>
    public enum TypeHand
    {
        // 无效
        TYPE_HAND_NONE = 0,
        // 单牌
        TYPE_HAND_DAN = 1,
        // 对子(连对)
        TYPE_HAND_DUI = 2,
        // 三带一
        TYPE_HAND_SAN = 3,
        // 顺子
        TYPE_HAND_LONG = 4,
        // 炸弹
        TYPE_HAND_ZHADAN = 5,
    }
}
