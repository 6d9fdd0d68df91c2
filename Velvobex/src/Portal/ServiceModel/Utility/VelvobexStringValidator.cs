namespace Velvobex.Portal.ServiceModel.Utility;

/// <summary>Patterns and messages the validators share.</summary>
public static class VelvobexStringValidator
{
    /// <summary>Letters, digits, spaces, hyphens and underscores only (the whole value).</summary>
    public const string AlphanumericNonPersonalNameRegex = @"^[\w\s\-]*$";

    public static class Messages
    {
        public const string PasswordsShouldMatch = "The password and confirmation password do not match.";

        /// <summary>Formatted with the name of the field.</summary>
        public const string OnlyAlphanumericCharsNonPersonalName = "The {0} may only contain letters, numbers, spaces, hyphens and underscores.";
    }
}
