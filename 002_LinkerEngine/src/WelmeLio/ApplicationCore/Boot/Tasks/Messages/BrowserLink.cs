/*
 * Data holder with three settable strings, source, location and text, and no behaviour.
 */
namespace WelmeLio.ApplicationCore.Boot.Tasks.Messages
{
   public class BrowserLink
   {
      #region Property Definitions...

      public string source { get; set; }
      public string location { get; set; }
      public string text { get; set; }

      #endregion Property Definitions...
   }
}
