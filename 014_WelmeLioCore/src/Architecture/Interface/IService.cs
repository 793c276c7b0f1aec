namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Marker of an application service that can be registered with and located through the
    /// zone's service locator.
    /// </summary>
    public interface IService
    {
    }
}
