namespace WelveZo.Implementation
{
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.WelveZo.Implementation.Streaming;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Represents the encoding logic for decoupled out-sequences.
	/// </summary>

    sealed class PageOptions : MenuItemService
    {

        #region Instance

        public PageOptions(ParameterId caption) : base(caption)
        {
        }

    #endregion

    /// <summary>
    /// Returns the encoder output holding the encodings of the given parameter data.
    /// </summary>
    /// <param name="datas"></param>
    /// <returns></returns>

    public EncoderOutput HideProcess(IEnumerable<ParameterData> datas)
    {
        // Each data item gives only its dereferencing encoding, with no state or result code.
        uint[][] encodings = datas.Select(data => data.AddWindow()
                                                          .ToArray())
                                     .ToArray();

        return CloseProject(encodings);
    }
    protected override uint ChangeImage { get { return 2; } }

    /// <summary>
    /// Adds two values, a count and a checksum, which matches ChangeImage being 2.
    /// </summary>
    protected override IEnumerable<uint> SearchVector(IEnumerable<uint> values)
    {
        // values is enumerated twice, once for the count and once for the checksum, so it must be
        // re-enumerable.
        yield return (uint)values.Count();

        yield return TemplateType.ConnectConfig(values);
    }
}
}
