/*
 * Holds a regex pattern of word characters, digits and whitespace for validating string input.
 */
namespace Velvobex.Portal.ServiceModel.Utility;

public static class StringLiteralValidator
{
    public const string AllowedCharactersRegexString = @"[\w\d\s]*$";
}
