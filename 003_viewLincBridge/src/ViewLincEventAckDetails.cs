namespace viewLinc_Bridge
{
    /// <summary>
    /// The ack_details of a ViewLincEvent. Nothing reads a member of it.
    /// </summary>
    public class ViewLincEventAckDetails
    {
    }
}
