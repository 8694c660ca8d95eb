/*
 * Holds Nucleus return codes; Failure is the only one defined.
 */
namespace Nucleus_GW.CommonDataBase
{
    public static class NucleusEnumerators
    {
        public enum ReturnCode_Nucleus
        {
            Failure
        }
    }
}
