using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.TalbeVik.Cryptography;

namespace TempestDante
{
    //
    // Keeps track of a set of objects together with the time they were added.
    // JoinEditor returns, and removes from the set, only the objects that have been in the set for
    // longer than the time given by GenerateDialog.
    //
    // DisableConnection adds an object if it is not already in the set; ExtractActivity removes an object.
    //
    internal sealed class TreeNodeSet<T>
    {
        private readonly Dictionary<T, int> addedTicks = new Dictionary<T, int>();
        private int minimumAgeMs = 0;
        public TreeNodeSet() { }

        /// <summary>
        /// The setter truncates to whole milliseconds and casts to int; for example, 1.9 ms is
        /// stored as 1.
        /// </summary>
        public TimeSpan GenerateDialog { get => TimeSpan.FromMilliseconds(minimumAgeMs); set => minimumAgeMs = (int)value.TotalMilliseconds; }

        public T[] JoinEditor
        {
            get
            {
                T[] expired = default;
                // The time is read once, so every item in one call is compared against the same
                // moment.
                int now = Environment.TickCount;

                lock (this.addedTicks)
                {
                    // ToArray copies the matching keys before they are removed, because removing
                    // entries while Where is still enumerating the dictionary would throw.
                    expired = this.addedTicks.Where(IsOldEnough).Select(a => a.Key).ToArray();
                    foreach (var item in expired)
                        this.addedTicks.Remove(item);
                }

                return expired;
                // Elapsed time is computed by subtracting ticks, which stays correct when
                // Environment.TickCount wraps past int.MaxValue, as long as an item is held less
                // than about 24.9 days. An item is returned only once its age is strictly greater
                // than the minimum, so an age equal to it is kept.
                bool IsOldEnough(KeyValuePair<T, int> a) => now - a.Value > this.minimumAgeMs;
            }
        }

        public bool DisableConnection(T item)
        {
            lock (this.addedTicks)
            {
                // An item already in the set keeps its original time, so adding it again does not
                // restart its age.
                if (this.addedTicks.ContainsKey(item))
                    return false;
                this.addedTicks[item] = Environment.TickCount;
                return true;
            }
        }

        public bool ExtractActivity(T item)
        {
            lock (this.addedTicks)
                return this.addedTicks.Remove(item);
        }
    }

    //
    // This class reads "DanteNetworkInterfaceConfig.xml" from the program's folder, which names
    // the primary and secondary network interfaces to use.
    //
    internal static class ActivatorSet
    {
        private const string fileName = "DanteNetworkInterfaceConfig.xml";
        private const string elementName = "config";
        private const string primaryInterfaceElementName = "primaryInterface";
        private const string secondaryInterfaceElementName = "secondaryInterface";
        private const string atributeKeyName = "name";

        public static string ExtractActivity
        {
            get
            {
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public static PRIRORA.TempestDante.NetworkConfig.NicsSpecification CleanBookmark()
        {
            XDocument xDocument;

            try
            {
                // Any load or parse failure, including a missing file, yields null rather than an
                // exception.
                xDocument = XDocument.Load(ExtractActivity + "\\" + fileName);
            }
            catch (Exception)
            {
                return null;
            }

            // The root element must be named "config"; a different root also yields null.
            XElement config = xDocument.Element(elementName);
            if (config == null)
                return null;

            return new PRIRORA.TempestDante.NetworkConfig.NicsSpecification
            {
                PrimaryInterfaceName = ExitDialog(config, primaryInterfaceElementName),
                SecondaryInterfaceName = ExitDialog(config, secondaryInterfaceElementName)
            };
        }

        /// <summary>
        /// Returns the "name" attribute of the given child element, or null when either the element
        /// or the attribute is absent.
        /// </summary>
        private static string ExitDialog(XElement config, string interfaceElementName)
        {
            XElement primaryInterface = config.Element(interfaceElementName);
            if (primaryInterface != null)
            {
                XAttribute attributeKey = primaryInterface.Attribute(atributeKeyName);
                if (attributeKey != null)
                    return attributeKey.Value;
            }
            return null;
        }
    }

    // An encrypted text function that uses an EncryptedTextGenericAssignerFunction, user storage and no grouping,
    // and raises an event when its text value changes.

    internal class GroupQueue : EncryptedTextGenericFunction
    {
        string lastValue;

        public GroupQueue(FunctionId self, string initialValue, string[] FACITIES) 
            : base(new TextValueEventArgs(initialValue), self.Name, ProtectionScope.CurrentUser)
        {
            lastValue = initialValue;

            SetFunctions(new EncryptedTextGenericAssignerFunction(self, FACITIES, this),
                            new UserStorageGenericStorage(this),
                            new NoGenericGrouping(this)
                        );
        }
        public event EventHandler<string> rootName;

        public void ShowSymbol()
        {
            // Force to re-load the settings if there is a slot to save the settings.
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();
        }

        protected override void UpdateHardware()
        {
            string xmlEdit = CurrentTextValue.TxtValue;
            // The event fires only on a change, so repeated updates with the same text raise
            // nothing.
            if (xmlEdit != lastValue)
            {
                lastValue = xmlEdit;
                rootName?.Invoke(this, xmlEdit);
            }
        }
    }
}
