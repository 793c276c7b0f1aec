/*
 * Declares a factory that creates separate binary and REST getters and writers.
 */
namespace WelmeLio.Core.REST.Client.Interface
{
    public interface IRemoteClientFactory
    {
        IBinaryGetter CreateBinaryGetter();
        IBinaryWriter CreateBinaryWriter();
        IRestGetter CreateRESTGetter();
        IRestWriter CreateRESTWriter();
    }
}
