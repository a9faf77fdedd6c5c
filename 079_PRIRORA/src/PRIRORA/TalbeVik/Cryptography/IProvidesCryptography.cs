/*
 * Contract for encrypting and decrypting strings, taking an optional password and a
 * ProtectionScope that defaults to Universal; Decrypt takes the same arguments as Encrypt.
 */
namespace PRIRORA.TalbeVik.Cryptography
{
    public interface IProvidesCryptography
    {
        string Encrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);

        string Decrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);
    }

    public enum ProtectionScope
    {
        Universal,
        PerProductPerMachine,
        PerProductPerUserPerMachine
    }
}
