/*
 * Collects export text in memory; Result stays empty until Close copies the written text into it.
 */
namespace Linker.Engine.Exchange.Export.Storage
{
    using System.IO;

    public class LinkStorageTextString : LinkStorageText
    {

#region publics
        public string Result { get { return _strData; } }

        protected internal override void Close()
        {
            if (null != _swOutput)
            {
                _swOutput.Flush();
                // Each Close replaces Result, and a later Output read starts a fresh, empty
                // writer.
                _strData = _swOutput.ToString();
                _swOutput.Close();
                _swOutput = null;
            }
        }

        protected internal override TextWriter Output
        {
            get
            {
                if (null == _swOutput)
                {
                    _swOutput = new StringWriter();
                }

                return _swOutput;
            }
        }
#endregion

#region privates
        private string _strData = string.Empty;
        private StringWriter _swOutput;
#endregion

    }
}
