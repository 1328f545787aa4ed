namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// How a client leaf is used: <see cref="ClientC"/> for short request/answer sessions,
    /// <see cref="Single"/> for one long-lived connection that also receives notifications,
    /// <see cref="Isotropic"/> for a connection to a storage server. Each opens one TCP connection.
    /// </summary>
    public enum LeafMode
    {
        ClientC,
        Single,
        Isotropic
    }
}
