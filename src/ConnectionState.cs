public enum ConnectionState
{
    /// <summary>
    /// This client is disconnected.
    /// </summary>
    Disconnected,
    /// <summary>
    /// This client is connecting to the server
    /// </summary>
    Connecting,
    /// <summary>
    /// This client is connected to the server
    /// </summary>
    Connected,

    /// <summary>
    /// This client is disconnecting from the server.
    /// </summary>
    Disconnecting,

    /// <summary>
    /// Implicit value 4; inserting earlier members would change its number.
    /// </summary>
    InitializingApplication,
}
