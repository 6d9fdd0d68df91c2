/*
 * Asynchronous key-value cookie access, with an optional lifetime in days and a default for reads.
 */
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    public interface ICookie
    {
        Task SetValue(string key, string value, int? days = null);

        Task<string> GetValue(string key, string def = "");
    }
}
