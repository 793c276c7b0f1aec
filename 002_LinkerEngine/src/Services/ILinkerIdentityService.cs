/*
 * Identity service contract that exposes the identity state, the user name, a settable token set,
 * the identity context and the identity token string.
 */
using Linker.Engine.Constant;
using Linker.Online.Model.Authentication;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Identity.Client.Interface;

namespace Linker.Engine.Services
{
	public interface ILinkerIdentityService : IService
	{
		IdentityState State { get; }
		string UserName { get; }
		TokenSet Token { get; set; }
		IIdentityContext Identity { get; }
		string IdentityToken { get; }
	}
}
