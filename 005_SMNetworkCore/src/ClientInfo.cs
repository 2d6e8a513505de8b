namespace SM_NetworkCore
{
    /// <summary>
    /// The peer a command came from or goes to.
    /// </summary>
    public class ClientInfo
    {
        public int ID { get; set; }

        public ClientInfo(int id)
        {
            ID = id;
        }
    }
}
