// Status of the server's maintenance (MaintainModel's MaintainInfo.m_status: 1 announced, 2 under maintenance, 3 an update
// that must be made, 4 an update advised): requests stop while it is under maintenance; with a forced update only
// "update" and "getdata" go out.
public enum ConfEnumStatus
{
    /// <summary>
    /// Under this status NetProtocol.AsyncRequest returns 0 without sending, and SyncRequest ends
    /// before doing anything.
    /// </summary>
    MAINTAIN_IN_PROGRESS = 2,
    /// <summary>
    /// SyncRequest makes no exception for update or getdata here and sends nothing at all.
    /// </summary>
    MAINTAIN_ARILED_PROGRESS = 3,
}
