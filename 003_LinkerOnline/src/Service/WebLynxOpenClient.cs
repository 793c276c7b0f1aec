/*
 * Owns a RemoteClient built from an endpoint alone, with no token, and serves a lazily created
 * UserRepository for account calls. Dispose releases the remote client and sets it to null, so a
 * second Dispose does nothing and GetClient then returns null.
 */
using System;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.User;
using Linker.Online.Repository;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;

namespace Linker.Online.Service
{
  public class WebLynxOpenClient : IDisposable
  {
    private RemoteClient _remoteClient;
    private UserRepository _userRepository;

    public WebLynxOpenClient(string authenticationEndPoint)
    {
      _remoteClient = new RemoteClient(authenticationEndPoint);
    }

    public void Dispose()
    {
      if (_remoteClient != null)
      {
        _remoteClient.Dispose();
        _remoteClient = null;
      }
    }

    /// <summary>
    /// Created on first access and reused after that; it holds this client, not the remote client.
    /// </summary>
    public UserRepository User => _userRepository ?? (_userRepository = new UserRepository(this));

    internal IRemoteClient GetClient()
    {
      return _remoteClient;
    }

    /// <summary>
    /// Static shorthand for the constructor that adds no checks of its own.
    /// </summary>
    public static WebLynxOpenClient Open(string authenticationEndPoint)
    {
      return new WebLynxOpenClient(authenticationEndPoint);
    }
  }
}
