/*
 * Models a five-level network address (Host, SubHost, Slot, I/O index, Component) in which the
 * value 0xFFFF in a field means that field is masked. The field-list constructors fill fields from
 * Host down to a chosen level and mask everything below it, and QualifiedTo reports the deepest
 * unmasked field. The I/O index carries its direction in bit 0x8000, which is set for
 * destinations. SetIoIndex applies that bit and IoIndexZeroBased removes it, so the nesting
 * helpers pass the zero-based value back into the constructors. Nests, CreateNester, CreateNested
 * and SuperimposeOn move between levels. ToString, Parse and TryParse convert to and from dotted
 * text that marks the index with [s] or [d].
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Serialized by data contract as five ushort members in Host, SubHost, Slot, Index, Component
    /// order. The Index member holds the raw wire value, including the destination bit.
    /// </summary>
    [ DataContract ]
    public struct Address : IComparable<Address>, IEquatable<Address>, INetDecoratable, INetLocatable<ushort>
    {
        /// <summary>
        /// Reusable instance with all values masked as present, for convenience in filter definitions
        /// </summary>
        public static readonly Address FullyMasked = new Address(string.Empty);

        /// <summary>
        /// Separator array passed to string.Split when dotted address text is parsed.
        /// </summary>
        public static readonly char[] Periods = new char[] { '.' };

        /// <summary>
        /// Field value that marks a field as masked, acting as a wildcard. Because of this, 65535
        /// can never be a real field value, and the string constructor rejects it.
        /// </summary>
        public const ushort Mask = 0xFFFF;

        /// <summary>
        /// Wraps Host in a HostID. The setter stores the wrapped value as given, so it can also
        /// write Mask into Host.
        /// </summary>
        public HostID HostID { get => new HostID(Host); set => Host = value.Value; }
        [ DataMember ( Order = 1 ) ]
        public ushort Host { get; private set; }

        [ DataMember ( Order = 2 ) ]
        public ushort SubHost { get; private set; }

        [ DataMember ( Order = 3 ) ]
        public ushort Slot { get; private set; }

        /// <summary>
        /// Holds the wire value of the index: for example, destination 5 is stored as 0x8005 and
        /// source 5 as 5.
        /// </summary>
        [ DataMember ( Order = 4, Name = "Index" ) ]
        private ushort m_index;
        /// <summary>
        /// Top bit of the I/O index, clear for sources and set for destinations. It also limits
        /// usable index numbers to 0 through 0x7FFF.
        /// </summary>
        private const ushort DestinationFlag = 0x8000;

        /// <summary>
        /// The raw IO Index, coded as per SolraLor standards: source addresses leave the topmost bit clear, 
        /// and destination addresses set it.
        /// </summary>
        public ushort IOIndex => m_index;

        /// <summary>
        /// An alternative to raw, "wire standard" SolraLor I/O indices: this index is coded so that the
        /// topmost bit does not participate in numeric value.
        /// </summary>
        public ushort IoIndexZeroBased => IsDestination ? (ushort) ( m_index - DestinationFlag ) : m_index;

        [ DataMember ( Order = 5 ) ]
        public ushort Component { get; private set; }

        /// <summary>
        /// Gets the I/O style of the address...
        /// <para>Undefined for partially-qualified addresses, or ones with masked IO indicies</para>
        /// <para>direct addresses are classified as source or destination based on the most significant bit of the I/O index</para>
        /// </summary>
        public IoStyle IOStyle
        {
            get
            {
                // Looks only at the I/O index field, so a masked index gives None whatever the
                // other fields hold.
                if ( this.IsSource )
                    return IoStyle.Source;
                if ( this.IsDestination )
                    return IoStyle.Destination;
                return IoStyle.None;
            }
        }

        public bool IsSource => !IsMasked( IOIndex )
                                && ( this.IOIndex & DestinationFlag ) == 0;

        /// <summary>
        /// The masked check comes first because 0xFFFF has the destination bit set. Without it, a
        /// masked index would count as a destination.
        /// </summary>
        public bool IsDestination => !IsMasked( IOIndex )
                                     && ( this.IOIndex & DestinationFlag ) != 0;

        public bool IsFullyMasked
        {
            get {
                // True only when all five fields, the raw index included, equal Mask, as in
                // FullyMasked.
                return IsMasked( Host )
                       && IsMasked( SubHost )
                       && IsMasked( Slot )
                       && IsMasked( IOIndex )
                       && IsMasked( Component ); }
        }

        /// <summary>
        /// Index text for ToString. Sources print as [s]n, and destinations as [d] with the flag
        /// subtracted, so raw 0x8005 gives [d]5, which TryExtractIoStyle reads back. The masked
        /// branch would print 65535, but ToString only calls this when the index is set.
        /// </summary>
        private string IoIndexText => Address.IsMasked( this.IOIndex ) ?
                                          this.IOIndex.ToString( System.Globalization.CultureInfo.InvariantCulture ) :
                                          ( ( this.IsSource ? $"[s]{this.IOIndex.ToString()}" : $"[d]{( this.IOIndex - DestinationFlag ).ToString()}" ) );

        // true if address is fully masked except for host, which is NOT masked
        public bool IsHostID => !IsMasked( Host ) && IsMasked( SubHost );

        /// <summary>
        /// Each level test checks that its own field is set and the next lower field is masked.
        /// Fields above it are not examined.
        /// </summary>
        public bool IsSubHost => !IsMasked( SubHost ) && IsMasked( Slot );

        public bool IsSlot => !IsMasked( Slot ) && IsMasked( IOIndex );

        public bool IsIO => !IsMasked( IOIndex ) && IsMasked( Component );

        /// <summary>
        /// IsComponent and IsFullyQualified both test only Component, which is the deepest level an
        /// address can reach.
        /// </summary>
        public bool IsComponent => !IsMasked( Component );

        public bool IsFullyQualified => !IsMasked( Component );

        /// <summary>
        /// Scans from Component upward and returns the deepest unmasked field, so 1.2.3 gives Slot.
        /// Fields above that one are not checked.
        /// </summary>
        public DomainField QualifiedTo
        {
            get
            {
                if ( !IsMasked( Component ) )
                    return DomainField.Component;
                else if ( !IsMasked( IOIndex ) )
                    return DomainField.Index;
                else if ( !IsMasked( Slot ) )
                    return DomainField.Slot;
                else if ( !IsMasked( SubHost ) )
                    return DomainField.SubHost;
                else if ( !IsMasked( Host ) )
                    return DomainField.Host;
                else
                    return DomainField.None;
            }
        }

        /// <summary>
        /// Walks the fields from Host down through the indexer and stops at the first field that is
        /// masked in either address or differs between them. It returns the DomainField value
        /// numerically just before that field. For example, 1.2.3 against 1.2.4 gives SubHost, and
        /// 1.2 against 1.2.3 also gives SubHost because Slot is masked in the first. Component is
        /// returned only when all five fields agree and none is masked.
        /// </summary>
        public static DomainField LowestCommonQualification( Address first, Address second )
        {
            for ( int field = 1; field <= (int) DomainField.Component; ++field )
            {
                ushort testF = first[(DomainField) field];
                ushort testS = second[(DomainField) field];

                // lower-order field values must agree in both to qualify common qualification
                if ( testF == Mask || testS == Mask || testF != testS )
                    return (DomainField) ( field - 1 );
            }

            // all field values agree
            return DomainField.Component;
        }

        /// <summary>
        /// Index returns the raw IOIndex, including the destination bit. Any other DomainField
        /// value, None among them, returns Mask, which LowestCommonQualification treats as a
        /// mismatch.
        /// </summary>
        public ushort this[DomainField domainField]
        {
            get
            {
                switch ( domainField )
                {
                    case DomainField.Host: return Host;
                    case DomainField.SubHost: return SubHost;
                    case DomainField.Slot: return Slot;
                    case DomainField.Index: return IOIndex;
                    case DomainField.Component: return Component;
                    default: return Mask;
                }
            }
        }


        public static bool IsMasked( ushort field )
        {
            return field == Mask;
        }

        /// <summary>
        /// Each field-list constructor rejects a masked value in every field it takes and masks the
        /// rest. The result is therefore qualified exactly to its last given field, with no gaps
        /// above it.
        /// </summary>
        public Address( HostID host )
        : this()
        {
            if ( host.Value == Address.Mask )
                throw new ArgumentException( "Host may not be masked", "host" );

            Host = host.Value;
            SubHost = Mask;
            Slot = Mask;
            // SetIoIndex with the None style always stores Mask.
            SetIoIndex( IoStyle.None, Mask );
            Component = Mask;
        }

        public Address( HostID host,
                        ushort subHost )
            : this()
        {
            if ( host.Value == Address.Mask )
                throw new ArgumentException( "Host may not be masked", "host" );
            if ( subHost == Mask )
                throw new ArgumentException( "Sub-host may not be masked", "subHost" );

            Host = host.Value;
            SubHost = subHost;
            Slot = Mask;
            SetIoIndex( IoStyle.None, Mask );
            Component = Mask;
        }

        public Address( HostID host,
                        ushort subHost,
                        ushort slot )
            : this()
        {
            if ( host.Value == Address.Mask )
                throw new ArgumentException( "Host may not be masked", "host" );
            if ( subHost == Mask )
                throw new ArgumentException( "Sub-host may not be masked", "subHost" );
            if ( slot == Mask )
                throw new ArgumentException( "Slot may not be masked", "slot" );

            Host = host.Value;
            SubHost = subHost;
            Slot = slot;
            SetIoIndex( IoStyle.None, Mask );
            Component = Mask;
        }

        /// <summary>
        /// ioIndex is zero-based. SetIoIndex adds the destination bit, and a value of 0x8000 or
        /// more is stored as Mask without an exception.
        /// </summary>
        public Address( HostID host,
                        ushort subHost,
                        ushort slot,
                        IoStyle ioStyle,
                        ushort ioIndex ) : this()
        {
            if ( host.Value == Address.Mask )
                throw new ArgumentException( "Host may not be masked", "host" );
            if ( subHost == Mask )
                throw new ArgumentException( "Sub-host may not be masked", "subHost" );
            if ( slot == Mask )
                throw new ArgumentException( "Slot may not be masked", "slot" );
            if ( ioStyle == IoStyle.None )
                throw new ArgumentException( "I/O style may not be none", "ioStyle" );
            if ( ioIndex == Mask )
                throw new ArgumentException( "I/O index may not be masked", "ioIndex" );

            Host = host.Value;
            SubHost = subHost;
            Slot = slot;
            SetIoIndex( ioStyle, ioIndex );
            Component = Mask;
        }

        public Address( HostID host,
                        ushort subHost,
                        ushort slot,
                        IoStyle ioStyle,
                        ushort ioIndex,
                        ushort component )
            : this()
        {
            if ( host.Value == Address.Mask )
                throw new ArgumentException( "Host may not be masked", "host" );
            if ( subHost == Mask )
                throw new ArgumentException( "Sub-host may not be masked", "subHost" );
            if ( slot == Mask )
                throw new ArgumentException( "Slot may not be masked", "slot" );
            if ( ioStyle == IoStyle.None )
                throw new ArgumentException( "I/O style may not be none", "ioStyle" );
            if ( ioIndex == Mask )
                throw new ArgumentException( "I/O index may not be masked", "ioIndex" );
            if ( component == Mask )
                throw new ArgumentException( "Component may not be masked", "component" );

            Host = host.Value;
            SubHost = subHost;
            Slot = slot;
            SetIoIndex( ioStyle, ioIndex );
            Component = component;
        }

        /// <summary>
        /// Parses dotted decimal text into one to five fields from Host down; the [s] or [d] marker
        /// must already have been removed, which Parse does. ioStyle supplies the direction for a
        /// fourth field.
        /// </summary>
        public Address( string numericFields, IoStyle ioStyle = IoStyle.None )
        : this()
        {
            // Starts fully masked so that fields beyond the parsed count stay masked. An empty
            // string therefore yields FullyMasked, which is how that static field is built.
            MaskAllFields();

            var fields = default( System.Collections.Generic.List<ushort> );
            try
            {
                // Empty parts are dropped, so "1..2." parses as the two fields 1 and 2.
                // Non-numeric parts and values above 65535 make ushort.Parse throw, and the
                // exception is rewrapped below with the source text.
                fields = numericFields.Split( Periods ).Where( part => part.Length > 0 ) // ignore trailing empty strings
                                      .Select( ushort.Parse ).ToList();
            }
            catch ( FormatException e )
            {
                throw new FormatException( string.Format( "One or more values in '{0}' can not be converted to a numeric.", numericFields ), e );
            }
            catch ( OverflowException e )
            {
                throw new OverflowException( string.Format( "One or more numerics in '{0}' can not be represented as a field.", numericFields ), e );
            }

            // 65535 parses as a valid ushort but would read as a masked field, so it is refused
            // here.
            if ( fields.Any( field => field == Mask ) )
                throw new ArgumentException( "Masked field is not permitted in numeric string.", "numericFields" );

            try
            {
                // Each case sets its own field and falls through to the shorter counts. For
                // example, three fields set Slot, then SubHost, then Host. A count above five
                // reaches the default case and throws.
                switch ( fields.Count )
                {
                    default:
                        throw new ArgumentException( "Too many fields.", "numericFields" );
                    case 0:
                        break;
                    // intentional fall-throughs for shorter sequences
                    case 5:
                        Component = fields[ DomainField.Component.AsIndex() ];
                        goto case 4;
                    case 4:
                        // Four or more fields need a direction, which Parse takes from the [s] or
                        // [d] marker.
                        if ( ioStyle == IoStyle.None )
                            throw new ArgumentException( "I/O style 'none' is not permitted for indexed I/O.", "numericFields" );

                        // An index of 32768 or more is stored as Mask by SetIoIndex rather than
                        // rejected.
                        SetIoIndex( ioStyle, fields[ DomainField.Index.AsIndex() ] );
                        goto case 3;
                    case 3:
                        Slot = fields[ DomainField.Slot.AsIndex() ];
                        goto case 2;
                    case 2:
                        SubHost = fields[ DomainField.SubHost.AsIndex() ];
                        goto case 1;
                    case 1:
                        Host = fields[ DomainField.Host.AsIndex() ];
                        break;
                }
            }
            catch
            {
                MaskAllFields();
                throw;
            }
        }

        /// <summary>
        /// Takes fields by position without validation. An empty array throws
        /// IndexOutOfRangeException, and Mask values pass through. With the default None style, a
        /// fourth element is stored as Mask.
        /// </summary>
        public Address( ushort[] fields, IoStyle ioStyle = IoStyle.None )
            : this()
        {
            Host = fields[ 0 ];
            SubHost = fields.Length > 1 ? fields[ 1 ] : Mask;
            Slot = fields.Length > 2 ? fields[ 2 ] : Mask;
            SetIoIndex( ioStyle, fields.Length > 3 ? fields[ 3 ] : Mask );
            Component = fields.Length > 4 ? fields[ 4 ] : Mask;
        }
        /// <summary>
        /// True when this address is strictly less qualified than other and every field down to
        /// this address's own level equals other's. For example, 1.2 nests 1.2.3, but 1.2.3 does
        /// not nest 1.2 and 1.2 does not nest 1.2.
        /// </summary>
        public bool Nests( Address other )
        {
            var subOrdinate = this.QualifiedTo;
            // A Component-level address has nothing below it. A fully masked address, or a fully
            // masked other, is treated as nesting nothing.
            if ( subOrdinate == DomainField.Component )
                return false;
            else if ( subOrdinate == DomainField.None || other.QualifiedTo == DomainField.None )
                return false;
            // verify that qualifying field is of lower order in subordinate address...
            else if ( subOrdinate >= other.QualifiedTo )
                return false;

            // verify that upper-order field values agree in both
            if ( subOrdinate >= DomainField.Host )
            {
                // Compares only the fields this address qualifies. For example, 1.2 compares Host
                // and SubHost against 1.2.3.[s]4 and nests it.
                if ( Host != other.Host )
                    return false;

                if ( subOrdinate >= DomainField.SubHost )
                {
                    if ( SubHost != other.SubHost )
                        return false;

                    if ( subOrdinate >= DomainField.Slot )
                    {
                        if ( Slot != other.Slot )
                            return false;

                        // Reached only when this address stops at Index, so other is
                        // Component-level and must share the raw index, direction bit included.
                        if ( subOrdinate == DomainField.Index
                             && IOIndex != other.IOIndex )
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the address one level up, rebuilt from the upper fields. A Host-only address
        /// returns FullyMasked, and a fully masked one throws.
        /// </summary>
        public Address CreateNester()
        {
            switch ( this.QualifiedTo )
            {
                case DomainField.Host: return Address.FullyMasked;
                case DomainField.SubHost: return new Address( HostID );
                case DomainField.Slot: return new Address( HostID, SubHost );
                case DomainField.Index: return new Address( HostID, SubHost, Slot );
                // IoIndexZeroBased is passed because the constructor re-applies the destination
                // bit. A destination's raw IOIndex is 0x8000 or more and would be stored as Mask.
                case DomainField.Component: return new Address( HostID, SubHost, Slot, IOStyle, IoIndexZeroBased );
                default: throw new InvalidOperationException( "Can not nest because all fields are masked" );
            }
        }
        
        /// <summary>
        /// Appends nestedFieldValue as the next field below the current level, so 1.2 with 3 gives
        /// 1.2.3. The constructors throw if the value is Mask, and at Slot level ioStyle must not
        /// be None.
        /// </summary>
        public Address CreateNested( ushort nestedFieldValue, IoStyle ioStyle = IoStyle.None )
        {
            switch ( this.QualifiedTo )
            {
                case DomainField.None: return new Address( new HostID( nestedFieldValue ) );
                case DomainField.Host: return new Address( HostID, nestedFieldValue );
                case DomainField.SubHost: return new Address( HostID, SubHost, nestedFieldValue );
                case DomainField.Slot: return new Address( HostID, SubHost, Slot, ioStyle, nestedFieldValue );
                // Keeps the existing direction and passes the zero-based index for the same reason
                // as CreateNester.
                case DomainField.Index: return new Address( HostID, SubHost, Slot, IOStyle, IoIndexZeroBased, nestedFieldValue );
                default: throw new InvalidOperationException( "Can not create nested because no fields are masked" );
            }
        }

        /// <summary>
        /// formalizes address 'this' as a filter specifier, which can be applied to 'other'
        /// such that the resulting address takes on all originally unmasked fields in 'other'
        /// plus key-field values in 'this'
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public Address SuperimposeOn( Address other )
        {
            // The result has other's depth. Each field down to this address's own level comes from
            // this, and deeper fields come from other. For example, this = 7 over other = 1.2.3
            // gives 7.2.3, while this = 7.9 over other = 1 gives 7, because other's depth caps the
            // result. A fully masked this takes every field from other.
            var superFilter = this.QualifiedTo;

            switch ( other.QualifiedTo )
            {
                case DomainField.None: throw new InvalidOperationException( "Can not superimpose address as target is unqualified." );

                case DomainField.Host:
                    return new Address( superFilter >= DomainField.Host ?
                                                                       HostID :
                                                                       other.HostID );
                case DomainField.SubHost:
                    return new Address( superFilter >= DomainField.Host ?
                                                                       HostID :
                                                                       other.HostID,
                                        superFilter >= DomainField.SubHost ?
                                                                            SubHost :
                                                                            other.SubHost );
                case DomainField.Slot:
                    return new Address( superFilter >= DomainField.Host ?
                                                                       HostID :
                                                                       other.HostID,
                                        superFilter >= DomainField.SubHost ?
                                                                            SubHost :
                                                                            other.SubHost,
                                        superFilter >= DomainField.Slot ?
                                                                        Slot :
                                                                        other.Slot );
                // Style and index are chosen together, both from this or both from other. A
                // direction is therefore never paired with the other address's index.
                case DomainField.Index:
                    return new Address( superFilter >= DomainField.Host ?
                                                                       HostID :
                                                                       other.HostID,
                                        superFilter >= DomainField.SubHost ?
                                                                            SubHost :
                                                                            other.SubHost,
                                        superFilter >= DomainField.Slot ?
                                                                        Slot :
                                                                        other.Slot,
                                        superFilter >= DomainField.Index ?
                                            IOStyle :
                                            other.IOStyle,
                                        superFilter >= DomainField.Index ?
                                                                        IoIndexZeroBased :
                                                                        other.IoIndexZeroBased );
                case DomainField.Component:
                    return new Address( superFilter >= DomainField.Host ?
                                                                       HostID :
                                                                       other.HostID,
                                        superFilter >= DomainField.SubHost ?
                                                                            SubHost :
                                                                            other.SubHost,
                                        superFilter >= DomainField.Slot ?
                                                                        Slot :
                                                                        other.Slot,
                                        superFilter >= DomainField.Index ?
                                            IOStyle :
                                            other.IOStyle,
                                        superFilter >= DomainField.Index ?
                                                                        IoIndexZeroBased :
                                                                        other.IoIndexZeroBased,
                                        superFilter >= DomainField.Component ?
                                                                              Component :
                                                                              other.Component );
                default: throw new InvalidOperationException( "Can not superimpose address as target is unqualified." );
            }
        }

        /// <summary>
        /// Combines all five fields in order by multiplying by 397 and XORing the next field. This
        /// matches Equals, which compares the same five fields.
        /// </summary>
        public override int GetHashCode()
        {
            return ( ( ( ( ( Host.GetHashCode() * 397
                          ) ^ SubHost.GetHashCode()
                     ) * 397
                     ) ^ Slot.GetHashCode()
                   ) * 397
                   ^ IOIndex.GetHashCode()
                   ) * 397
                   ^ Component.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            // Only a boxed Address can compare equal; the type check keeps the unboxing cast from
            // failing on other types.
            if ( obj == null || GetType() != obj.GetType() )
                return false;
            else
                return Equals( (Address) obj );
        }


        public static bool operator ==( Address left, Address right )
        { return left.Equals( right ); }

        public static bool operator !=( Address left, Address right )
        { return !left.Equals( right ); }

        #region IComparable<Address> methods
        /// <summary>
        /// Orders lexicographically by Host, SubHost, Slot, raw IOIndex, then Component. Masked
        /// fields (65535) sort after every real value, so 1.2.3 sorts after 1.2.3.[s]4. Within a
        /// slot, every source sorts before every destination because of the 0x8000 bit.
        /// </summary>
        public int CompareTo( Address other )
        {
            if ( Host.CompareTo( other.Host ) > 0 )
                return 1;
            else if ( Host == other.Host
                      && SubHost > other.SubHost )
                return 1;
            else if ( Host == other.Host
                      && SubHost == other.SubHost
                      && Slot > other.Slot )
                return 1;
            else if ( Host == other.Host
               && SubHost == other.SubHost
               && Slot == other.Slot
               && IOIndex > other.IOIndex )
                return 1;
            else if ( Host == other.Host
                 && SubHost == other.SubHost
                 && Slot == other.Slot
                 && IOIndex == other.IOIndex
                 && Component > other.Component )
                return 1;
            else if ( Host == other.Host
                 && SubHost == other.SubHost
                 && Slot == other.Slot
                 && IOIndex == other.IOIndex
                 && Component == other.Component )
                return 0;
            else
                return -1;
        }
        #endregion

        /// <summary>
        /// Compares raw fields, so source 5 and destination 5 are different addresses. The == and
        /// != operators rely on this method.
        /// </summary>
        public bool Equals( Address other )
        {
            return ( ( ( ( Host == other.Host
                           && SubHost == other.SubHost )
                         && Slot == other.Slot )
                       && IOIndex == other.IOIndex )
                     && Component == other.Component );
        }

        /// <summary>
        /// True for the same address or for one this address nests: 1.2 matches 1.2 and 1.2.3, but
        /// not 1.3.
        /// </summary>
        public bool EqualsOrNests( Address other )
        { return ( Equals( other ) || Nests( other ) ); }

        public override string ToString()
        {
            StringBuilder repBuilder = new StringBuilder();

            // can not display any fields beyond the first masked field
            if ( !IsMasked( Host ) )
            {
                repBuilder.Append( Host );

                if ( !IsMasked( SubHost ) )
                {
                    repBuilder.Append( '.' ).Append( SubHost );

                    if ( !IsMasked( Slot ) )
                    {
                        repBuilder.Append( '.' ).Append( Slot );

                        if ( !IsMasked( IOIndex ) )
                        {
                            repBuilder.Append( '.' ).Append( IoIndexText );

                            if ( !IsMasked( Component ) )
                            {
                                repBuilder.Append( '.' ).Append( Component );
                            }
                        }
                    }
                }
            }

            return repBuilder.ToString();
        }

        /// <summary>
        /// Looks the address up in the NetManager domains and returns the text of the result. The
        /// flags argument is not consulted.
        /// </summary>
        public string ToDecoratedString( DecoratedStringFlags flags )
        {
            var cluster = NetManager.Instance.Domains.Lookup( this );

            return cluster.ToString();
        }

        /// <summary>
        /// Strips the direction marker and then parses. Null input throws ArgumentNullException and
        /// a bad marker throws ArgumentException. Bad numbers raise the constructor's
        /// FormatException, OverflowException or ArgumentException.
        /// </summary>
        public static Address Parse( string numericalFields )
        {
            if ( numericalFields == null )
                throw new ArgumentNullException( nameof( numericalFields ) );

            IoStyle ioStyle;
            if ( !TryExtractIoStyle( ref numericalFields, out ioStyle ) )
                throw new ArgumentException( "Invalid address string", nameof( numericalFields ) );

            return new Address( numericalFields, ioStyle );
        }

        /// <summary>
        /// Any failure, including null input and every exception from the constructor, returns
        /// false with FullyMasked in result.
        /// </summary>
        public static bool TryParse( string numericalFields, out Address result )
        {
            try
            {
                IoStyle ioStyle;
                if ( !TryExtractIoStyle( ref numericalFields, out ioStyle ) )
                {
                    result = FullyMasked;
                    return false;
                }
                result = new Address( numericalFields, ioStyle );
                return true;
            }
            catch ( Exception )
            {
                result = FullyMasked;
                return false;
            }
        }


        /// <summary>
        /// Text with three or more periods (four or more fields) must name a direction. The
        /// character after the first '[' is read as s or d, and the three characters starting at
        /// '[' are cut out. For example, "1.2.3.[d]4.5" gives Destination and "1.2.3.4.5". Text
        /// with fewer periods passes unchanged with the None style.
        /// </summary>
        private static bool TryExtractIoStyle( ref string fields, out IoStyle ioStyle )
        {
            ioStyle = IoStyle.None;

            if ( fields.Count( q => q == '.' ) >= 3 )
            {
                // IndexOf returns -1 when there is no '[', which makes styleIndex 0. The first
                // character is then tested, so plain digits are rejected.
                int styleIndex = fields.IndexOf( '[' ) + 1;
                // A '[' as the last character leaves no style letter to read.
                if ( styleIndex >= fields.Length )
                    return false;
                switch ( fields[ styleIndex ] )
                {
                    case 's': ioStyle = IoStyle.Source; break;
                    case 'd': ioStyle = IoStyle.Destination; break;
                    default: return false;
                }

                // remove "[x]" from the string
                fields = fields.Substring( 0, styleIndex - 1 )
                      + fields.Substring( styleIndex + 2 );
            }

            return true;
        }

        /// <summary>
        /// Stores a zero-based index as the wire value. Source indexes are stored as given, and
        /// Destination indexes get 0x8000 ORed in, so Destination 5 becomes 0x8005. A None style or
        /// an index of 0x8000 or more stores Mask instead of throwing.
        /// </summary>
        private void SetIoIndex( IoStyle ioStyle, ushort ioIndex )
        {
            if ( ioStyle != IoStyle.None
                 && ioIndex < DestinationFlag )
                m_index = ioStyle == IoStyle.Source ? ioIndex : (ushort) ( ioIndex | DestinationFlag );
            else
                m_index = Mask;
        }

        /// <summary>
        /// Resets every field to Mask; the string constructor calls this before parsing and again
        /// when parsing fails.
        /// </summary>
        private void MaskAllFields()
        {
            Host = SubHost = Slot = m_index = Component = Mask;
        }
    }
}
