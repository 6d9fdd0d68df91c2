/*
 * Gives an expression a settable list of generic argument expressions.
 */
using System.Collections.Generic;

namespace Jint.Expressions;

public interface IGenericExpression
{
    List<Expression> Generics { get; set; }
}
