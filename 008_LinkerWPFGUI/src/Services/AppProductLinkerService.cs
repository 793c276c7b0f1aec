/*
 * Supplies fixed product settings to the application boot layer: Manage startup mode, portable use
 * allowed, a product code, and a comma-separated list of required license roles.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Services;


namespace Linker.WPFGUI.Services
{
	public class AppProductLinkerService : AppProductService
	{
		public override StartupType StartupMode
		{
			get { return StartupType.Manage; }
		}

		public override bool AllowPortable
		{
			get { return true; }
		}

		public override string ProductCode
		{
			get { return "LINKR"; }
		}

		public override string LicenseRolesRequired
		{
			get { return "PRO_FULL,LITE"; }
		}

		public override string GetAboutText()
		{
			// The about text is WPF inline markup (Span, Hyperlink, LineBreak). Tokens in the
			// <%...%> form, such as ProductName and CompanyURL, are left as they are in the
			// returned string.
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

			strBuilder.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
			strBuilder.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>. Feel free to use it as you wish; we hope that it will be useful to you.");
			strBuilder.Append("<LineBreak/><LineBreak/>");
			strBuilder.Append("<Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=\"<%FeedbackURL%>\">website</Hyperlink>, or clicking the feedback link.");
			strBuilder.Append("<LineBreak/><LineBreak/>");
			strBuilder.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
			strBuilder.Append("</Span>");

			return strBuilder.ToString();
		}
	}
}
