/*
 * Declares a contract for objects that hand out one held value, untyped.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using Newtonsoft.Json;


namespace Velvobex.Portable.Serialization
{
    public interface IBoisHoldValue
    {
        object GetValue();
    }
}
