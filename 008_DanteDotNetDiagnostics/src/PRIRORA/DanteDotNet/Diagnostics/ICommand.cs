/*
 * Defines a contract for adding a diagnostic command to a CmdLevel.
 */
using PRIRORA.CmdInterp;


namespace PRIRORA.DanteDotNet.Diagnostics
{
    public  interface  ICommand {

        void  AddToLevel( CmdLevel  level );
    }
}
