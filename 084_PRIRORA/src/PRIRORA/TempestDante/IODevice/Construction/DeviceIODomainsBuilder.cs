/*
 * Builds, or reuses, the I/O domain for one channel of a slot together with its component domains,
 * and exposes both through read-only properties. The constructor derives a nested address from the
 * slot address, channel number and style, then looks that address up in the slot first. A found Io
 * is renamed and its existing sub-domains are reused; otherwise a new Io is created with freshly
 * numbered components.
 */
using System.Globalization;
using System.Linq;
using System.Text;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.TempestDante.IODevice.Construction {
    // ReSharper disable once CheckNamespace
    public class DeviceIODomainsBuilder : IProvidesChannelDomains {
        private readonly Io m_io;
        private readonly Component[] m_channels;

        public DeviceIODomainsBuilder( Slot slot, int channelNumber, int componentCount, IoStyle ioStyle, Signals signals, uint summingCount = 1, string namePrefix = null, string nameSuffix = null ) {
            var ioAddress = slot.Address.CreateNested((ushort)channelNumber, ioStyle);
            var ioName = new StringBuilder();
            if(namePrefix != null) {
                ioName.Append( namePrefix );
            }
            // The name is prefix, then the invariant-culture channel number, then suffix; for
            // example, prefix "In", channel 12 and no suffix give "In12".
            ioName.Append( channelNumber.ToString( CultureInfo.InvariantCulture ) );
            if( nameSuffix != null ) {
                ioName.Append( nameSuffix );
            }
            var name = ioName.ToString();
            var ioAlreadyExists = slot.Get( ioAddress ) as Io;
            if( ioAlreadyExists != null ) {
                m_io = ioAlreadyExists;
                m_io.Name = name;
                // Reused components are sorted by component number so the order matches a fresh
                // build; componentCount, signals and summingCount are not used on this path.
                m_channels = m_io.SubDomains.Cast<Component>().OrderBy( component => component.Address.Component ).ToArray();
            }
            else {
                m_io = new Io( slot, (ushort)channelNumber, ioStyle, name, signals, summingCount );
                m_channels = CreateComponents( componentCount, summingCount );
            }
        }

        public Io Io {
            get {
                return m_io;
            }
        }

        public Component[] Components {
            get {
                return m_channels;
            }
        }

        private Component[] CreateComponents( int componentCount, uint summingCount ) {
            // Numbering starts at 1, so a componentCount of 2 gives components numbered and named
            // 1 and 2, each carrying the Io's signals.
            return Enumerable.Range( 1, componentCount )
                        .Select(componentNumber => new Component( m_io, (ushort)componentNumber,
                            componentNumber.ToString( CultureInfo.InvariantCulture ), m_io.CarriedSignals,
                            summingCount))
                        .ToArray();
        }
    }
}
