/*
 * Exposes the link-check options as bindable properties that read and write an option cache, under
 * keys prefixed by an optional root path. Each getter passes a default value: true for the flags,
 * Always for the periods, 9:00 for the starts, 5:00 for the ends and 15 for the lapse. Setters
 * raise notifications only when SetValue reports a change, and they also notify the derived Enable
 * flags. The start and end setters move the opposite bound so that end never precedes start.
 */
using Linker.Engine.AsyncOperation.OnlineCheck.Constant;
using Linker.WPFGUI.Interfaces.Settings;
using System;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModelShared
{
    public class PanelBackgroundChecksModel : OptionPanelBase
    {
        /// <summary>
        /// Key prefix applied by MakePath. It lets several panels share one cache without their
        /// keys colliding.
        /// </summary>
        private string _rootPath;

        public PanelBackgroundChecksModel(IOptionCache optionCache, string rootPath)
            : base(optionCache)
        {
            _rootPath = rootPath;
        }

        #region Public Properties

        public bool CheckNewLinks
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/NewEnabled"), true); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/NewEnabled"), value))
                {
                    RaisePropertyChanged("CheckNewLinks");
                    RaisePropertyChanged("EnableNew");
                    RaisePropertyChanged("EnableNewPeriod");
                }
            }
        }

        public CheckPeriod CheckPeriodNew
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/NewPeriod"), CheckPeriod.Always); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/NewPeriod"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableNewPeriod");
                }
            }
        }

        public TimeSpan CheckNewStart
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/NewStart"), new TimeSpan(9, 0, 0)); }
            set
            {
                // Clamping runs only when the stored value changed. For example, with end at 9:30,
                // setting start to 10:00 sets end to 10:00. The end setter then finds end not less
                // than start and stops, so the mutual assignment ends after one step.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewStart"), value))
                {
                    // Ensure end is >= start
                    if (CheckNewStart > CheckNewEnd)
                        CheckNewEnd = CheckNewStart;

                    RaisePropertyChanged("CheckNewStart");
                }
            }
        }

        public TimeSpan CheckNewEnd
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/NewEnd"), new TimeSpan(5, 0, 0)); }
            set
            {
                // Mirror of the start setter. For example, with start at 9:00, setting end to 8:00
                // pulls start down to 8:00.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewEnd"), value))
                {
                    // Ensure end is >= start
                    if (CheckNewEnd < CheckNewStart)
                        CheckNewStart = CheckNewEnd;

                    RaisePropertyChanged("CheckNewEnd");
                }
            }
        }

        public bool CheckExistingLinks
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/BackgroundEnabled"), true); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundEnabled"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableExisting");
                    RaisePropertyChanged("EnableExistingPeriod");
                }
            }
        }

        public int CheckExistingLapse
        {
            // The value is stored as given, and 15 is used when the key is absent.
            get { return OptionCache.GetValue(MakePath("LinkCheck/BackgroundLapse"), 15); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundLapse"), value))
                {
                    RaisePropertyChanged("CheckExistingLapse");
                }
            }
        }

        public CheckPeriod CheckPeriodExisting
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/BackgroundPeriod"), CheckPeriod.Always); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundPeriod"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableExistingPeriod");
                }
            }
        }

        public TimeSpan CheckExistingStart
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/BackgroundStart"), new TimeSpan(9, 0, 0)); }
            set
            {
                // Same clamping as the new-link window, but applied to the background start and
                // end keys.
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundStart"), value))
                {
                    // Ensure end is >= start
                    if (CheckExistingStart > CheckExistingEnd)
                        CheckExistingEnd = CheckExistingStart;

                    RaisePropertyChanged("CheckExistingStart");
                }
            }
        }

        public TimeSpan CheckExistingEnd
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/BackgroundEnd"), new TimeSpan(5, 0, 0)); }
            set
            {
                // An end earlier than the start pulls the start down to the end value.
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundEnd"), value))
                {
                    // Ensure end is >= start
                    if (CheckExistingEnd < CheckExistingStart)
                        CheckExistingStart = CheckExistingEnd;

                    RaisePropertyChanged("CheckExistingEnd");
                }
            }
        }

        public bool DownloadIcons
        {
            get { return OptionCache.GetValue(MakePath("LinkCheck/IconDownload"), true); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/IconDownload"), value))
                {
                    RaisePropertyChanged("DownloadIcons");
                }
            }
        }

        /// <summary>
        /// These flags are computed and never stored. A period flag is true only when its checks
        /// are enabled and the period is BetweenTimes, so both the enable setter and the period
        /// setter notify it.
        /// </summary>
        public bool EnableNew { get { return CheckNewLinks; } }
        public bool EnableNewPeriod { get { return CheckNewLinks && (CheckPeriodNew == CheckPeriod.BetweenTimes); } }
        public bool EnableExisting { get { return CheckExistingLinks; } }
        public bool EnableExistingPeriod { get { return CheckExistingLinks && (CheckPeriodExisting == CheckPeriod.BetweenTimes); } }

        #endregion

        /// <summary>
        /// Example: a root "Panel" with "LinkCheck/NewEnabled" gives "Panel/LinkCheck/NewEnabled".
        /// A null or empty root leaves the key unchanged.
        /// </summary>
        private string MakePath(string path)
        {
            if (!String.IsNullOrEmpty(_rootPath))
                return _rootPath + "/" + path;

            return path;
        }

    }
}
