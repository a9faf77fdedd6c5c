/*
 * Holds one access level's identity, password settings and per-feature flags, serializable by
 * DataContract and protobuf. It answers whether a feature is enabled, given either the enum value
 * or its display text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// Defines the Access Control Level Name (admin, default or operator) and its Access Control Level Features
    /// which can be enabled (default) or disabled
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AccessControlLevelValues
    {
        public AccessControlLevelValues(Guid id, string name, string pwd, bool pwdRequired, Dictionary<AccessControlledFeature, bool> features)
        {
            Id = id;
            Name = name;
            // A null password is stored as the empty string.
            Password = pwd ?? string.Empty;
            RequiresPassword = pwdRequired;
            // The dictionary is kept by reference, not copied.
            Features = features;
        }

        public AccessControlLevelValues()
        {
            Features = new Dictionary<AccessControlledFeature, bool>();
        }

        [ProtoMember(1)]
        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public string Name { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public string Password { get; private set; }

        [ProtoMember(4)]
        [DataMember]
        public bool RequiresPassword { get; private set; }
 
        /// <summary>
        /// Private, yet still serialized as member 5; outside code reads it only through
        /// IsFeatureEnabled.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        private Dictionary<AccessControlledFeature, bool> Features { get; }

        public bool IsFeatureEnabled(AccessControlledFeature feature)
        {
            // Passes false as the fallback value for a feature absent from the dictionary.
            return DictionaryHelperFunctions.TryGetValueOrDefault(Features, feature, false);
        }

        public bool IsFeatureEnabled(string feature)
        {
            AccessControlledFeature accessControlledFeature;
            // Both steps must succeed. Text with no exact match in the display-text table returns
            // false without consulting Features.
            return (AccessControlFeatures.GetAccessControlledFeature(feature,
                    out accessControlledFeature) &&
                IsFeatureEnabled(accessControlledFeature));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The password is never written out, only a fixed placeholder.
            sb.Append(string.Format("Unique ID: {0}, ", Id));
            sb.Append(string.Format("Name: {0}, Password: <Hidden>, RequiresPassword : {1}", Name, RequiresPassword));
            return sb.ToString();
        }
    }
}
