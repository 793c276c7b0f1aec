namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// What the running product is
    /// </summary>
    public interface IAppProductService
    {
        /// <summary>
        /// The code of the product, as it is known in the license subsystem
        /// </summary>
        string ProductCode { get; }
    }
}
