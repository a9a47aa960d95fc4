/*
 * Computes a reading from a birth date and a name: the day of month reduced to one digit (mul),
 * the reduced digit sum of the whole date (bhag), and the single number of the name under Chaldean
 * letter values (nam). Each number from 1 to 9 indexes parallel tables of graha names, case forms,
 * symbols and friend and enemy lists. Look classifies an ordered pair from the first number's
 * lists only, so a relation need not hold in reverse. Compute gathers the inputs, then fills the
 * Reading with tiles, deferred figures, a calculation text, book entries and notes on ages and
 * years.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Numerograph.Controls;
using Numerograph.Core;

namespace Numerograph.Systems;

/// Анка-джйотиш (халдейский счёт букв; числа мулянк, бхагьянк,
/// намянк) — том 9.
public sealed class AnkaJyotish : NumSystem
{
    public override int BookNo => 9;
    public override string Name => "Анка-джйотиш";
    public override string Icon => "\uE734";
    public override Field[] Fields => new[] { Field.Name, Field.Latin, Field.Date };

    /// <summary>
    /// Index 0 is an empty placeholder so that a number 1–9 is its own index; Sym and the three
    /// case tables use the same layout.
    /// </summary>
    internal static readonly string[] Graha =
        { "", "Солнце", "Луна", "Юпитер", "Раху", "Меркурий", "Венера", "Кету", "Сатурн", "Марс" };
    private static readonly string[] Week =
        { "воскресенье", "понедельник", "вторник", "среда", "четверг", "пятница", "суббота" };
    /// <summary>
    /// Indexed by DayOfWeek, where Sunday is 0, so Monday gives 2 and Saturday gives 8.
    /// </summary>
    private static readonly int[] WeekN = { 1, 2, 9, 5, 3, 6, 8 }; // вс пн вт ср чт пт сб

    /// Дружба и вражда граха.
    internal static readonly int[][] Friends = {
        null, new[]{2,3,9}, new[]{1,5}, new[]{1,2,7,9}, new[]{5,6,8}, new[]{1,4,6},
        new[]{4,5,7,8}, new[]{3,6,9}, new[]{4,5,6}, new[]{1,2,3,7}};
    /// <summary>
    /// Row 0 is null, so Look may only be called with numbers 1–9. The rows are not mirrored:
    /// Friends[2] holds 5, but Enemies[5] holds 2.
    /// </summary>
    internal static readonly int[][] Enemies = {
        null, new[]{4,6,7,8}, new[]{4,7}, new[]{5,6}, new[]{1,2,9}, new[]{2},
        new[]{1,2}, new[]{1,2}, new[]{1,2,9}, new[]{4,5}};

    /// Символы граха по числам 1–9.
    internal static readonly string[] Sym =
        { "", "☉", "☽", "♃", "☊", "☿", "♀", "☋", "♄", "♂" };

    /// Отношение между двумя граха.
    private static string Look(int from, int to)
    {
        // Same number first, then friends before enemies. Because only the row of from is read,
        // Look(5, 2) gives "враг" while Look(2, 5) gives "друг".
        if (from == to) return "одно";
        if (Array.IndexOf(Friends[from], to) >= 0) return "друг";
        if (Array.IndexOf(Enemies[from], to) >= 0) return "враг";
        return "ровный";
    }

    /// Родительный падеж граха для подписи отношения.
    private static readonly string[] GrahaGen =
        { "", "Солнца", "Луны", "Юпитера", "Раху", "Меркурия", "Венеры", "Кету", "Сатурна", "Марса" };
    /// Дательный падеж граха.
    private static readonly string[] GrahaDat =
        { "", "Солнцу", "Луне", "Юпитеру", "Раху", "Меркурию", "Венере", "Кету", "Сатурну", "Марсу" };
    /// Творительный падеж граха.
    private static readonly string[] GrahaIns =
        { "", "Солнцем", "Луной", "Юпитером", "Раху", "Меркурием", "Венерой", "Кету", "Сатурном", "Марсом" };

    /// Строка отчёта: отношение числа имени к мулянку.
    private static string ArcText(int mul, int nam)
    {
        // AnkaRelation returns its own labels, which differ from Look's words. Any label not
        // matched here falls to the neutral wording. The instrumental case follows "с" and the
        // dative follows "к".
        switch (Schemes.AnkaRelation(nam, mul, Look))
        {
            case "одно":
                return Graha[nam] + " имени — та же граха, что у рождения";
            case "вражда":
                return Graha[nam] + " имени враждует с " + GrahaIns[mul] + " рождения";
            case "дружба":
                return Graha[nam] + " имени дружит с " + GrahaIns[mul] + " рождения";
            case "полудружба":
                return Graha[nam] + " имени и " + Graha[mul] + " рождения — дружба без взаимности";
            default:
                return Graha[nam] + " имени ровен к " + GrahaDat[mul] + " рождения";
        }
    }

    /// Слово с прописной буквы: «ЕВГЕНИЙ» → «Евгений».
    private static string Cap(string w) =>
        w.Length == 0 ? w : w.Substring(0, 1) + w.Substring(1).ToLowerInvariant();

    /// Строки фигуры: каждое слово имени с халдейскими кодами и суммой,
    /// подпись (первая буква первого слова и последнее слово), день недели в двух счётах.
    private static List<string> FigureLines(
        string name, int mul, int dow, int weekNum, int vedicDow, int vedicNum)
    {
        // The three lists are kept in step, one entry per word whose letters count, so sums and
        // words share indices.
        var lines = new List<string>();
        var sums = new List<int>();
        var words = new List<string>();
        foreach (var w in Num.Words(name))
        {
            var sb = new System.Text.StringBuilder(Cap(w) + ":");
            var s = 0;
            foreach (var ch in w)
            {
                var v = Chaldean.Value(ch);
                // Characters with no positive Chaldean value, such as digits or punctuation, are
                // left out of both the listing and the sum.
                if (v <= 0) continue;
                sb.Append(' ').Append(ch).Append(v);
                s += v;
            }
            // A word with nothing counted is dropped from all three lists, which keeps words[0]
            // and the last sum aligned with real words.
            if (s == 0) continue;
            sb.Append(" = ").Append(Num.Trace(s, Num.NoMasters))
              .Append(' ').Append(Sym[Num.ReduceSimple(s)]);
            lines.Add(sb.ToString()); sums.Add(s); words.Add(w);
        }
        // The signature takes the value of the first word's first letter plus the full sum of the
        // last word, for example 3 + 22 = 25, which is then reduced.
        if (words.Count >= 2)
        {
            var first = Chaldean.Value(words[0][0]);
            // A first character with a negative value counts as zero, so it adds nothing to the
            // signature.
            if (first < 0) first = 0;
            var father = sums[sums.Count - 1];
            var root = Num.ReduceSimple(first + father);
            // The relation is read from the signature's lists toward the birth number, not the
            // reverse.
            var r = Look(root, mul);
            var text = r == "одно" ? "одно с " + GrahaIns[mul]
                     : r == "друг" ? "друг " + GrahaGen[mul]
                     : r == "враг" ? "враг " + GrahaGen[mul]
                     : "ровен к " + GrahaDat[mul];
            lines.Add(words[0].Substring(0, 1) + ". " + Cap(words[words.Count - 1])
                + " (подпись) = " + first + " + " + father + " = "
                + Num.Trace(first + father, Num.NoMasters) + " " + Sym[root] + " — " + text);
        }
        // Both day names are always listed, even when the two counts name the same day.
        lines.Add("день недели: " + Week[dow] + " " + Sym[weekNum] + " (гражданский) · "
                  + Week[vedicDow] + " " + Sym[vedicNum] + " (от восхода до восхода)");
        return lines;
    }

    public override Reading Compute(Profile p)
    {
        // The Latin spelling is preferred for counting, and the Name field is only a fallback when
        // Latin is empty.
        var d = p.NeedDate(Field.Date);
        var name = p.Text(Field.Latin.Key);
        if (name.Length == 0) name = p.NeedText(Field.Name);
        var sum = Chaldean.Count(name);
        // A zero compound means no letter was counted. The reading stops here before anything is
        // built.
        if (sum.Compound == 0) throw new NeedInput("В имени нет халдейских букв.");

        // Only the day of month is used, so birthdays on the 7th, 16th and 25th share a mul.
        int mul = Num.ReduceSimple(d.Day);
        int bhag = Num.ReduceSimple(Num.DateDigits(d).Sum());
        int nam = sum.Single;
        int dow = (int)d.DayOfWeek;
        int weekNum = WeekN[dow];
        // Steps back one weekday and wraps Sunday (0) to Saturday (6), so Monday (1) gives Sunday
        // (0).
        int vedicDow = dow == 0 ? 6 : dow - 1;            // до восхода — предыдущий день
        int vedicNum = WeekN[vedicDow];

        var book = Book;
        var r = new Reading();
        // The lambdas capture the computed numbers, so drawing can happen later without
        // recomputing.
        r.Portrait("Рисунок 1. Девять чисел и девять грах",
            () => Schemes.AnkaWheel(mul, bhag, nam));
        r.Tiles(new Tile("Мулянк", mul.ToString(), Graha[mul]),
                new Tile("Бхагьянк", bhag.ToString(), Graha[bhag]),
                new Tile("Намянк", nam.ToString(), Graha[nam] + " · составное " + sum.Compound),
                new Tile(Week[dow], weekNum.ToString(), "календарный · " + Graha[weekNum]),
                new Tile("Ведический", Week[vedicDow], "до восхода — " + Graha[vedicNum]));

        // Данные для схем: буквы имени, заголовок, строки фигуры и разложения чисел.
        var letters = Num.Letters(name);
        // The title shows the entered name when there is one, even if the Latin form was the one
        // counted.
        var shownName = p.Text(Field.Name.Key); if (shownName.Length == 0) shownName = name;
        var title = shownName + " · " + d.ToString("dd.MM.yyyy");
        var lines = FigureLines(name, mul, dow, weekNum, vedicDow, vedicNum);
        var arc = ArcText(mul, nam);
        var mulTrace = Num.Trace(d.Day, Num.NoMasters);
        var bhagTrace = Num.Trace(Num.DateDigits(d).Sum(), Num.NoMasters);
        var namTrace = Num.Trace(sum.Compound, Num.NoMasters);
        r.Visual("Рисунок 2. Лист дружбы чисел",
            () => Schemes.AnkaFriendSheet(mul, bhag, nam, Look));
        r.Visual("Рисунок 3. Халдейская таблица букв",
            () => Schemes.AnkaChaldeanTable(letters, Chaldean.Value));
        r.Visual("Рисунок 4. Три числа",
            () => Schemes.AnkaThreeNumbers(
                title, mul, bhag, nam, mulTrace, bhagTrace, namTrace, arc, lines, Look));

        var calc = new System.Text.StringBuilder();
        calc.AppendLine(d.ToString("dd.MM.yyyy") + "  " + Week[dow]);
        calc.AppendLine("Мулянк:    день " + d.Day + " → " + Num.Trace(d.Day, Num.NoMasters)
            + "   " + Graha[mul]);
        calc.AppendLine("Бхагьянк:  " + Num.Join(Num.DateDigits(d), "+") + " = "
            + Num.Trace(Num.DateDigits(d).Sum(), Num.NoMasters) + "   " + Graha[bhag]);
        calc.AppendLine(name);
        calc.AppendLine(sum.Trace);
        calc.AppendLine("Намянк:    " + sum.Compound + " → "
            + Num.Trace(sum.Compound, Num.NoMasters) + "   " + Graha[nam]);
        // Both directions are printed because Look is not symmetric.
        calc.AppendLine("Мулянк → бхагьянк: " + Look(mul, bhag)
            + "   обратно: " + Look(bhag, mul));
        calc.AppendLine("Мулянк → имя:      " + Look(mul, nam) + "   обратно: " + Look(nam, mul));
        r.Calc("Расчёт", calc.ToString());

        r.Head("Мулянк и судьба");
        r.Card(book.Entry("Мулянк и бхагьянк", mul + " — " + bhag));
        r.Card(book.Entry("Мулянк и число имени", mul + " — имя " + nam));
        r.Card(book.Entry("Число и день недели", mul + " · " + Week[dow]));
        // The note appears for any birth time within hour 0. A date value carrying no time of day
        // also has hour 0.
        if (d.Hour == 0)
            r.Note($"Рождение около полуночи: календарный день — {Week[dow]}, "
                 + $"ведический (до восхода) — {Week[vedicDow]}.");

        // Возрасты мулянка и бхагьянка: шаг 9 лет, до 90.
        r.Note($"Возрасты мулянка ({Graha[mul]}): "
             + string.Join(" ", Enumerable.Range(0, 10).Select(i => mul + 9 * i).Where(a => a <= 90)));
        // Same series as for mul: bhag 9 gives ten ages, 9 through 90, and bhag 1 gives 1 through
        // 82.
        r.Note($"Возрасты бхагьянка ({Graha[bhag]}): "
             + string.Join(" ", Enumerable.Range(0, 10).Select(i => bhag + 9 * i).Where(a => a <= 90)));

        // Годы, чьё число совпадает с мулянком или бхагьянком,
        // и годы чисел, враждебных мулянку.
        int year0 = d.Year;
        var goodYears = new List<int>();
        var badYears = new List<int>();
        // Scans 91 years, from the birth year through the year ninety years later, inclusive.
        for (int year = year0; year <= year0 + 90; year++)
        {
            var ys = Num.ReduceSimple(Num.DigitSum(year));
            // The two checks are independent, so one year can appear in both lists.
            if (ys == mul || ys == bhag) goodYears.Add(year);
            // Enmity is read from mul's enemy list only, so a year number whose own list names mul
            // as an enemy is not counted.
            if (Look(mul, ys) == "враг") badYears.Add(year);
        }
        // Only the first twelve matching years are shown, in ascending order.
        r.Note($"Годы мулянка и бхагьянка: {string.Join(" ", goodYears.Take(12))}");
        r.Note("Годы враждебных чисел: "
             + string.Join(" ", badYears.Take(12)));

        // Число имени враждебно мулянку или бхагьянку — совет о подписи.
        if (Look(mul, nam) == "враг" || Look(bhag, nam) == "враг")
            r.Note($"Имя враждебно рождению. Халдейская школа советует подобрать подпись, "
                 + $"чьё одиночное число — друг мулянка ({string.Join(", ", Friends[mul])}).");
        return r;
    }
}
