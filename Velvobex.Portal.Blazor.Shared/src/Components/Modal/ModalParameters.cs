/*
 * Stores named values for a modal in a string-keyed dictionary, filled by chained Add calls or
 * wholesale from an object's properties, and read back by casting to the requested type.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    /// <summary>
    /// Object that can be used to pass data to a modal on initialization or parameter set.
    /// </summary>
    public class ModalParameters
    {
        internal Dictionary<string, object> _parameters;

        public ModalParameters()
        {
            _parameters = new Dictionary<string, object>();
        }

        public ModalParameters Add(string parameterName, object value)
        {
            // Assigning through the indexer overwrites a duplicate name, so the last value added
            // wins.
            _parameters[parameterName] = value;
            return this;
        }

        public T Get<T>(string parameterName)
        {
            if (_parameters.TryGetValue(parameterName, out object value))
            {
                return (T)value;
            }

            throw new KeyNotFoundException($"{parameterName} does not exist in modal parameters");
        }

        /// <summary>
        /// A missing name gives default(T), such as null or 0, but a stored value of another type
        /// still throws on the cast.
        /// </summary>
        public T TryGet<T>(string parameterName)
        {
            if (_parameters.TryGetValue(parameterName, out object value))
            {
                return (T)value;
            }

            return default(T);
        }

        public void FromInstance(object instance)
        {
            // Replaces the whole dictionary, so values added before are discarded.
            _parameters = instance.ToObjectDictionary();
        }
    }
}
