namespace WelveZo.Implementation
{
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.WelveZo.Implementation.Streaming;
	using PRIRORA.UtilsLib;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Represents an encoder for a particular parameter state in a particular
	/// Protocol version. A given implementation of an encoder
	/// engine (such as <see cref="PageOptions"/>) will provide the encoding
	/// of the values following the header of this parameter state.
	/// </summary>

    abstract class MenuItemService : DisposableObject, DiskFactory
    {
        protected const uint rootAddress = 1;
        
        /// <summary>
        /// Gets the number of values that the implementation adds to the
        /// header size reported by this encoder.
        /// </summary>
        protected abstract uint ChangeImage { get; }
        protected abstract IEnumerable<uint> SearchVector(IEnumerable<uint> values);

        /// <summary>
        /// The parameter ID this encoder is for.
        /// </summary>
        public readonly ParameterId	caption;
        protected MenuItemService(ParameterId caption)
        {
            UncheckAspect	= ProtocolVersioning.HighestSupportedVersion;
            this.caption	= caption;
        }

    /// <summary>
    /// Return or sets the protocol version that should govern
    /// the encoding of this parameter state. This property will
    /// always default to the highest supported protocol version.
    /// </summary>
    /// <value>
    /// A protocol version value.
    /// </value>

    public PRIRORA.WelveZo.Version		UncheckAspect
    {
        get; set;
    }

    /// <summary>
    /// Returns the TypeEncoder for this object's parameter state.
    /// </summary>
    /// <param name="looks_up_encoders">
    /// The encoder store.
    /// </param>
    /// <returns>
    /// The type encoder for this object's parameter state.
    /// </returns>

    protected TypeCodec AttachBookmark(ILooksUpTypeCodecs looks_up_encoders)
    {
        return looks_up_encoders.GetTypeEncoder(caption);
    }

    /// <summary>
    /// Returns an encoded output instance with the given list of encoded
    /// complete setting commands as output.
    /// </summary>
    /// <param name="encodings">
    /// Parameter settings (with data size).
    /// </param>
    /// <returns></returns>

    protected EncoderOutput CloseProject(uint[][] encodings)
    {
        return new EncoderOutput(this, encodings);
    }

    #region DiskFactory Members

    uint DiskFactory.BuildDirectory
    {
        // Header length in values: one for the parameter ID, plus one for the legacy version
        // value, plus what the subclass adds. For example, legacy with ChangeImage 2 gives 4.
        get { return (ushort)(ProtocolVersioning.VersionHasLegacyParameterVersioning(UncheckAspect) ? 2 : 1) + ChangeImage; }
    }

    IEnumerable<uint> DiskFactory.EditView(IEnumerable<uint> xs)
    {
        // The header always precedes the subclass values, and it must agree with BuildDirectory in
        // length.
        return EncodeParameterHeader().Concat(SearchVector(xs));
    }

    #endregion

    IEnumerable<uint> EncodeParameterHeader()
    {
        foreach (uint value in PackageService.ConnectConfig(caption))
            yield return value;

        // Legacy versions carry a fixed version value of rootAddress after the ID, matching the
        // extra value counted in BuildDirectory.
        if (ProtocolVersioning.VersionHasLegacyParameterVersioning(UncheckAspect))
            yield return rootAddress;

    }
}
}
