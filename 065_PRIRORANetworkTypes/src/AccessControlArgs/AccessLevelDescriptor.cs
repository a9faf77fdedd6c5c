/*
 * Describes an editable access level: its identity, name, password, permission flags and set of
 * enabled features, serialized with protobuf. The Name and Password setters, AddFeature and
 * RemoveFeature raise AccessLevelChanged. Setting Id, RequiresPassword or the Can flags, or
 * replacing the feature set, does not raise it.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    // ReSharper disable once InconsistentNaming
    public class AccessLevelDescriptor
    {
        /// <summary>
        /// Each new instance gets a fresh random Id, so two descriptors built with the same name
        /// are still distinct. Setting Password here raises AccessLevelChanged too, but no handler
        /// can be attached yet.
        /// </summary>
        public AccessLevelDescriptor()
        {
            Id = Guid.NewGuid();
            EnabledAccessControlledFeatures = new System.Collections.Generic.HashSet<AccessControlledFeature>();
            Password = "";
        }

        public AccessLevelDescriptor( string name ) : this()
        {
            Name = name;
        }

        [ProtoMember(1)]
        public Guid Id { get; set; }

        /// <summary>
        /// The attribute sits on the backing field, so the serializer fills m_name directly and no
        /// change event fires during deserialization.
        /// </summary>
        [ProtoMember(2)]
        private string m_name;
        public string Name
        {
            get { return m_name; }
            // Raises the event on every assignment, even when the value is unchanged.
            set
            {
                m_name = value;
                OnAccessLevelChanged();
            }
        }

        [ProtoMember(3)]
        private string m_password;
        public string Password
        {
            get { return m_password; }
            set
            {
                m_password = value; 
                OnAccessLevelChanged();
            }
        }

        [ProtoMember(4)]
        public bool CanBeDeleted { get; set; }

        [ProtoMember(5)]
        public bool CanBeRenamed { get; set; }

        [ProtoMember(6)]
        public bool CanBeReorderedInList { get; set; }

        [ProtoMember(7)]
        public bool CanChangeEnabledFeatures { get; set; }

        [ProtoMember(8)]
        public System.Collections.Generic.HashSet<AccessControlledFeature> EnabledAccessControlledFeatures { get; set; }

        [ProtoMember(9)]
        public bool RequiresPassword { get; set; }

        /// <summary>
        /// Does nothing when CanChangeEnabledFeatures is false. Otherwise it raises the event even
        /// if the feature was already present.
        /// </summary>
        public void AddFeature( AccessControlledFeature newFeature)
        {
            if (!CanChangeEnabledFeatures) return;

            EnabledAccessControlledFeatures.Add(newFeature);

            OnAccessLevelChanged();
        }

        /// <summary>
        /// Uses the same gate as AddFeature; the event fires even when the feature was not in the
        /// set.
        /// </summary>
        public void RemoveFeature(AccessControlledFeature featureToRemove)
        {
            if (!CanChangeEnabledFeatures) return;

            EnabledAccessControlledFeatures.Remove(featureToRemove);

            OnAccessLevelChanged();
        }

        public override string ToString()
        {
            string idString    = "Id: "   + Id + Environment.NewLine;
            string nameString  = "Name: " + Name + Environment.NewLine;
            // Shows **** for any non-empty password and nothing for an empty or null one.
            string pwdString   = "Pswd:" + ( string.IsNullOrEmpty( Password ) ? "" : "****" ) + Environment.NewLine;

            string canDeleteString = "CanBeDeleted: " + CanBeDeleted + Environment.NewLine;
            string canRenameString = "CanBeRenamed: " + CanBeRenamed + Environment.NewLine;
            string canReorderString = "CanBeReorderedInList: " + CanBeReorderedInList + Environment.NewLine;
            string canFeatureChangeString = "CanChangeEnabledFeatures: " + CanChangeEnabledFeatures + Environment.NewLine;


            // Joins feature names with spaces, leaving a trailing space before the closing brace.
            string featureListString = EnabledAccessControlledFeatures.Aggregate("", ( current, enabledFeature ) => current + ( enabledFeature + " " ) );
            featureListString = "EnabledAccessControlledFeatures = {" + featureListString + "}" + Environment.NewLine;

            return base.ToString() + "[" + Environment.NewLine +
                                   "    " + idString +
                                   "    " + nameString +
                                   "    " + pwdString +
                                   "    " + canDeleteString +
                                   "    " + canRenameString +
                                   "    " + canReorderString +
                                   "    " + canFeatureChangeString +
                                   "    " + featureListString +
                                   "]" + Environment.NewLine;
        }

        public event EventHandler AccessLevelChanged;
        protected virtual void OnAccessLevelChanged()
        {
            // Copying the handler to a local first means that a handler removed on another thread
            // between the check and the call cannot cause a null invoke.
            var handler = AccessLevelChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
