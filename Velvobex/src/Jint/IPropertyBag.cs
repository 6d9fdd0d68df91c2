/*
 * Name-keyed store of property descriptors with put, delete, get, try-get, a count and a values
 * view, enumerable as name–descriptor pairs. It also exposes a SyncRoot object for locking.
 */
using System.Collections.Generic;
using Jint.Debugger;
using Jint.Native;

namespace Jint;

public interface IPropertyBag : IEnumerable<KeyValuePair<string, Descriptor>>
{
    Descriptor Put(string name, Descriptor descriptor);
    void Delete(string name);
    Descriptor Get(string name);
    bool TryGet(string name, out Descriptor descriptor);
    object SyncRoot { get; }
    int Count { get; }
    IEnumerable<Descriptor> Values { get; }

}
