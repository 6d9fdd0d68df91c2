/*
 * Kinds of unary operator: typeof, new, delete, void, not, negation, ~, and prefix and postfix
 * increments and decrements.
 */
using System;

namespace Jint.Expressions;

public enum UnaryExpressionType
{
    TypeOf, // typeof 
    New,
    Not,
    Negate,
    Positive,
    PrefixPlusPlus,
    PrefixMinusMinus,
    PostfixPlusPlus,
    PostfixMinusMinus,
    Delete,
    Void,
    Inv, // ~
    Unknown
}
