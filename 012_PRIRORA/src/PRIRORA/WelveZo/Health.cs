/*
 * Declares Health, a public class with no members.
 */
namespace PRIRORA.WelveZo
{
    public class Health
    {
    }
}
