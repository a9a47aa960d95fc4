/*
 * Declares the shared input fields as static instances. Each system lists the ones it needs, and a
 * field's Key indexes the typed values, so two systems that use the same Field read the same text.
 */
namespace Numerograph.Core
{
    /// <summary>An input box of a system: the key its value is kept under, its label, an example and a hint.</summary>
    public class Field
    {
        public static readonly Field Name = new Field("name", "Имя", "Никола Тесла", "полное имя, как в документах");
        public static readonly Field Latin = new Field("latin", "Имя латиницей", "Nikola Tesla", "как в паспорте; можно оставить пустым");
        public static readonly Field Date = new Field("date", "Дата рождения", "10.07.1856", "дд.мм.гггг, можно с часом: 10.07.1856 00:00") { Width = 160 };
        public static readonly Field Name2 = new Field("name2", "Имя второго", "Марк Твен", "полное имя второго человека");
        public static readonly Field Latin2 = new Field("latin2", "Имя второго латиницей", "Mark Twain", "можно оставить пустым");
        public static readonly Field Date2 = new Field("date2", "Дата рождения второго", "30.11.1835", "дд.мм.гггг") { Width = 160 };
        /// <summary>
        /// Profile.Male reads only the first letter of this field: «ж» or «f» means female, and
        /// anything else, empty included, means male.
        /// </summary>
        public static readonly Field Sex = new Field("sex", "Пол", "м", "м или ж") { Width = 60 };
        public static readonly Field Target = new Field("target", "Дата расчёта", "10.07.1900", "пусто — сегодня") { Width = 160 };

        public Field(string key, string label, string example, string hint)
        {
            Key = key;
            Label = label;
            Example = example;
            Hint = hint;
        }

        public string Key { get; }
        public string Label { get; }
        public string Example { get; }
        public string Hint { get; }
        /// <summary>
        /// Pixel width of the field's text box in the window; the date and sex fields set smaller
        /// widths.
        /// </summary>
        public double Width { get; set; } = 220;
    }
}
