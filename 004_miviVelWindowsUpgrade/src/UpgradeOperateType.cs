namespace miviVel.Windows.Upgrade
{
    /// <summary>
    /// Whether a manifest entry is to be added (or replaced) or removed.
    /// </summary>
    public enum UpgradeOperateType
    {
        Add = 0,
        Remove = 1
    }
}
