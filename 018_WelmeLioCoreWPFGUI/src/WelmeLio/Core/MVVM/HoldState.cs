namespace WelmeLio.Core.MVVM
{
  /// <summary>
  /// Holds back change events during a batch of changes, so one event goes out at the end. Holds
  /// nest: only the outermost release reports.
  /// </summary>
  public class HoldState
  {
    #region Data Members
    private int _intHolds = 0;
    private bool _bEventHeld = false;
    #endregion

    #region Properties
    /// <summary>
    /// Whether events are held.
    /// </summary>
    public bool IsHeld => _intHolds > 0;
    #endregion

    #region Public Functions
    /// <summary>
    /// Starts holding events.
    /// </summary>
    public void Hold()
    {
      _intHolds++;
    }

    /// <summary>
    /// True when an event may go out now; while held, false, and the event is remembered.
    /// </summary>
    public bool EventTest()
    {
      if (_intHolds == 0)
        return true;

      _bEventHeld = true;
      return false;
    }

    /// <summary>
    /// Ends a hold; true when it was the outermost and an event was held back, which the caller
    /// then sends once.
    /// </summary>
    public bool Release()
    {
      if (_intHolds == 0)
        return false;

      _intHolds--;
      if (_intHolds > 0 || !_bEventHeld)
        return false;

      _bEventHeld = false;
      return true;
    }
    #endregion
  }
}
