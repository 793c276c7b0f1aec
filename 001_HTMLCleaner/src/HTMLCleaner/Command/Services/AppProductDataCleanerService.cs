using System.Text;
using WelmeLio.ApplicationCore.Boot.Services;

namespace HTMLCleaner.Command.Services;

/// <summary>
/// Information about product editions
/// </summary>
public class AppProductDataCleanerService : AppProductService
{
	/// <summary>
	/// How to start the application
	/// </summary>
	public override StartupType StartupMode => StartupType.Cli;

	/// <summary>
	/// The code of the product, as it is known in the license subsystem
	/// </summary>
	public override string ProductCode => "LINKR";

	/// <summary>
	/// Roles in the license subsystem in order of importance that are required
	/// to run the project
	/// </summary>
	public override string LicenseRolesRequired => "PRO_FULL";

	/// <summary>
	/// Get the main about text
	/// </summary>
	public override string GetAboutText()
	{
		// Nothing is appended, so the about text is always empty.
		StringBuilder sb = new();

		return sb.ToString();
	}
}
