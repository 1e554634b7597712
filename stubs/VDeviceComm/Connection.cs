// Stand-in for the device maker's library VDeviceComm, which can't be had here: only the members
// that the program calls.
namespace VDeviceComm
{
    public static class EventDefinitions
    {
        /// <summary>
        /// Bytes that came from the device; nCnt is the length of pData.
        /// </summary>
        public delegate void OnReceive(byte[] pData, int nCnt);
    }

    /// <summary>
    /// One slot (channel) of a connection: lines go to the device, its answers come as events.
    /// </summary>
    public interface IConnection
    {
        void Send(string data);
        event EventDefinitions.OnReceive OnReceiveEvent;
    }

    public abstract class Connection
    {
        public abstract bool IsOpen { get; }
        public abstract void Open();
        public abstract void Close();
        public abstract IConnection AddChildSlot(int slot);
    }
}
