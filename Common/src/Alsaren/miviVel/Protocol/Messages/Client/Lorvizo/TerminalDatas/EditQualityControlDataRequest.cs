namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Changes an account's quality-control score of an exam data.
    /// </summary>
    public class EditQualityControlDataRequest : AddQualityControlDataRequest
    {
    }
}
