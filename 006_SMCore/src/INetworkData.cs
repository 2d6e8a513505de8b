namespace SM_Core
{
    /// <summary>
    /// Marks a description that a DescContainer registers.
    /// </summary>
    public interface INetworkData
    {
    }
}
