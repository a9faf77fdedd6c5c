/*
 * Sends user-typed text to a parser chosen by the kind of prepare args. Real values go to
 * RealParseString, and integers are parsed and clamped here. ShortName and ProductId text is
 * wrapped as typed, and Password text is encrypted. The return is true only when an in-range value
 * or text was accepted, but newValueEventArgs can still be set after clamping.
 */
using System;
using System.Text.RegularExpressions;
using DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public static class ValueDisplayStringParser
	{
		public static bool ParseString(string valueString, PrepareEventArgs prepareEventArgs, out ValueEventArgs newValueEventArgs)
		{
			// Parse a value based just on the string, 
			// then with that value and the original prepare event args, 
			// we can guess at the nearest value we can generate
			// I.e. parse a frequency as 100k
			
			newValueEventArgs = null;
			var textChanged = false;
			if (prepareEventArgs is RealPrepareEventArgs)
			{
				textChanged = valueString.RealParseString(prepareEventArgs as RealPrepareEventArgs, out var realValueEventArgs);
				if (realValueEventArgs is not null)
					newValueEventArgs = realValueEventArgs;
			}
			else if (prepareEventArgs is IntPrepareEventArgs)
			{
				try
				{
					// Only ASCII letters are removed, so "12%" fails to parse. The FormatException
					// or OverflowException is swallowed, leaving null args and false.
					var result = int.Parse(Regex.Replace(valueString, "[a-zA-Z]", ""));
					var arguments = prepareEventArgs as IntPrepareEventArgs;
					// Out-of-range integers are clamped to the nearest travel end, and the method
					// then returns false even though it produces args.
					if (result < arguments.TravelMin)
					{
						result = arguments.TravelMin;
					}
					else if (result > arguments.TravelMax)
					{
						result = arguments.TravelMax;
					}
					else
					{
						textChanged = true;
					}
					newValueEventArgs = new IntValueEventArgs(result);
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
			}
			else if (prepareEventArgs.DisplayAs == DisplayAs.ShortName)
			{
				newValueEventArgs = new LongNameSetValueEventArgs(valueString);
				textChanged = true;
			}
			else if (prepareEventArgs.DisplayAs == DisplayAs.ProductId)
			{
				newValueEventArgs = new TextValueEventArgs(valueString);
				textChanged = true;
			}
            else if (prepareEventArgs.DisplayAs == DisplayAs.Password)
            {
                var passwordArgs = prepareEventArgs as EncryptedTextPrepareEventArgs;
                // Without EncryptedTextPrepareEventArgs or a registered CryptographyProvider,
                // nothing is produced and false is returned.
                if (passwordArgs is not null && Cryptography.CryptographyProvider is not null)
				{
					newValueEventArgs = new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(valueString, passwordArgs.Password));
					textChanged = true;
				}
            }
            return textChanged;
		}
	}
}
