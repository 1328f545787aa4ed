namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// Which OB tables a table file applies to: the national ones or the international ones.
    /// </summary>
    public enum Scenes
    {
        /// <summary>National tables.</summary>
        National = 0,

        /// <summary>International tables.</summary>
        International = 1,
    }
}
