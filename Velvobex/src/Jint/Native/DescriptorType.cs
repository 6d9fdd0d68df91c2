/*
 * Internal tags for descriptors: Value, Accessor or Clr.
 */
namespace Jint.Native;

internal enum DescriptorType{
    Value,
    Accessor,
    Clr
}
