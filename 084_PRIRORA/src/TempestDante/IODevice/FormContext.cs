/*
 * Receives the connection monitoring client each time the owning remote client's client changes.
 */
#region Using Directives

using PRIRORA.DanteDotNet.ConMon;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    interface FormContext
    {
        void SplitBuilder( Client client );
    }
}
