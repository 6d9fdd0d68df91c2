/*
 * Token channel numbers: 0 for the default channel and 99 for hidden.
 */
namespace Antlr.Runtime
{
	public static class TokenChannels
	{
		public const int Default = 0;
		public const int Hidden = 99;
	}
}
