namespace ZalneLix.MPUS.X.MPUSObject
{
    /// <summary>
    /// What Engine.FillShareInfo hands out for a portal's assignment to a shared area.
    /// </summary>
    public interface IShareInfo
    {
    }
}
