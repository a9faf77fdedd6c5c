/*
 * Splits a sequence into a list of pages, each a list holding at most the page size given by the
 * converter parameter. The input is copied once, full pages are cut in order, and any remainder
 * forms a shorter last page. Null input, a non-sequence, or a page size that is missing,
 * unparsable or not positive gives DependencyProperty.UnsetValue. Every one of these cases except
 * null input is logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    public class EnumerableToPagedEnumerableConverter : IValueConverter
    {
        public static EnumerableToPagedEnumerableConverter Instance { get; } = new EnumerableToPagedEnumerableConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Through covariance this matches sequences of reference types only. A List<int>, for
            // example, fails the cast and is logged as an error.
            var enumerable = value as IEnumerable<object>;
            if (enumerable == null)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0,
                    "{0}: conversion requires an enumerable value argument", typeof(EnumerableToPagedEnumerableConverter));
                return DependencyProperty.UnsetValue;
            }

            // Every parameter failure comes back as 0, so this check is the single exit for all of
            // them.
            int pageSize = GetPageSizeFromParam(parameter);
            if (pageSize <= 0)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0,
                    "EnumerableToPagedEnumerableConverter: Page size must be greater than 0");
                return DependencyProperty.UnsetValue;
            }

            // Materialising the list once keeps Count and the repeated Skip calls from enumerating
            // the source again.
            var enumeratedValue = enumerable.ToList();
            // For 7 items and a page size of 3 there are two full pages of 3 and a final page of
            // 1. For 6 items there are exactly two pages and no empty last page. No items give an
            // empty list of pages.
            int numFullPages = enumeratedValue.Count/pageSize;
            int sizeOfFinalPage = enumeratedValue.Count%pageSize;

            var pagedItems = new List<IEnumerable<object>>();
            for (int pageIndex = 0; pageIndex < numFullPages; pageIndex++)
            {
                pagedItems.Add(
                    enumeratedValue.Skip(pageIndex*pageSize).Take(pageSize).ToList()
                    );
            }
            if (sizeOfFinalPage > 0)
            {
                pagedItems.Add(
                    enumeratedValue.Skip(numFullPages*pageSize).Take(sizeOfFinalPage).ToList()
                    );
            }

            return pagedItems;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0,
                "{0}: convert-back is not supported", typeof(EnumerableToPagedEnumerableConverter));
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Returns the page size, or 0 when it is missing or cannot be read. Failures are logged
        /// here and logged again by the caller's size check.
        /// </summary>
        private int GetPageSizeFromParam(object parameter)
        {
            int pageSize = 0;

            if (parameter == null)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error,
                    0, "EnumerableToPagedEnumerableConverter: Page size must be specified in parameter");
                return 0;
            }
            else if (parameter is string)
            {
                if (!int.TryParse((string)parameter, out pageSize))
                {
                    GuiTrace.Log.TraceEvent(TraceEventType.Error, 0,
                        "EnumerableToPagedEnumerableConverter: Parameter must specify the page size. \"" + parameter +
                        "\" cannot be cast to int");
                }
            }
            else
            {
                try
                {
                    // Unboxing needs a boxed int exactly. A boxed long or double throws
                    // InvalidCastException and leaves the size at 0.
                    pageSize = (int)parameter;
                }
                catch (InvalidCastException)
                {
                    GuiTrace.Log.TraceEvent(TraceEventType.Error, 0,
                        "EnumerableToPagedEnumerableConverter: Parameter must specify the page size as a value that can be cast to int");
                }
            }

            return pageSize;
        }
    }
}
