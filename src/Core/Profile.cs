using System;
using System.Collections.Generic;
using System.Globalization;

namespace Numerograph.Core
{
    /// <summary>The message the user sees when input is missing or unusable.</summary>
    public class NeedInput : Exception
    {
        public NeedInput(string message) : base(message) { }
    }

    /// <summary>What the user typed, by field key.</summary>
    public class Profile
    {
        private static readonly string[] DateFormats = { "d.M.yyyy", "d.M.yyyy H:mm" };
        private readonly Dictionary<string, string> values;

        public Profile(IDictionary<string, string> values)
        {
            this.values = new Dictionary<string, string>(values);
        }

        public string Text(string key)
        {
            return values.TryGetValue(key, out var v) && v != null ? v.Trim() : "";
        }

        public DateTime? Date(string key)
        {
            return DateTime.TryParseExact(Text(key), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? d : null;
        }

        public string NeedText(Field f)
        {
            string s = Text(f.Key);
            if (s.Length == 0) throw new NeedInput("Заполните поле «" + f.Label + "».");
            return s;
        }

        public DateTime NeedDate(Field f)
        {
            if (Text(f.Key).Length == 0) throw new NeedInput("Заполните поле «" + f.Label + "».");
            return Date(f.Key) ?? throw new NeedInput("В поле «" + f.Label + "» нужна дата вида 10.07.1856.");
        }

        /// <summary>Male unless the sex field starts with «ж» (or «f»).</summary>
        public bool Male
        {
            get
            {
                string s = Text(Field.Sex.Key).ToLowerInvariant();
                return !(s.StartsWith("ж") || s.StartsWith("f"));
            }
        }

        /// <summary>The date of the reckoning; today when the field is empty.</summary>
        public DateTime TargetDate()
        {
            return Text(Field.Target.Key).Length == 0 ? DateTime.Today : NeedDate(Field.Target);
        }
    }
}
