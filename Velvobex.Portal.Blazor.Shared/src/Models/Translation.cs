/*
 * Holds a text entry as a key and a display value, converts implicitly to and from strings, and
 * carries a flag marking whether it is being edited.
 */
namespace Velvobex.Portal.Blazor.Shared.Models
{
    public class Translation
    {
        internal readonly string _key;
        internal readonly string _value;

        public string Key => _key;

        public string Value => _value;

        public bool Editing { get; set; }

        public Translation(string value)
        {
            // The key is the value with spaces removed, so "Save Changes" gets key "SaveChanges".
            _key = value.Replace(" ", "");
            _value = value;
        }

        public Translation(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public static implicit operator string(Translation d) => d.Value;
        public static implicit operator Translation(string b) 
        {
            // "Ok|Accept" gives key "Ok" and value "Accept"; text after a second bar is dropped.
            var parts = b.Split('|');
            if (parts.Length == 1)
                return new Translation(parts[0]);

            return new Translation(parts[0], parts[1]);
        }
        /// <summary>
        /// A null value prints as an empty string.
        /// </summary>
        public override string ToString() => Value ?? "";
    }
}
