namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// What started the shutdown passed to LifetimeManagement.InformShuttingDown.
    /// </summary>
    public enum ShutdownSource
    {
        Standard,
        WindowsNormal,
        UserGesture,
        UserInterfaceProcess,
        InitiatedByProcess,
        SystemShutdown,
        SystemEvent,
    }
}
