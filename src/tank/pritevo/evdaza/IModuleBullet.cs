namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 炮弹接口
    /// </summary>
    public interface IModuleBullet
    {
    }
}
