/*
 * Kinds of binary operator, with Unknown last. Values are implicit and count from 0 in declaration
 * order, so And is 0 and Unknown is 24. Inserting a member shifts the number of every member after
 * it.
 */
using Jint.Native;

namespace Jint.Expressions
{
    public enum BinaryExpressionType
    {
        And, // &&
        Or, // ||
        NotEqual, // !=
        LesserOrEqual, // <=
        GreaterOrEqual, // >=
        Lesser, // <
        Greater, // >
        Equal, // ==
        Minus, // -
        Plus, // +
        Modulo, // %
        Div, // /
        Times, // *
        Pow, // **
        BitwiseAnd, // &
        BitwiseOr, // |
        BitwiseXOr, // ^
        Same, // ===
        NotSame, // !==
        LeftShift, // <<
        RightShift, // >>
        UnsignedRightShift, // >>>
        InstanceOf, // instanceof
        In, // in
        Unknown
    }

}
