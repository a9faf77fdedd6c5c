/*
 * Holds one row of version information per versioned component in a DataTable whose columns and
 * types are fixed at construction. AddRow fills a row from VersionData plus the component enum
 * value and its Type. GetSpecifier wraps a row chosen by index in a VersionedComponentSpecifier.
 * The static readers then take values back out of that specifier's row: the component parsed from
 * text, its Type, and the connector, daisy-chain index and card numbers. The readers cast cells
 * straight to the constructor's column types, so they depend on rows filled the way AddRow fills
 * them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    [DesignerCategory("Code")]
    public class VersionDataTable : ObservableDataTable
    {
        public const string NameColumn = "Name";
        public const string CurrentColumn = "Current";
        public const string RequiredColumn = "Required";
        public const string StatusColumn = "Status";
        public const string UpdateColumn = "Update";
        public const string ButtonLabelColumn = "ButtonLabel";
        public const string ConnectorColumn = "Connector";
        public const string DaisyChainIndexColumn = "DaisyChainIndex";
        public const string CardColumn = "Card";
        public const string ComponentColumn = "Component";
        public const string ComponentTypeColumn = "ComponentType";

        /// <summary>
        /// The Component column is string-typed, so GetComponent recovers the enum by parsing text
        /// rather than unboxing.
        /// </summary>
        public VersionDataTable()
        {
            Columns.Add(NameColumn, typeof(string));
            Columns.Add(CurrentColumn, typeof(string));
            Columns.Add(RequiredColumn, typeof(string));
            Columns.Add(StatusColumn, typeof(string));
            Columns.Add(UpdateColumn, typeof(bool));
            Columns.Add(ButtonLabelColumn, typeof(string));
            Columns.Add(ConnectorColumn, typeof(int));
            Columns.Add(DaisyChainIndexColumn, typeof(int));
            Columns.Add(CardColumn, typeof(int));
            Columns.Add(ComponentColumn, typeof(string));
            Columns.Add(ComponentTypeColumn, typeof(Type));
        }

        public void AddRow<TVersionedComponent>(
            TVersionedComponent component, VersionData versionData, bool updateAllowed = true)
            where TVersionedComponent : struct
        {
            PriroraAssert.Assert(
                typeof(TVersionedComponent).IsEnum,
                "Unexpected VersionedComponent type.");

            DataRow newRow = NewRow();
            newRow[NameColumn] = versionData.Name;
            newRow[CurrentColumn] = versionData.CurrentVersion;
            newRow[RequiredColumn] = versionData.RequiredVersion;
            newRow[StatusColumn] = versionData.Status;
            // Update is true only when an update is both required and allowed; for example,
            // UpdateRequired true with updateAllowed false stores false.
            newRow[UpdateColumn] = versionData.UpdateRequired & updateAllowed;
            newRow[ButtonLabelColumn] = versionData.ButtonLabel;
            newRow[ConnectorColumn] = versionData.Connector;
            newRow[DaisyChainIndexColumn] = versionData.DaisyChainIndex;
            newRow[CardColumn] = versionData.Card;
            newRow[ComponentColumn] = component;
            // The enum's Type is stored beside its value so that GetComponentType can later report
            // which enum to parse with.
            newRow[ComponentTypeColumn] = typeof(TVersionedComponent);
            Rows.Add(newRow);
        }

        [SuppressMessage("Microsoft.Design", 
                         "CA1062:Validate arguments of externally visible methods.", 
                         Justification = 
                         "Parameter is private one-off type (or bottom-up typing is holding up).")]
        internal VersionedComponentSpecifier GetSpecifier(int index)
        {
            // Valid indexes run from 0 to Rows.Count - 1, so on an empty table every index throws.
            if (index < 0 || index >= Rows.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return new VersionedComponentSpecifier(Rows[index]);
        }

        public static TVersionedComponent GetComponent<TVersionedComponent>(
            VersionedComponentSpecifier specifier) where TVersionedComponent : struct
        {
            PriroraAssert.Assert(
                typeof(TVersionedComponent).IsEnum,
                "Unexpected VersionedComponent type.");

            string componentAsString = (string)specifier.Row[ComponentColumn];

            // A null or empty component string cannot be parsed, so it is rejected before parsing.
            if (string.IsNullOrEmpty(componentAsString))
            {
                throw new InvalidOperationException();
            }

            TVersionedComponent component;
            // Enum.TryParse is case-sensitive here and also accepts numeric text, for example "2",
            // which yields that underlying value even if no member defines it.
            if (!Enum.TryParse(componentAsString, out component))
            {
                throw new InvalidOperationException();
            }

            return component;
        }

        [SuppressMessage("Microsoft.Design",
                         "CA1062:Validate arguments of externally visible methods.", 
                         Justification = "By 'thy will, oh Liskov'")]
        internal static Type GetComponentType(VersionedComponentSpecifier specifier)
        {
            return (Type)specifier.Row[ComponentTypeColumn];
        }

        /// <summary>
        /// Always returns true; the out values come from unboxing, so each of these cells must hold
        /// an int.
        /// </summary>
        public static bool GetSpecifiers(
            VersionedComponentSpecifier specifier, out int connector, out int daisyChainIndex, out int card)
        {
            DataRow row = specifier.Row;
            connector = (int)row[ConnectorColumn];
            daisyChainIndex = (int)row[DaisyChainIndexColumn];
            card = (int)row[CardColumn];
            return true;
        }
    }
}
