using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Facilities the application offers its parts
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService
    {
    }
}
