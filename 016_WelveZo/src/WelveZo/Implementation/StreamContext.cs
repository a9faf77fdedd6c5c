namespace WelveZo.Implementation
{
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.WelveZo.Implementation.Streaming;
	using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for encoding parameter data.
    /// </summary>
    static class StreamContext
	{
		/// <summary>
		/// Returns the integer encodings of Parameter Data for an update.
		/// Given a Parameter Data instance returns an enumeration that starts
		/// with its dereferencing encoding and finishes with the encoded state
		/// and the result code.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="encoder"></param>
		/// <returns></returns>
		public static IEnumerable<uint> ConnectConfig(this ParameterData data, TypeCodec encoder)
		{
			// The check runs only when the first element is requested, because iterator bodies are
			// deferred; a null state fails at enumeration, not at the call.
			if (data.State == null)
				throw new InvalidOperationException("State must be non-null to encode for update");

			// Dereferencing values come first so the receiver can locate the parameter before
			// reading its state.
			foreach (uint value in ParameterDeferencing.EncodeDereferencing(data))
				yield return value;

			foreach (uint value in encoder.Encode(data.State))
				yield return value;

			// The result code is always the last value, after the encoded state.
			yield return (uint)data.ResultCode;
		}

		/// <summary>
		/// Returns the integer encodings of Parameter Data for setting: its
		/// dereferencing encoding followed by the encoded state, without the
		/// result code.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="encoder"></param>
		/// <returns></returns>
		public static IEnumerable<uint> JoinPlugin(this ParameterData data, TypeCodec encoder)
		{
			// Deferred like the update encoding: a null state throws only once enumeration starts.
			if (data.State == null)
				throw new InvalidOperationException("State must be non-null to encode for setting");

			foreach (uint encodedValue in ParameterDeferencing.EncodeDereferencing(data))
				yield return encodedValue;

			// No result code is appended, unlike the update encoding.
			foreach (uint encodedValue in encoder.Encode(data.State))
				yield return encodedValue;
		}

		/// <summary>
		/// Return the dereferencing encoding of the Parameter Data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static IEnumerable<uint> AddWindow(this ParameterData data)
		{
			return ParameterDeferencing.EncodeDereferencing(data);
		}
	}
}
