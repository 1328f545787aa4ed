namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// Asks for the custom tag trees reports can be labelled with.
    /// </summary>
    public class GetCustomTagTreesRequest : ClientRequestMessage
    {
    }
}
