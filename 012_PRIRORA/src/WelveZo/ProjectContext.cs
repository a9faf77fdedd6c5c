/*
 * Holds four values, a uint, a device id, a channel type and a channel direction, that are set
 * once in the constructor and exposed through read-only properties. Equality compares all four
 * fields, and the hash code mixes the same four.
 */
using System;
using DanteFacade;
using DanteFacade.ConMon;

namespace WelveZo
{
    internal class ProjectContext : IEquatable<ProjectContext>
    {
        private readonly uint activePath;

        private readonly DeviceId optionsPosition;

        private readonly ChannelType messageSet;

        private readonly ChannelDirection lineCache;

        public ProjectContext(uint activePath, DeviceId optionsPosition, ChannelType messageSet,
            ChannelDirection lineCache)
        {
            this.activePath = activePath;
            this.optionsPosition = optionsPosition;
            this.messageSet = messageSet;
            this.lineCache = lineCache;
        }

        public uint AttachNode
        {
            get { return activePath; }
        }

        public DeviceId ToggleToolbox
        {
            get { return optionsPosition; }
        }

        public ChannelType PublishDirectory
        {
            get { return messageSet; }
        }

        public ChannelDirection ReduceStore
        {
            get { return lineCache; }
        }

        public bool Equals (ProjectContext other)
        {
            // A null argument counts as unequal, and returning here keeps the field comparisons
            // below from reading through null.
            if (ReferenceEquals (other, null))
            {
                return false;
            }

            if (ReferenceEquals (other, this))
            {
                return true;
            }

            return AttachNode == other.AttachNode && ToggleToolbox.Equals (other.ToggleToolbox) &&
                   PublishDirectory == other.PublishDirectory && ReduceStore == other.ReduceStore;
        }

        public override bool Equals (object obj)
        {
            // The "as" cast yields null for any object that is not a ProjectContext, so such
            // objects count as unequal.
            return Equals (obj as ProjectContext);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int) activePath;
                // Each step multiplies by 397 and then XORs the next field, so fields in a
                // different order give a different hash. A null device id adds 0, and unchecked
                // lets the product wrap on overflow instead of throwing.
                hashCode = (hashCode * 397) ^ (optionsPosition != null ? optionsPosition.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) messageSet;
                hashCode = (hashCode * 397) ^ (int) lineCache;
                return hashCode;
            }
        }
    }
}
