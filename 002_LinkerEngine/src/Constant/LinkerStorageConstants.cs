/*
 * Compile-time constants grouped in plain classes: a link-count ceiling, three user path names and
 * five link tag words.
 */
using System;

namespace Linker.Engine.Constant
{

  public class LiteLimits
  {
    /// <summary>
    /// LinkerDocument compares the first total link count it receives against this value to set
    /// LargeStart.
    /// </summary>
    public const Int32 MAX_LITE_LINKS = 500;
  }


  public class UserPaths
  {
    public const String LandingZone = "Landing Zone";
    public const String BrowserLinks = "Browser Links";
    public const String AutoFiler = "Auto Filer";
  }


  public class KnownLinkTags
  {
    public const String Link_RSS = "rss";
    public const String Link_icon = "icon";
    public const String Link_Index = "index";
    public const String Link_Original = "original";
    public const String Link_Pingback = "pingback";

  }
}
