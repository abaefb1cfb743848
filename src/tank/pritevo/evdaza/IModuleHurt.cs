namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 受伤接口
    /// </summary>
    public interface IModuleHurt
    {
    }
}
