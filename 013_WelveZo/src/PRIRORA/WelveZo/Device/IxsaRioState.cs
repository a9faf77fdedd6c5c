namespace PRIRORA.WelveZo.Device
{
    using System.Collections.Generic;
    using DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Device.TxBuffering;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Operations;

    public interface IProvidesCommsContract
    {
        /// <summary>
        /// The protocol greeting message sent by the tx manager.
        /// </summary>
        CommsContract Contract { get; }
    }

    /// <summary>
    /// An object that can synchronise its implementation to the device's state.
    /// </summary> 
    public interface ISynchronises
    {
        /// <summary>
        /// Shows whether the implementation currently matches the device's state.
        /// </summary>
        bool IsSynchronised { get; }

        /// <summary>
        /// Returns whether synchronisation succeeded.
        /// </summary>
        bool Synchronise();
    }

    /// <summary>
    /// An object that defines the PRIRORA Vendor Protocol's operations.
    /// </summary>
    public interface ITxManagerDelegate
    {
        /// <summary>
        /// Structures the arguments into instructions, and transfers them to the device.
        /// </summary>
        bool TransmitArguments(Arguments args);

        /// <summary>
        /// Tells whether instructions may be sent to the device.
        /// </summary>
        bool ReadyToTransmit();

        /// <summary>
        /// Starts a validation attempt; nothing is returned, so the result can only be seen through
        /// the validation state.
        /// </summary>
        void TryValidate();
    }

    /// <summary>
    /// An object whose state can be validated and invalidated.
    /// </summary>
    public interface IValidatesState
    {
        /// <summary>
        /// IsValidChanged is raised when this value changes; the gateway uses it to report device
        /// validity.
        /// </summary>
        bool IsValid { get; }

        bool ValidationInProgress { get; }

        /// <see cref="IsValid"/>
        event System.EventHandler IsValidChanged;

        /// <summary>
        /// The forceValidate flag asks for validation even when it would otherwise be skipped.
        /// </summary>
        bool Validate(bool forceValidate = false);

        bool Invalidate();
    }

    /// <summary>
    /// An object that can start a device's communication, and negotiate the agreed version
    /// to the supported instruction set.
    /// </summary>
    /// <seealso cref="AgreementStatus"/>
    public interface INegotiatesCommsContract : IProvidesCommsContract
    {
        /// <summary>
        /// A set of the device contract versions that this vendor supports.
        /// </summary>
        HashSet<Version> SupportedDeviceContractVersions { get; }

        /// <summary>
        /// The contract received from the device, as opposed to the Contract this side sends.
        /// </summary>
        CommsContract ReceivedContract { get; }

        /// <summary>
        /// When this property is not <see cref="AgreementStatus.Pending"/>, the communication with the 
        /// device has been established.
        /// </summary>
        AgreementStatus AgreementStatus { get; }

        /// <see cref="AgreementStatus"/>
        event System.EventHandler AgreementStatusChanged;
    }
}
