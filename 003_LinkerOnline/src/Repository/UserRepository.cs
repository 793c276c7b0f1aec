/*
 * Wraps the shared user endpoints that run without a token: register, log in, refresh, request a
 * password reset and confirm it. It sits on the open client, whose remote client is built from an
 * endpoint alone. Like the other repositories, it creates and disposes one helper per call. Login
 * and Refresh return a TokenSet; the other calls return nothing.
 */
using System.Threading.Tasks;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.User;
using Linker.Online.Service;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;
using WelmeLio.Core.WEB.Common;

namespace Linker.Online.Repository
{
  public class UserRepository
  {
    private readonly WebLynxOpenClient _onlineClient;
    private const string _areaBase = "api/v1/Shared/User";

    /// <summary>
    /// Internal, so callers outside the assembly reach it through WebLynxOpenClient.User.
    /// </summary>
    internal UserRepository(WebLynxOpenClient onlineClient)
    {
      _onlineClient = onlineClient;
    }

    public async Task Register(LynxUserIdentification identification)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PostAsync($"{_areaBase}/Register", identification);
      }
    }

    public async Task<TokenSet> Login(LynxUserIdentification identification)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        return await restWriter.PostRequestAsync<TokenSet>($"{_areaBase}/Login", identification);
      }
    }

    public async Task<TokenSet> Refresh(string token)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        // The token is concatenated onto the path as is, without the URL encoding ResetPassword
        // applies to its argument.
        return await restGetter.GetResponseAsync<TokenSet>($"{_areaBase}/Refresh/" + token);
      }
    }

    public async Task ResetPassword(string emailAddress)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        // The e-mail address is URL-encoded into the path, and the PUT is given no body argument.
        await restWriter.PutAsync($"{_areaBase}/ResetRequest/{URLHelper.UrlEncode(emailAddress)}");
      }
    }

    public async Task ConfirmReset(string token, LynxUserUpdate userUpdate)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        // The token is appended to the path unencoded, and the LynxUserUpdate travels as the PUT
        // body.
        await restWriter.PutAsync($"{_areaBase}/Reset/" + token, userUpdate);
      }
    }
  }
}
