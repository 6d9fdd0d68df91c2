/*
 * Declares a callback for visiting TreeSet nodes and the four rotation kinds a tree rebalance can
 * need.
 */
namespace System.Collections.Generic
{
    internal delegate bool TreeWalkAction<T>(TreeSet<T>.Node node);

    internal enum TreeRotation
    {
        LeftRotation = 1,
        RightRotation = 2,
        RightLeftRotation = 3,
        LeftRightRotation = 4,
    }
}
