namespace SysaBex
{
    /// <summary>
    /// States of the billing connection; Disconnected comes first, so a new manager starts
    /// disconnected and its first EnsureConnection connects.
    /// </summary>
    public enum ConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected
    }
}
