// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
namespace NT
{
    /// <summary>
    /// Player event ids passed to SP_SDKEventCallBack.
    /// </summary>
    public enum SP_Event : uint
    {
        SP_EVT_STATUS_CONNECTING = 0x01000002,
        SP_EVT_STATUS_CONNECTION_FAILED = 0x01000003,
        SP_EVT_CLOSED = 0x01000004,
        SP_EVT_STATUS_STARTING_VIDEO = 0x01000010,
        SP_EVT_STATUS_STARTING_AUDIO = 0x01000011,
        SP_EVT_STATUS_BUFFERING_START = 0x01000081,
        SP_EVT_STATUS_BUFFERING_PERCENT = 0x01000082,
        SP_EVT_STATUS_BUFFERING_END = 0x01000083,
        SP_EVT_STAINFO_DOWNLOADSPEED = 0x01000091,
        SP_EVT_ERROR_STREAMNOTFOUND = 0x01000101,
        SP_EVT_ERROR_NETWORKFAILED = 0x01000102,
        SP_EVT_ERROR_CONNECTFAILED = 0x01000103
    }
}
