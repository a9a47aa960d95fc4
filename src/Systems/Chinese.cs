/*
 * Turns stroke counts of a Chinese name into heaven, human, earth, outer and total numbers, and a
 * digit string into matching digit combinations, then fills a Reading with tiles, drawings, a
 * calculation text and book cards. Compute parses the strokes into given-name and family parts and
 * derives all five numbers from their sums. Each number maps to an element by its last digit and
 * onto the 81-number table through Grid81. The digit string comes from its own field or, when that
 * is empty, from the birth date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Numerograph.Core;

namespace Numerograph.Systems
{
    /// <summary>
    /// Китайская — три основы и пять решёток по числу черт иероглифов,
    /// число по созвучию читается по цифрам (номер или дата рождения).
    /// </summary>
    public sealed class Chinese : NumSystem
    {
        public override int    BookNo => 11;
        public override string Name   => "Китайская";
        public override string Icon   => "\uE82D";

        static readonly Field Han = new Field("chinese.han", "Имя иероглифами", "尼古拉·特斯拉",
            "имя · фамилия, как в энциклопедии") { Width = 260 };

        static readonly Field Strokes = new Field("chinese.strokes", "Черты знаков", "5 5 9 · 10 12 9",
            "по Канси, через пробел; точка делит имя и фамилию") { Width = 260 };

        static readonly Field Digits  = new Field("chinese.digits", "Число по созвучию", "10071856",
            "дата или номер — читается по цифрам") { Width = 180 };

        public override Field[] Fields => new[] { Han, Strokes, Digits, Field.Date };

        /// <summary>
        /// Indexed by the last decimal digit of a number; WuRu holds the Russian name at the same
        /// index, so both arrays must stay ten long and in step.
        /// </summary>
        internal static readonly string[] Wu = { "水", "木", "木", "火", "火", "土", "土", "金", "金", "水" };   // 0-9
        internal static readonly string[] WuRu = { "Вода", "Дерево", "Дерево", "Огонь", "Огонь", "Земля", "Земля", "Металл", "Металл", "Вода" };

        /// <summary>
        /// Splits on spaces, commas and semicolons and drops tokens that fail to parse or are zero
        /// or negative, so "5 x 0 9" yields {5, 9}.
        /// </summary>
        static int[] ParsePart(string s) =>
            s.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
             .Select(x => int.TryParse(x.Trim(), out int n) ? n : 0).Where(n => n > 0).ToArray();

        /// <summary>
        /// Math.Abs keeps the index in 0-9 for negative input; for 31 the digit is 1 and the
        /// element is 木.
        /// </summary>
        static string Elem(int n) { return Wu[Math.Abs(n) % 10]; }

        /// Иероглифы режем по текстовым элементам Юникода, а не по отдельным кодам.
        static string[] HanChars(string s)
        {
            var list = new List<string>();
            var e = StringInfo.GetTextElementEnumerator(s ?? "");
            while (e.MoveNext()) list.Add(e.GetTextElement());
            return list.ToArray();
        }

        /// <summary>
        /// Folds values above 81 back by 80: 95 gives 15, and 162 gives 82 and then 2; 81 and
        /// below, including zero, come back unchanged.
        /// </summary>
        static int Grid81(int n) { while (n > 81) n -= 80; return n; }

        public override Reading Compute(Profile p)
        {
            // The first part is read as the given name and the second as the family name; any
            // further parts are ignored.
            string[] bases = p.NeedText(Strokes).Split(new[] { '·', '|', '/' }, StringSplitOptions.RemoveEmptyEntries);
            int[] given  = ParsePart(bases[0]);
            int[] family = bases.Length > 1 ? ParsePart(bases[1]) : new int[0];

            // если дана одна часть из нескольких знаков — считаем её фамилией
            if (family.Length == 0 && given.Length >= 2) { family = given; given = new int[0]; }

            int tian = family.Sum();                       // небо — сумма фамилии
            int di   = given.Sum();                        // земля — сумма имени
            // With "5 5 9 · 10 12 9" earth is 19, heaven 31, human 9+5=14, total 50 and outer
            // 50−14=36.
            int ren  = (family.Length == 0 ? 0 : family.Last()) + (given.Length == 0 ? 0 : given[0]);
            int sum  = tian + di;
            int wai  = sum - ren;

            if (tian == 0 && di == 0)
                throw new NeedInput("Укажите число черт знаков, например 5 5 9 · 10 12 9.");

            string digits = p.Text(Digits.Key);
            // Day, month, year order, so 10 July 1856 becomes "10071856".
            if (digits.Length == 0 && p.Date(Field.Date.Key) is DateTime d) digits = d.ToString("ddMMyyyy");

            var book = Book;
            var r = new Reading();

            r.Tiles(new Tile("天  небо", tian.ToString(), $"{Elem(tian)} · {WuRu[Math.Abs(tian) % 10]}"),
                    new Tile("人  человек", ren.ToString(), $"{Elem(ren)} · {WuRu[Math.Abs(ren) % 10]}"),
                    new Tile("地  земля", di.ToString(), $"{Elem(di)} · {WuRu[Math.Abs(di) % 10]}"),
                    new Tile("外  внешнее", wai.ToString()),
                    new Tile("总  целое", sum.ToString()));

            // иероглифы имени и фамилии — для подписей на рисунках
            var hanParts = p.Text(Han.Key).Split(new[] { '·', '・', '.', ' ', '|', '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Characters are split into given and family only with two or more parts and
            // given-name strokes present; otherwise all parts are joined as the family name,
            // matching the single-part rule for strokes.
            var givChars = hanParts.Length >= 2 && given.Length > 0 ? HanChars(hanParts[0]) : new string[0];
            var famChars = hanParts.Length >= 2 && given.Length > 0 ? HanChars(hanParts[1])
                                                                    : HanChars(string.Concat(hanParts));
            // Family characters come first, followed by the given name after a space.
            string hanTitle = string.Concat(famChars)
                            + (givChars.Length > 0 ? " " + string.Concat(givChars) : "");

            // сочетания, что есть в числе: с подписью — первыми, длинные — раньше коротких
            var combos = new List<Tuple<string, string>>();
            if (digits.Length > 0)
                foreach (var x in book.In("Сочетания цифр"))
                {
                    // Keys look like "digits · caption"; with no dot, or a dot at position zero,
                    // the whole key is the number and the caption is empty.
                    int dot = x.Key.IndexOf('·');
                    string n = (dot > 0 ? x.Key.Substring(0, dot) : x.Key).Trim();
                    if (n.Length > 0 && n.All(char.IsDigit) && digits.Contains(n))
                        combos.Add(Tuple.Create(n, dot > 0 ? x.Key.Substring(dot + 1).Trim() : ""));
                }
            // Captioned combinations come before uncaptioned ones, and longer numbers before
            // shorter, so "1856" precedes "18".
            combos = combos.OrderBy(x => x.Item2.Length == 0 ? 1 : 0).ThenByDescending(x => x.Item1.Length).ToList();

            int gridTian = Grid81(tian), gridRen = Grid81(ren), gridDi = Grid81(di), gridWai = Grid81(wai), gridSum = Grid81(sum);

            r.Portrait("Рисунок 3. Три основы · пять стихий",
                () => Controls.Schemes.CnWuXing(tian, ren, di, hanTitle));
            r.Visual("Рисунок 1. Круг десяти цифр",
                () => Controls.Schemes.CnDigitCircle(digits, combos));
            r.Visual("Рисунок 2. Восемьдесят одно число черт",
                () => Controls.Schemes.Cn81(new[] { gridTian, gridRen, gridDi, gridWai, gridSum }));

            r.Visual("Рисунок 4. Пять решёток имени",
                () => Controls.Schemes.CnFiveGrids(famChars, family, givChars, given,
                                                   tian, ren, di, wai, sum, hanTitle));

            string threeBases = Elem(tian) + Elem(ren) + Elem(di);
            // Appending "\n" before TrimStart makes an empty name add no blank first line.
            r.Calc("Решётки",
                (p.Text(Han.Key) + "\n").TrimStart() + "фамилия " + string.Join("+", family.Select(x => x.ToString()))
                + " = " + tian + "\nимя      " + string.Join("+", given.Select(x => x.ToString()))
                + " = " + di + "\n天 " + tian + "  人 " + family.LastOrDefault() + "+" + (given.Length > 0 ? given[0].ToString() : "0") + " = " + ren
                + "  地 " + di + "  总 " + sum + "  外 " + wai + "\n三才  " + threeBases);
            // Entries are looked up by the folded number while the caption shows the unfolded one.
            r.Card(book.Entry("Восемьдесят одно число черт", Grid81(tian) + " ·"), Tone.Gold, "Небо " + tian);
            r.Card(book.Entry("Восемьдесят одно число черт", Grid81(ren) + " ·"), Tone.Emerald, "Человек " + ren);
            r.Card(book.Entry("Восемьдесят одно число черт", Grid81(di) + " ·"), Tone.Rose, "Земля " + di);
            r.Card(book.Entry("Три основы", threeBases), Tone.Gold);

            if (digits.Length > 0)
            {
                r.Head("Число по созвучию", digits);
                foreach (char ch in digits)
                    if (ch >= '0' && ch <= '9')
                        r.Card(book.Entry("Десять цифр", ch + " ·"), Tone.Gold);
                // Unlike the combination list above, this loop does not require an all-digit
                // number; any key whose text before the dot occurs in the digit string gets a
                // card.
                foreach (var x in book.In("Сочетания цифр"))
                {
                    int dot = x.Key.IndexOf('·');
                    string n = (dot > 0 ? x.Key.Substring(0, dot) : x.Key).Trim();
                    if (n.Length > 0 && digits.Contains(n)) r.Card(x, Tone.Emerald);
                }
            }
            return r;
        }
    }
}
