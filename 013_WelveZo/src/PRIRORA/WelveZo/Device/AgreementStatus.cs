/*
 * Negotiation outcome; Pending is the zero value and so the default.
 */
namespace PRIRORA.WelveZo.Device
{
    public enum AgreementStatus
    {
        Pending = 0,
        Agreed,
        Failed,
    }
}
