/*
 * Chooses a brush for a file-metadata item. Offline configuration metadata is coloured by its
 * client data type from three brushes found in application resources, and any other FileMetadata
 * gets white. Non-metadata values, null included, are logged and produce
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using NetworkTypes = PRIRORA.NetworkTypes;
using System.Windows.Media;
using System.Globalization;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class FileMetadataToBrushConverter : IValueConverter
    {
        public FileMetadataToBrushConverter()
        {
        }

        private static readonly FileMetadataToBrushConverter s_instance = new FileMetadataToBrushConverter();
        public static FileMetadataToBrushConverter Instance { get { return s_instance; } }

        private static readonly Brush DefaultBrushResource = Brushes.White;

        /// <summary>
        /// Filled when the type is first initialised, so Application.Current and all three resource
        /// keys must exist by then. If FindResource cannot find a key it throws, and the failure
        /// surfaces as a TypeInitializationException on later use of the class.
        /// </summary>
        private static readonly Dictionary<ClientDataType, Brush> s_offlineConfigBrushes = new Dictionary<ClientDataType, Brush>()
        {
            { ClientDataType.IOScope, FetchFileBrushResource("IoDatabaseScopeBrush") },
            { ClientDataType.TempestMixScope, FetchFileBrushResource("TempestEngineScopeBrush") },
            { ClientDataType.SurfaceScope, FetchFileBrushResource("SurfaceScopeBrush") },
        };

        private static Brush FetchFileBrushResource(string brushKey)
        {
            return (Brush)Application.Current.FindResource(brushKey);
        }

        /// <summary>
        /// Client types with no entry fall back to the white default, as does metadata of other
        /// kinds.
        /// </summary>
        private static Brush ColourBrushFromClientDataType(ClientDataType colourType)
        {
            if (s_offlineConfigBrushes.ContainsKey(colourType))
                return s_offlineConfigBrushes[colourType];
            return DefaultBrushResource;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FileMetadata)
            {
                if (value is PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata)
                    return ColourBrushFromClientDataType(((PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata)value).ClientType);
                return DefaultBrushResource;
            }

            // value?.GetType() keeps the log call working for null, which the is-check above
            // rejects.
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FileMetadataToBrushConverter: Cannot convert this type {0}", value?.GetType());
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FileMetadataToBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
