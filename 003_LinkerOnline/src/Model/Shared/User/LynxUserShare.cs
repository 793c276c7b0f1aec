/*
 * User share entry whose ID is its email, so changing Email also changes ID.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace Linker.Online.Model.Shared.User
{
    public class LynxUserShare : IIdenifiable<string>
    {
        public string Email { get; set; }
        public string ID { get => this.Email; }
        public bool AllowUpdate { get; set; }
    }
}
