/*
 * Named element that performs init from InitParameters and prints into a StringBuilder under an
 * optional prefix.
 */
using System.Text;

namespace PRIRORA.TalbeVik
{
    public interface IPerformsInit
    {
        string Name { get; }

        void PerformInit(InitParameters parameters);
        
        void Print(StringBuilder stringBuilder, string prefix = "");
    }
}
