/*
 * Reports two dictionary sizes, one for controls and one for functions.
 */
namespace PRIRORA.TalbeVik
{
    public interface IReportsAssignerDictionarySizes
    {
        int GetControlDictionarySize();
        int GetFunctionDictionarySize();
    }
}
