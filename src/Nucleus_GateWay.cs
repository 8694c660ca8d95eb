namespace Nucleus_GW.CommonDataBase
{
    /// <summary>
    /// The gateway that CallProcessFunctions creates. None of its members is used.
    /// </summary>
    public class Nucleus_GateWay
    {
    }
}
