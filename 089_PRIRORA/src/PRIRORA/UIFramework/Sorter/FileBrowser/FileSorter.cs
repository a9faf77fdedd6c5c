/*
 * Orders browser nodes either by modification time or by display name through NaturalSortComparer,
 * placing directories before files in both modes, and can persist its choice under a configuration
 * key. Construction sets Alphanumeric ascending, overrides that from stored settings when
 * persistence is on, then publishes the valid value names and raises the filter-parameters-changed
 * notification. ApplySorting flips the order when the current parameter is picked again, otherwise
 * switches parameter and resets to ascending, then notifies and, if persisting, writes the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    public class FileSorter : BaseSorter<FileBrowserSortParameters>, IFileSystemTreeNodeSorter, IGenericSorter<FileBrowserSortParameters>
    {
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("FileSorter");
        /// <summary>
        /// Shared settings instance; every sorter reads and writes through it, kept apart only by
        /// _containerPosition.
        /// </summary>
        private static readonly FileBrowserSettingsUtils _Settings = FileBrowserSettingsUtils.Instance;
        private readonly bool _persistSortingParameter;
        /// <summary>
        /// Key for this sorter's stored settings; a null or empty key falls back to "DefaultKey",
        /// so sorters created without one share a single entry.
        /// </summary>
        private readonly string _containerPosition;

        public FileBrowserSortParameters SortParam
        {
            get
            {
                return CurrentSortParam;
            }

            protected set
            {
                // Notifies only on a real change.
                if (CurrentSortParam != value)
                {
                    CurrentSortParam = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ValueName
        {
            get
            {
                return CurrentSortParam.ToDescription();
            }
        }

        public FileSorter(bool isSortingPersisted = false, string persistedCfgKey = "")
        {
            // None is not offered, though GetSortedNodes still handles it by returning the input
            // unchanged.
            AllowedSortParameters = new[]
            {
                FileBrowserSortParameters.ModifiedDateTime,
                FileBrowserSortParameters.Alphanumeric
            };

            _persistSortingParameter = isSortingPersisted;
            _containerPosition = string.IsNullOrEmpty(persistedCfgKey) ? "DefaultKey" : persistedCfgKey;

            // Must run before ValidValueNames and the notification so the first notification
            // reflects the loaded settings.
            LoadSortBasicSetting();

            ValidValueNames = new List<string>(from cs in AllowedSortParameters select cs.ToDescription());
            CallFilterParametersChanged();
        }

        public IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes)
        {
            if (nodes == null || !nodes.Any())
            {
                // Null or empty input is returned as is, without building new lists.
                return nodes;
            }

            // A node flagged as both directory and file, or as neither, matches neither filter and
            // is left out of the sorted result.
            var directories = nodes.Where(n => n.IsDir && !n.IsFile);
            var files = nodes.Where(n => !n.IsDir && n.IsFile);

            switch (SortParam)
            {
                case FileBrowserSortParameters.ModifiedDateTime:
                    var lhs = directories.OrderBy(p => p.SortableModificationTimeStr, NaturalSortComparer).ToList();
                    var rhs = files.OrderBy(p => p.SortableModificationTimeStr, NaturalSortComparer).ToList();
                    // Directories stay ahead of files because the sorted files are appended to the
                    // sorted directory list.
                    lhs.AddRange(rhs);
                    return lhs;
                case FileBrowserSortParameters.Alphanumeric:
                    var temp = directories.OrderBy(p => p.DisplayName, NaturalSortComparer).ToList();
                    var temp2 = files.OrderBy(p => p.DisplayName, NaturalSortComparer).ToList();
                    temp.AddRange(temp2);
                    return temp;
                case FileBrowserSortParameters.None:
                default:
                    return nodes;
            }
        }

        public void ApplySorting(FileBrowserSortParameters param)
        {
            // Choosing the active parameter again inverts the order; choosing another resets to
            // ascending.
            if (param == CurrentSortParam)
            {
                InvertSortOrder();
            }
            else
            {
                SortParam = param;
                SortOrder = SortOrder.Ascending;
            }

            // Raised by name in both branches, after SortOrder may have changed.
            OnPropertyChanged("IsReverseSort");
            CallFilterParametersChanged();

            if (_persistSortingParameter)
            {
                StoreSortSetting();
            }
        }

        private void LoadSortBasicSetting()
        {
            // Defaults are set first so a missing configuration entry leaves Alphanumeric
            // ascending in place.
            SortParam = FileBrowserSortParameters.Alphanumeric;
            SortOrder = SortOrder.Ascending;

            if (_persistSortingParameter)
            {
                int paramValue;
                // Parameter and order are looked up independently, so one may load without the
                // other; a stored number matching no sort case reaches the default branch and
                // nodes come back unsorted.
                if (_Settings.SortParametersCfg.TryGetValue(_containerPosition, out paramValue))
                {
                    SortParam = (FileBrowserSortParameters)paramValue;
                }

                int orderValue;
                if (_Settings.SortOrdersCfg.TryGetValue(_containerPosition, out orderValue))
                {
                    SortOrder = (SortOrder)orderValue;
                }
            }
        }

        private void StoreSortSetting()
        {
            try
            {
                // The thread debug name is set for the write and cleared in finally whatever
                // happens.
                ThreadManager.AddAndSetDebugName("FileSorter.StoreSortingParameters");

                _Settings.SetSortingUserProperty(SortingUserSettingProperty.SortParameterCfg, _containerPosition, (int)SortParam);
                _Settings.SetSortingUserProperty(SortingUserSettingProperty.SortOrderCfg, _containerPosition, (int)SortOrder);
                // Both values are set before the single write to the configuration file.
                _Settings.WriteSortingUserSettingsToConfigurationFile(null);
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sorting parameters {0}", ex);
                // The failure is logged; it is rethrown only when the process is set to terminate
                // on unhandled exceptions, otherwise the new sort stays active but unsaved.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
