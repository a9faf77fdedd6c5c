/*
 * Holds the accepted-values text shared by every boolean device parameter.
 */
namespace PRIRORA.IODevice.Parameter
{
    public static class BoolValueHelper
    {
        public static string StaticAcceptedValues = "\"True\", \"False\"";
    }
}
