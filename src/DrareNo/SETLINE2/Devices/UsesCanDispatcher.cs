namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Interface for device that wants to use a CanDispatcher
    /// Generally for CAN-bus called drivers
    /// </summary>
    public interface UsesCanDispatcher
    {
        /// <summary>
        /// CanDispatcher to register
        /// </summary>
        CanDispatcher Connection
        {
            // Both accessors are required, so the dispatcher can be assigned after construction.
            get;
            set;
        }
    }
}
