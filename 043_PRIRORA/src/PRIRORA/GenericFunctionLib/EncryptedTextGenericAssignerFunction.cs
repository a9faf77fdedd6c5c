namespace PRIRORA.GenericFunctionLib;

using System;
using NetworkTypes;
using Severity;
using TalbeVik.Cryptography;
using static TalbeVik.Cryptography.Cryptography;

/// <summary>
/// Class for handling the interaction between your <see cref="PRIRORA.AssignerLib.Assigner">Assigner</see>/<see cref="PRIRORA.AssignerLib.Assigner">Panel</see> and <see cref="T:GenericFunction" /> objects.
/// </summary>
public class EncryptedTextGenericAssignerFunction : GenericAssignerFunction
{
    #region Constructors
    /// <summary>Initializes a new instance of the <see cref="EncryptedTextGenericAssignerFunction" /> class.</summary>
    /// <param name="functionId">The <see cref="PRIRORA.NetworkTypes.FunctionId">FunctionId</see> identifying this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The <see cref="EncryptedTextGenericFunction">EncryptedTextGenericFunction</see> to bind.</param>
    public EncryptedTextGenericAssignerFunction(FunctionId functionId, string[] legends, EncryptedTextGenericFunction genFunc)
        : base(functionId, DisplayAs.DisplayAsString, legends, genFunc, DisplayUnits.DisplayUnitsUnknown)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="EncryptedTextGenericAssignerFunction" /> class.</summary>
    /// <param name="name">The name of this function.</param>
    /// <param name="regularity">The <see cref="PRIRORA.NetworkTypes.AssignerRegularity">AssignerRegularity</see> of this function.</param>
    /// <param name="regular">A number to define the regularity together with <paramref name="index" />.</param>
    /// <param name="index">A number to define the regularity together with <paramref name="regular" />.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The <see cref="EncryptedTextGenericFunction">EncryptedTextGenericFunction</see> to bind.</param>
    public EncryptedTextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EncryptedTextGenericFunction genFunc)
        : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
    {
    }
    #endregion

    #region Fields
    /// <summary>
    /// One trace source shared by all instances.
    /// </summary>
    private static readonly SeverityTraceSource traceSource = new(nameof(EncryptedTextGenericAssignerFunction));

    /// <summary>
    /// One shared placeholder. Every call to ConvertToOutput returns it, so displays receive this
    /// text instead of the stored value.
    /// </summary>
    private static readonly TextValueEventArgs encryptedDisplayValue = new("<encrypted>");
    #endregion

    #region Methods
    /// <summary>
    /// Incoming text is decrypted with the password derived from this function's id, so the generic
    /// function can encrypt it again on SetValue. Any non-text input is traced and then throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
    {
        ignoreAction = false;

        // We are using decrypt as this is actually the inverse function of the encrypt applied to the properties
        if (linkedRawInputVal is TextValueEventArgs text)
        {
            return new TextValueEventArgs(CryptographyProvider.Decrypt(text.TxtValue, this.GetPassword(), ProtectionScope.PerProductPerMachine));
        }
        else
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0} is not a {1}, it is {2}", nameof(linkedRawInputVal), nameof(TextValueEventArgs), linkedRawInputVal!.GetType());
            throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), $"not a {nameof(TextValueEventArgs)}");
        }
    }

    public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
    {
        return encryptedDisplayValue;
    }

    /// <summary>Copies all relevant “Prepare data” to the buffered editor.</summary>
    protected override void CollatePrepareData()
    {
        EncryptedTextPrepareEventArgs textPrepareEventArgs;
        // PrepareData is created once and reused afterwards. If it holds another type, the as-cast
        // yields null and the Password assignment throws.
        if (this.PrepareData == null)
        {
            this.PrepareData = textPrepareEventArgs = new EncryptedTextPrepareEventArgs();
        }
        else
        {
            textPrepareEventArgs = this.PrepareData as EncryptedTextPrepareEventArgs;
        }

        // Refreshed on every collation, so the prepare data carries the same id-derived password
        // that AssignerAction decrypts with.
        textPrepareEventArgs.Password = this.GetPassword();

        // don't forget the base method implementation since it does the legends
        base.CollatePrepareData();
    }

    private string GetPassword()
    {
        // Depends only on name, regularity, regular and index. Two functions with equal ids share
        // a password. Invariant culture keeps the digits identical on every locale; a hash of 42
        // always yields "42".
        return FunctionId.GetHashCodeU64(this.Name, this.Regularity, this.Regular, this.Index).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion
}
