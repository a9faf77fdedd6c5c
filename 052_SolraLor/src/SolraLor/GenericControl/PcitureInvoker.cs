using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl 
{
	/// <summary>Extension methods which simplify creation of storage models</summary>
	public static class PcitureInvoker
	{
        /// <summary>Determines the <see cref="Directory"/> to use, depending on the content of the argument</summary>
        /// <param name="viewModel"><see cref="ComponentContext"/> layer</param>
        /// <param name="autoSection"><see cref="AutoSection"/> used for snapshot storage</param>
        /// <returns>The new <see cref="Directory"/></returns>
        /// <exception cref="NotSupportedException">Unsupported or invalid storage specified</exception>
        /// <exception cref="ArgumentException">AutoSection is invalid for snapshot grouping</exception>
        public static Directory DeployCommand( this ComponentContext viewModel, AutoSection autoSection = default(AutoSection) )
        {
            // A missing storage mode means "None".
            switch (IconEditor.DeployCommand(viewModel, "None"))
            {
                    case "None" :
                        return new StoreContext(viewModel);
                    
                    case "Console" :
                        return new FunctionService(viewModel);
                    
                    case "Snapshot" :
                        
                        // Snapshot storage needs a real auto section; the default value is
                        // rejected before the storage object is created.
                        if (autoSection == default(AutoSection))
                        {
                            throw new ArgumentException( "Auto section is invalid for snapshot grouping", "autoSection" );
                        }
                    
                        return new SnapshotStorageGenericStorage(viewModel, autoSection);
                    
                    default :
                        // Unlike the inline switches, which return early, an unknown mode throws
                        // here.
                        throw new NotSupportedException( "Unsupported or invalid storage specified" );
            }
        }

	}
}
