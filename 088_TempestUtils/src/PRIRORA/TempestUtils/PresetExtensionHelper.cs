/*
 * Picks a preset file extension from the argument's data type. Console presets get a suffix based
 * on their regularity plus ".preset". Effects get their rack type's extension plus ".fxpre". Racks
 * always get ".fxrackpre", and any other type throws.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestUtils
{
	public static class PresetExtensionHelper
	{
        public static string GetFileExtFromPresetData(PresetCommandArg arg)
        {
        
            switch(arg.DataType)
            {
                
                case PresetDataType.Console:
                
                    return PresetPathRegularityHelper.PresetFileSuffix(arg.PresetRegularity) + ".preset";
                
                case PresetDataType.Effect:

                    return (EffectsRackTypeEx.GetFileExt(arg.FxRackEffectType)) + ".fxpre";

                case PresetDataType.Rack:

                    return ".fxrackpre";

                default:
                    Console.WriteLine("GetFileExtFromPresetData: bad Preset data type!");
                    // The text "arg" is passed as the exception message, not as a parameter name.
                    throw new ArgumentException("arg");
            }
        }

	}
}
