using System;
using WelmeLio.Core.Extensions;
using Linker.Engine.AsyncOperation.OnlineCheck.Constant;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    /// <summary>
    /// Daily time window in which online checks may run.
    /// </summary>
    public class CheckWindow
    {
        #region Fields

        /// <summary>
        /// Immutable, so Equals and GetHashCode stay stable for the lifetime of the instance.
        /// </summary>
        private readonly CheckPeriod _checkPeriod;
        private readonly TimeSpan _checkStart;
        private readonly TimeSpan _checkEnd;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The default window allows checks at any time.
        /// </summary>
        public CheckWindow()
        {
            _checkPeriod = CheckPeriod.Always;
            _checkStart = TimeSpan.Zero;
            _checkEnd = TimeSpan.Zero;
        }

        /// <summary>
        /// An end before the start is raised to the start, giving an empty window; a window that
        /// crosses midnight cannot be expressed.
        /// </summary>
        public CheckWindow(CheckPeriod checkPeriod, TimeSpan checkStart, TimeSpan checkEnd)
        {
            _checkPeriod = checkPeriod;
            _checkStart = checkStart;
            _checkEnd = checkEnd;

            if (_checkEnd < _checkStart)
            {
                _checkEnd = _checkStart;
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the Check period.
        /// </summary>
        /// <returns>Check period</returns>
        public CheckPeriod CheckPeriod
        {
            get { return _checkPeriod; }
        }
        /// <summary>
        /// Gets the Check period starting time.
        /// </summary>
        /// <returns>Check period starting time.</returns>
        public TimeSpan CheckStart
        {
            get { return _checkStart; }
        }
        /// <summary>
        /// Gets the Check period ending time.
        /// </summary>
        /// <returns>Check period ending time.</returns>
        public TimeSpan CheckEnd
        {
            get { return _checkEnd; }
        }
        #endregion Public Properties

        #region API

        #region Test methods

        /// <summary>
        /// Gets if the current time is in the window.
        /// </summary>
        /// <returns>True if a check may run now.</returns>
        public bool InWindow()
        {
            if (_checkPeriod == CheckPeriod.Always)
            {
                return true;
            }

            var testTime = DateTime.Now.TimeOfDay;
            // Equal start and end form an empty window, so checks are never allowed outside Always
            // mode.
            if (_checkStart == _checkEnd)
            {
                return false;
            }
            // Both bounds are inclusive, e.g. with 09:00 to 17:00 a check at exactly 17:00 is
            // still allowed.
            return testTime >= _checkStart && testTime <= _checkEnd;
        }

        /// <summary>
        /// Gets the time until the window next starts.
        /// </summary>
        /// <returns>Waiting time until the next start.</returns>
        public TimeSpan TimeToNextStart()
        {
            // MaxValue signals there is no start to wait for, either because checks always run or
            // because the window is empty.
            if (_checkPeriod == CheckPeriod.Always)
            {
                return TimeSpan.MaxValue;
            }

            if (_checkStart == _checkEnd)
            {
                return TimeSpan.MaxValue;
            }

            // Inside or after the window the next start is tomorrow, e.g. at 10:00 with a start of
            // 09:00 this gives -1h + 24h = 23h.
            var testTime = DateTime.Now.TimeOfDay;
            //Now          | ****---------|
            //Next Start   | ---x****     |

            if (testTime < _checkStart)
            {
                //Now          | *--x-------|
                //Next Start   | ---x********

                //Return the time from now until the next start
                return _checkStart - testTime;
            }

            //Now          | -----x*******|
            //Next Start   | --------------
            //Return the time from now until the next start
            return (_checkStart - testTime) + TimeSpan.FromDays(1);
        }

        #endregion Test methods   

        #endregion API
 
        #region Equality

        /// <summary>
        /// Whether this instance equals another object it deems compatible
        /// </summary>
        /// <param name="other">The object to test</param>
        /// <returns>Whether in fact in equals</returns>
        public override bool Equals(object other)
        {
            // A non-CheckWindow becomes null, which the typed overload treats as not equal.
            return Equals(other as CheckWindow);
        }

        /// <summary>  
        ///	Determines whether two CheckWindow instances are equal.  
        /// </summary>  
        /// <param name="other">The CheckWindow to compare with the current CheckWindow.</param>  
        /// <returns>true if the value of the value parameter is the same as this instance; otherwise, false.</returns>  
        public virtual bool Equals(CheckWindow other)
        {
            // The null case:  
            if (other == null)
            {
                return false;
            }
            // The ReferenceEquals case:   
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The value case:  
            return (_checkPeriod == other._checkPeriod) && (_checkStart == other._checkStart) && (_checkEnd == other._checkEnd);
        }

        /// <summary>
        /// Gets the hash code for this instance
        /// </summary> 
        /// <returns>A hash code for the current CheckWindow</returns>        
        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, keeping equal windows on equal
            // hashes.
            return 17.Hash(_checkPeriod).Hash(_checkStart).Hash(_checkEnd);
        }

        #endregion Equality
    }
}
