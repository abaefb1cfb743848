using System.Collections.Generic;

/// <summary>
/// 玩家数据
/// </summary>
public class InfoPlayerTetris
{
    public string Id;
    public string Name;
    public int Score;
    public float Speed;
    public float RateSpeed;
    /// <summary>
    /// 玩家编号
    /// </summary>
    public int Number;
    /// <summary>
    /// 下个方块
    /// </summary>
    public List<InfoTetris> NextBlocks = new List<InfoTetris>();
    /// <summary>
    /// 当前方块
    /// </summary>
    public InfoTetris Block = InfoTetris.CreateBlock();
}
