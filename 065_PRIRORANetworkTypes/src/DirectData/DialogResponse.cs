/*
 * Delegate type for dialog responses; it takes one ResponseData and returns nothing.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public delegate void DialogResponse(ResponseData responseData);
}
