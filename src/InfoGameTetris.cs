using System.Collections.Generic;

/// <summary>
/// 游戏数据: the board and its players
/// </summary>
public class InfoGameTetris
{
    private static InfoGameTetris sInstance = null;

    public static InfoGameTetris GetInstance()
    {
        if (null == sInstance)
        {
            sInstance = new InfoGameTetris();
        }
        return sInstance;
    }

    /// <summary>
    /// 棋盘
    /// </summary>
    public InfoTetris Block = new InfoTetris { Block = new List<List<int>>() };
    /// <summary>
    /// 玩家列表
    /// </summary>
    public List<InfoPlayerTetris> Players = new List<InfoPlayerTetris>();
}
