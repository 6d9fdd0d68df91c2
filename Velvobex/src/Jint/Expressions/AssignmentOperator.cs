/*
 * Kinds of assignment: plain Assign plus compound forms for arithmetic, shift and bitwise
 * operators.
 */
namespace Jint.Expressions;

public enum AssignmentOperator
{
	Assign,
	Multiply,
	Divide,
	Modulo,
	Add,
	Substract,
	ShiftLeft,
	ShiftRight,
    UnsignedRightShift,
	And,
	Or,
	XOr
}
