namespace Velvobex.Portal
{
    public static class StringExtensions
    {
        /// <summary>The Guid the text holds, or Guid.Empty when it holds none.</summary>
        public static Guid AsGuid(this string value) => Guid.TryParse(value, out var guid) ? guid : Guid.Empty;

        /// <summary>The Guid the text holds, or null when it holds none.</summary>
        public static Guid? AsNullableGuid(this string value) => Guid.TryParse(value, out var guid) ? guid : null;
    }
}
