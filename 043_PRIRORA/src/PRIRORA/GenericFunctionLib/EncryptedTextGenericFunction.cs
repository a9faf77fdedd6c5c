namespace PRIRORA.GenericFunctionLib;

using NetworkTypes;
using Severity;
using TalbeVik.Cryptography;
using static PRIRORA.TalbeVik.Cryptography.Cryptography;

/// <summary>Class implementing a function for sharing transferable encrypted text within a system.</summary>
public abstract class EncryptedTextGenericFunction : GenericFunction
{
    #region Constructors

    /// <summary>
    /// The initial value is encrypted before it reaches the base, so the stored value starts as
    /// ciphertext. A null password is passed through to the provider unchanged.
    /// </summary>
    protected EncryptedTextGenericFunction(TextValueEventArgs initValue, string password = null, ProtectionScope protectionScope = ProtectionScope.PerProductPerUserPerMachine)
        : base(new TextValueEventArgs(CryptographyProvider.Encrypt(initValue.TxtValue, password, protectionScope)), false)
    {
        this.password = password;
        this.protectionScope = protectionScope;
    }
    #endregion

    #region Fields
    private readonly string password;

    private readonly ProtectionScope protectionScope;

    /// <summary>
    /// Logs at Information level and above.
    /// </summary>
    private static readonly SeverityTraceSource traceSource = new(nameof(EncryptedTextGenericFunction), System.Diagnostics.SourceLevels.Information);
    #endregion

    #region Properties
    private string Password
    {
        get { return this.password; }
    }

    private ProtectionScope ProtectionScope
    {
        get { return this.protectionScope; }
    }
    #endregion

    #region Methods
    /// <summary>Sets the generic value.</summary>
    /// <param name="desiredDisplayVal">The desired display value.</param>
    /// <param name="dontIgnoreOnRecallThread">Only an input from a Function should be ignored in case we are currently executing a RECALL. Optionally the value can be forced to be used anyway.</param>
    /// <param name="valueOrigin">Information concerning the provider of the input.</param>
    public override void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
    {
        // Every text value is encrypted before storage. Non-text values are traced and dropped
        // without throwing, and the stored value stays as it was.
        if (desiredDisplayVal is TextValueEventArgs key)
        {
            base.SetValue(new TextValueEventArgs(CryptographyProvider.Encrypt(key.TxtValue, this.Password, this.ProtectionScope)), dontIgnoreOnRecallThread, valueOrigin);
        }
        else
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Value to set must be a {nameof(TextValueEventArgs)}");
        }
    }

    /// <summary>Gets the current text highest level (usually post TAC) value.</summary>
    /// <value>The current text value.</value>
    public TextValueEventArgs CurrentTextValue
    {
        get
        {
            // Each get decrypts the stored ciphertext into a new instance. If the stored value is
            // not text, this returns null after tracing.
            if (this.CurrentValue is TextValueEventArgs key)
            {
                return new TextValueEventArgs(CryptographyProvider.Decrypt(key.TxtValue, this.Password, this.ProtectionScope));
            }
            else
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{nameof(this.CurrentValue)} is not a {nameof(TextValueEventArgs)}");
                return null;
            }
        }
    }
    #endregion
}
