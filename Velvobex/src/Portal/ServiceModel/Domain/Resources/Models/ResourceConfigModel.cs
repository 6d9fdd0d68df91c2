/*
 * Holds a resource's display settings. Icon may hold a decimal code point: IsIcoMoon reports
 * whether it parses as an integer, and GetUnicodeIcon turns it into text.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Models
{
    public class ResourceConfigModel
    {
        public bool Hidden { get; set; }
        public string Icon { get; set; }
        public bool IsIcoMoon
        {
            get
            {
                int iconInt;
                return int.TryParse(Icon, out iconInt);
            }
        }
        /// <summary>
        /// Returns null when Icon is not numeric or is not a valid code point, for example "59648"
        /// gives the single character U+E900.
        /// </summary>
        public string GetUnicodeIcon()
        {
            try
            {
                return char.ConvertFromUtf32(int.Parse(Icon));
            }
            catch
            {
                return null;
            }
        }
    }
}
