/*
 * Indexer contract whose get and set take the target and the index values.
 */
using Jint.Marshal;

namespace Jint.Native;

public interface INativeIndexer
{
    JsInstance get(JsInstance that, JsInstance index);
    void set(JsInstance that, JsInstance index, JsInstance value);
}
