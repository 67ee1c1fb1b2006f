/*
 * Dispatches a call by method identifier and API name, passing untyped arguments.
 */
namespace Helpshift
{
    public interface IWorkerMethodDispatcher
    {
        void resolveAndCallApi(string methodIdentifier, string api, object[] args);
    }
}
