using WelmeLio.Core.Architecture.Interface;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Relation;

namespace Linker.Engine.Exchange.Export.Source
{
  /// <summary>
  /// Base class for an internal source of data.
  /// </summary>
  public abstract class InternalSource
  {
    #region private fields ...

    /// <summary>
    /// Storage is shared by the derived sources; this class does not dispose it.
    /// </summary>
    private readonly IWebLynxStorage _linkerStorage;

    private ILinkStorage _linkEditStorage;

    #endregion

    // ------------------------------------------------
    protected InternalSource(IWebLynxStorage linkerStorage)
    {
      _linkerStorage = linkerStorage;
    }

    #region public properties...
    // ------------------------------------------------
    /// <summary>
    /// Linker Storage.
    /// </summary>
    protected internal IWebLynxStorage LinkerStorage
    {
      get { return _linkerStorage; }
    }

    // ------------------------------------------------
    /// <summary>
    /// Get the function to return a link.
    /// </summary>
    protected ILinkStorage EditLinkStorage
    {
      get
      {
        // The edit storage is looked up on first use and cached for the life of this source.
        if (_linkEditStorage == null)
        {
          _linkEditStorage = _linkerStorage.LinkEditStorage;
        }

        return _linkEditStorage;
      }
    }
    #endregion

    // ------------------------------------------------
    /// <summary>
    /// Export the source to the target(s).
    /// </summary>
    /// <param name="monitor">Monitor to check when it should bailout.</param>
    /// <param name="aExternalTargets">The target we are exporting to.</param>
    public abstract void Export(IMonitor monitor, params InternalTarget[] aExternalTargets);

    // ------------------------------------------------
    /// <summary>
    /// Delete the source that was exported (cut operation).
    /// </summary>
    public abstract void DeleteSource();
  }
}
