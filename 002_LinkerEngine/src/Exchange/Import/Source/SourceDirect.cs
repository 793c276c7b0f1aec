/*
 * Supplies links from the clipboard: Process appends what InteractiveExchange.GetClipboardExchange
 * returns to the buffer target's links and ignores the monitor.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceDirect 
        : ISource
    {
        private readonly IBufferTarget _bufferTarget;

        public SourceDirect(IBufferTarget bufferTarget)
        {
            _bufferTarget = bufferTarget;
        }

        public void Process(IMonitor monitor)
        {
            _bufferTarget.Links.Add(InteractiveExchange.GetClipboardExchange());
        }
    }
}
