/*
 * Owns a RemoteClient built from an endpoint and a token, and exposes bucket, active-sync and
 * passive-sync repositories that all reach the network through its GetClient. Each repository is
 * created on first access and reused after that. Each one keeps a reference to this client, so all
 * three share one remote client. After Dispose sets that client to null, later repository calls
 * get null from GetClient.
 */
using System;
using Linker.Online.Model.Authentication;
using Linker.Online.Repository;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;

namespace Linker.Online.Service
{
  public class WebLynxSecureClient : IDisposable
  {
    private RemoteClient _remoteClient;
    private BucketRepository _bucketRepository;
    private SynchronisationRepositoryActive _syncRepositoryActive;
    private SynchronisationRepositoryPassive _syncRepositoryPassive;

    #region Init

    public WebLynxSecureClient(string authenticationEndPoint, string token)
    {
      _remoteClient = new RemoteClient(authenticationEndPoint, token);
    }

    public void Dispose()
    {
      if (_remoteClient != null)
      {
        _remoteClient.Dispose();
        _remoteClient = null;
      }
    }

    #endregion

    public BucketRepository Buckets => _bucketRepository ?? (_bucketRepository = new BucketRepository(this));
    public SynchronisationRepositoryActive SynchronisationActive => _syncRepositoryActive ?? (_syncRepositoryActive = new SynchronisationRepositoryActive(this));
    public SynchronisationRepositoryPassive SynchronisationPassive => _syncRepositoryPassive ?? (_syncRepositoryPassive = new SynchronisationRepositoryPassive(this));

    /// <summary>
    /// Internal, so only this assembly's repositories can reach the authenticated remote client.
    /// </summary>
    internal IRemoteClient GetClient()
    {
      return _remoteClient;
    }

    /// <summary>
    /// Static shorthand for the constructor that adds no checks of its own.
    /// </summary>
    public static WebLynxSecureClient Open(string authenticationEndPoint, string token)
    {
      return new WebLynxSecureClient(authenticationEndPoint, token);
    }
  }
}
