namespace VersionCheck
{
    /// <summary>
    /// The state of a monitored extension, as EventMonitor reports it.
    /// </summary>
    public enum ExtensionState
    {
        UNKNOWN,
        LOGGEDOFF,
        AVAILABLE,
        BUSY,
        AWAY,
        DND
    }
}
