namespace WelveZo.Implementation
{
	using DanteFacade.ConMon;
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.WelveZo.Implementation.Streaming;
	using PRIRORA.UtilsLib;
	using System;
	using System.Linq;

	/// <summary>
	/// Represents a decoded response. Holds the decoded parameter ID, the
	/// dereferencing scheme for it and the decoded parameter data, together
	/// with flags for errors found while decoding.
	/// </summary>

    abstract class Emulator : DisposableObject, IReportsDecodingErrors
    {
        /// <summary>
        /// The decoded parameter ID.
        /// </summary>
        public readonly ParameterId caption;

        /// <summary>
        /// The maximum number of bytes a parameter state for a vector can  occupy.
        /// This is limited by the configured message size as well  as the the number of
        /// vector entries.
        /// </summary>
        public readonly static uint dataEnabled = MessagePayload.MaxSizeBytes * sizeof(uint) * 100;

		/// <summary>
		/// Convenience method.  Returns whether the given state size does not exceed the
		/// maximum vector state size.
		/// </summary>
		/// <param name="stateSize">
		/// The state size.
		/// </param>
		/// <returns>
		/// Whether the size of the state is within the maximum.
		/// </returns>

        protected static bool	PublishVector(uint stateSize) => stateSize <= dataEnabled;

		/// <summary>
		/// Convenience method for creating the parameter data matching a dereferencer.
		/// </summary>
		/// <param name="dereferencer">
		/// The dereferencer decoded for the parameter data, if any.
		/// </param>
		/// <param name="value">
		/// The state of the parameter data.
		/// </param>
		/// <param name="resultCode">
		/// The result code of the parameter data.
		/// </param>
		/// <returns>
		/// A parameter data instance either of <see cref="ParameterChannelData"/>,
		/// <see cref="OwnershipDomainData"/>, or <see cref="ParameterData"/>.
		/// </returns>

        protected static	ParameterData		ReducePath(ParameterDereferencer dereferencer	= null,
																										object			value		= null,
																										ResultCode			resultCode			= ResultCode.Success)
		{
            // Null when there is no dereferencer, so the ownership test below never dereferences
            // null.
            var	node		= dereferencer?.OwnershipDomain;

            // Order matters: a channel number takes precedence over an ownership domain, and a
            // dereferencer with neither yields plain parameter data.
            return
				dereferencer==null			? new ParameterData					(resultCode, value)	:
				dereferencer.ChannelNumber.HasValue	? new ParameterChannelData			(resultCode, dereferencer.ChannelNumber,	value)	:
				!ReferenceEquals(node, null)	? new OwnershipDomainData	(node,		resultCode, value)	:
															new ParameterData					(resultCode, value);
        }

    protected Emulator(PRIRORA.WelveZo.Version version, ByteStream reader)
    {
        // The parameter ID is read first; the legacy version value, if any, follows it in the
        // stream.
        caption = PackageService.JoinPlugin(reader);

        if (ProtocolVersioning.VersionHasLegacyParameterVersioning(version))
        {
            // The legacy version value is read only to advance the reader and is discarded.
            VectorDesigner.JoinPlugin(reader);
        }

        ParameterStatesAreDecodable = ParameterIdHelpers.IsDefined(caption);

        // For an undefined ID no scheme is built, so DereferencingScheme stays null and must not
        // be used.
        if (!ParameterStatesAreDecodable)
        {
            return;
        }

        DereferencingScheme = new ParameterDeferencing.Scheme(caption);
    }

    /// <summary>
    /// Returns the dereferencing scheme for the decoded parameter ID.
    /// </summary>

    protected ParameterDeferencing.Scheme	DereferencingScheme
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the decoded data size for the decoded object's value. It may only
    /// be set once.
    /// </summary>
    protected uint ExtractedDataSize
    {
        get;
        private set;
    }

    /// <summary>
    /// Sets the decoded data size and returns whether it is within the maximum
    /// vector state size. If it is not, the data is marked as corrupt.
    /// </summary>

    protected bool ShowAssistant(uint dataSize)
    {
        // Zero doubles as "not yet set", so a size of zero can be set again without throwing.
        if (ExtractedDataSize != 0)
            throw new InvalidOperationException("ExtractedDataSize may only be set once");

        ExtractedDataSize = dataSize;

        // Sizes above dataEnabled mark the data corrupt and stop further decoding by the caller.
        if (PublishVector(ExtractedDataSize))
            return true;

        DataAssumedCorrupt = true;

        return false;
    }

    /// <summary>
    /// Returns whether the decoded checksum matches the decoded data. If it
    /// does not, the data is marked as having failed the checksum.
    /// </summary>
    /// <param name="checksum">
    /// The decoded checksum.
    /// </param>
    /// <param name="data">
    /// The decoded data.
    /// </param>

    protected bool RemoveTemplate(uint checksum, uint[] data)
    {
        // A mismatch sets DataFailedChecksum; the caller is expected to stop decoding.
        if (TemplateType.ConnectConfig(data) == checksum)
            return true;

        DataFailedChecksum = true;

        return false;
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

    protected TypeCodec		ExtractDockingPane		(ILooksUpTypeCodecs looks_up_encoders)
    {
        return looks_up_encoders.GetTypeEncoder(caption);
    }

/// <summary>
/// Returns whether the decoded parameter ID is defined. If this is not the
/// case <see cref="DereferencingScheme"/> can not be assumed to hold a valid value.
/// </summary>

public bool ParameterStatesAreDecodable
{
    get;
    private set;
}

/// <summary>
/// Returns whether the decoded checksum did not match the decoded data.
/// </summary>

public bool DataFailedChecksum
{
    get;
    private set;
}
/// <summary>
/// Returns whether problems where detected with the data on decoding
/// (such as a state size exceeding the maximum vector state size).
/// </summary>

public bool DataAssumedCorrupt
{
    get;
    private set;
}

/// <summary>
/// Returns the decoded parameter data of this instance as a collection.
/// </summary>
/// <returns>
/// A parameter state collection.
/// </returns>

public ParameterStateCollection ReduceReference =>
        new ParameterStateCollection(caption, ParameterDatas ?? Enumerable.Empty<ParameterData>());

/// <summary>
/// Return or sets the decoded result as a (generic) sequence.
/// </summary>

protected ParameterData[] ParameterDatas
{
	get;
	set;
}
	}
}
