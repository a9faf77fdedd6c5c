/*
 * Reorders a bound sequence by passing it to the SelfInterleave extension, with a block count
 * taken from the converter parameter. The checks run in order: value present, sequence type,
 * parameter present, parsing, then positivity. The first check that fails logs an error and
 * returns DependencyProperty.UnsetValue. The converter keeps no state, so one shared instance can
 * serve every binding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils
{
    public sealed class SelfInterleaveCollectionConverter :
        IValueConverter
    {
        public static SelfInterleaveCollectionConverter Instance { get; } = new SelfInterleaveCollectionConverter();

        #region Overrides of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                    "SelfInterleaveCollectionConverter: value must be non-null" );
                return DependencyProperty.UnsetValue;
            }

            // Covariance lets only sequences of reference types pass this cast, so a sequence of
            // ints is rejected.
            var enumerable = value as IEnumerable<object>;
            if ( enumerable == null )
            {
                AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                    "SelfInterleaveCollectionConverter: Collection element order conversion requires a collection value argument" );
                return DependencyProperty.UnsetValue;
            }

            if (parameter == null)
            {
                AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                    "SelfInterleaveCollectionConverter: Number of interleaving blocks must be specified in parameter" );
                return DependencyProperty.UnsetValue;
            }

            int numberOfInterleavingBlocks;
            if (parameter is string)
            {
                // Strings are parsed with int.TryParse, which uses the current culture's number
                // format rather than the culture argument.
                if (!int.TryParse((string) parameter, out numberOfInterleavingBlocks))
                {
                    AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                        "SelfInterleaveCollectionConverter: Parameter must specify the number of interleaving blocks. \"" +
                        parameter + "\" cannot be cast to int" );
                    return DependencyProperty.UnsetValue;
                }
            }
            else
            {
                try
                {
                    // Unboxing succeeds only for a boxed int. A boxed long, short or double is
                    // caught here and reported.
                    numberOfInterleavingBlocks = (int) parameter;
                }
                catch ( InvalidCastException )
                {
                    AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                        "SelfInterleaveCollectionConverter: Parameter must specify the number of interleaving blocks as a value that can be cast to int" );
                    return DependencyProperty.UnsetValue;
                }
            }

            // Zero and negative counts are rejected before the extension is called, whether they
            // were parsed or unboxed.
            if ( numberOfInterleavingBlocks <= 0 )
            {
                AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                    "SelfInterleaveCollectionConverter: Number of interleaving blocks must be greater than 0" );
                return DependencyProperty.UnsetValue;
            }

            // Whatever SelfInterleave returns is passed straight back as the binding value.
            return enumerable.SelfInterleave( numberOfInterleavingBlocks );
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back to the source order is not offered. This only logs and returns
            // unset.
            AssistantSite.TraceSource.TraceEvent( TraceEventType.Error, 0,
                "SelfInterleaveCollectionConverter: De-interleaving elements is not supported" );
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
