// Stand-in for Firebase Remote Config's value: a stored string read as the type asked for;
// a key with no value reads as "", false and 0.
using System.Globalization;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        private readonly string value;

        public ConfigValue(string value)
        {
            this.value = value;
        }

        public string StringValue
        {
            get { return value ?? ""; }
        }

        public bool BooleanValue
        {
            get
            {
                string s = StringValue.Trim().ToLowerInvariant();
                return s == "true" || s == "1";
            }
        }

        public long LongValue
        {
            get
            {
                long.TryParse(StringValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long l);
                return l;
            }
        }
    }
}
