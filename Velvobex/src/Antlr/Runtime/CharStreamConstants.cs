/*
 * Holds the integer a character stream reports for end of input, which is -1.
 */
namespace Antlr.Runtime
{
	public static class CharStreamConstants
	{
		public const int EndOfFile = -1;
	}
}
