namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// Facilities the application offers its parts
    /// </summary>
    public interface IAppFacilitiesService
    {
    }
}
