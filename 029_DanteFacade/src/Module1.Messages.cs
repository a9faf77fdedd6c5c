using System;

internal unsafe partial class Module1
{
  /// <summary>
  /// The text the Dante API gives for a result code (aud_error_message).
  /// </summary>
  internal static string fu(DanteFacade.Result result) {
    return new string(aud_error_message((uint)result, null));
  }
}
