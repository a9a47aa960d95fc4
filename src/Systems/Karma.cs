/*
 * Finds the karmic debts 13, 14, 16 and 19 in the intermediate sums of five places: path,
 * expression, soul, personality and birth day. It also counts how often each digit 1–9 comes from
 * the name's letters. Compute gathers the sources from the date and from Pythagorean.CountName,
 * then runs Hunt over each one into a per-place list. From the digit counts it derives lessons,
 * double lessons, hidden passions and the subconscious number. Section and ForceRow build the
 * letter and force figures for the Russian name, and for the Latin one when it has countable
 * letters. ByWords formats word sums, and LevelKey picks the force card keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Numerograph.Controls;
using Numerograph.Core;

namespace Numerograph.Systems;

/// <summary>
/// Карма-числа: долги (13, 14, 16, 19) в промежуточных суммах пути, выражения,
/// души, личности и дня рождения; уроки и сила цифр из имени; скрытая страсть;
/// подсознательное «я». Буквы имени считаются по Пифагору, и русская, и латинская запись.
/// Схемы: колесо четырёх долгов, пять мест, имя по буквам, сила цифр.
/// </summary>
public sealed class Karma : NumSystem
{
    /// <summary>
    /// Hunt and the word check both use these values. Their order decides which debt a word reports
    /// when more than one matches.
    /// </summary>
    internal static readonly int[] Debts = { 13, 14, 16, 19 };
    /// <summary>
    /// Place and PlaceTitle are indexed like debts (0 path … 4 birth day). Place goes into the
    /// wheel note, and PlaceTitle into the card keys.
    /// </summary>
    private static readonly string[] Place = { "пути", "выражения", "души", "личности", "дня рождения" };
    private static readonly string[] PlaceTitle = { "пути", "выражения", "души", "личности", "дня рождения" };
    public override int BookNo => 6;

    public override string Name => "Карма-числа";

    public override string Icon => "\uE8D7";

    public override Field[] Fields => new[] { Field.Name, Field.Latin, Field.Date };

    /// <summary>
    /// Checks n and each later Num.DigitSum result while the value stays above 9. A debt is
    /// recorded only when seen accepts it for the first time, and a single-digit n is never
    /// checked. Passing one seen set to several calls lets those sources fill one list without
    /// duplicates.
    /// </summary>
    private static void Hunt(int n, List<int> found, HashSet<int> seen)
    {
        while (n > 9)
        {
            if (Array.IndexOf(Debts, n) >= 0 && seen.Add(n)) found.Add(n);
            n = Num.DigitSum(n);
        }
    }

    /// <summary>
    /// Only called with members of Debts, so the default arm stands for 19.
    /// </summary>
    private static string DebtName(int n) => n switch { 16 => "16/7", 14 => "14/5", 13 => "13/4", _ => "19/1" };

    /// <summary>
    /// Builds one row per word, made of (letter, value, is-vowel) tuples for letters with a
    /// non-zero value. It also collects each word's total, vowel sum and consonant sum. Words with
    /// no counted letters are left out entirely, so they affect neither the sums nor the
    /// several-words totals.
    /// </summary>
    private static Schemes.KrmNameSection Section(string label, string text)
    {
        var s = new Schemes.KrmNameSection { Label = label };
        var duh = new List<int>();
        var lich = new List<int>();
        foreach (var w in Num.Words(text))
        {
            var ls = new List<Tuple<char, int, bool>>();
            var wordSum = 0; var gl = 0; var sg = 0;
            for (var i = 0; i < w.Length; i++)
            {
                var v = Pythagorean.Value(w[i]);
                if (v == 0) continue;
                var vowel = Pythagorean.Vowel(w, i);
                ls.Add(Tuple.Create(w[i], v, vowel));
                wordSum += v;
                if (vowel) gl += v; else sg += v;
            }
            if (ls.Count == 0) continue;
            s.Words.Add(ls); s.Sums.Add(wordSum); duh.Add(gl); lich.Add(sg);
        }
        var severalWords = s.Sums.Count > 1;
        s.Line1 = "Выражение: " + ByWords(s.Sums) + (severalWords ? ";  все буквы " + Num.Trace(s.Sums.Sum()) : "");
        s.Line2 = "Душа: " + ByWords(duh) + (severalWords ? " (все гласные " + Num.Trace(duh.Sum()) + ")" : "")
            + ";  личность: " + ByWords(lich) + (severalWords ? " (все согласные " + Num.Trace(lich.Sum()) + ")" : "");
        return s;
    }

    /// <summary>
    /// With several words, each word sum is traced and joined by " + ". The result after " = " adds
    /// the per-word values after Num.Reduce, not the raw sums.
    /// </summary>
    private static string ByWords(List<int> sums)
    {
        if (sums.Count == 0) return "0";
        if (sums.Count == 1) return Num.Trace(sums[0]);
        return string.Join(" + ", sums.Select(x => Num.Trace(x))) + " = " + Num.Trace(sums.Sum(x => Num.Reduce(x)));
    }

    /// <summary>
    /// force[v] counts the letters that give digit v; index 0 stays unused. The first word becomes
    /// Label1 and the rest are joined into Label2.
    /// </summary>
    private static Schemes.KrmForceRow ForceRow(string text, int[] dateHas)
    {
        var parts = Num.Words(text);
        var force = new int[10];
        foreach (var w in parts)
            foreach (var c in w)
            {
                var v = Pythagorean.Value(c);
                if (v > 0) force[v]++;
            }
        return new Schemes.KrmForceRow
        {
            Label1 = parts.Length > 0 ? Schemes.PynCap(parts[0]) : "",
            Label2 = string.Join(" ", parts.Skip(1).Select(Schemes.PynCap)),
            Force = force, DateHas = dateHas,
        };
    }

    /// <summary>
    /// Maps a digit's count in the name to a band key, for example 0 → lesson and 3 → "3–4 —
    /// опора". Five or more all share one band.
    /// </summary>
    private static string LevelKey(int n) =>
        n == 0 ? "0 — урок" : n <= 2 ? "1–2 — в меру" : n <= 4 ? "3–4 — опора" : "5 и больше — избыток";

    public override Reading Compute(Profile p)
    {
        var dob = p.NeedDate(Field.Date);
        var name = p.NeedText(Field.Name);
        var cn = Pythagorean.CountName(name);
        if (cn.All == 0) throw new NeedInput("В имени нет букв пифагорейской таблицы.");

        // долги — во всех пяти числах, а не только в числе пути
        var dob8 = Num.DateDigits(dob);
        var path = dob8.Sum();
        var pathNumber = Num.Reduce(path);
        var day = dob.Day;
        // The path is checked twice: once as the sum of all date digits, and once as reduced day +
        // reduced month + reduced year digit sum. Expression, soul and personality use the raw
        // letter totals.
        var sources = new[]
        {
            path,
            Num.Reduce(dob.Day) + Num.Reduce(dob.Month) + Num.Reduce(Num.DigitSum(dob.Year)),
            cn.All, cn.Vowels, cn.Consonants,
        };
        var debts = new[] { new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>() };
        var seen = new[] { new HashSet<int>(), new HashSet<int>(), new HashSet<int>(), new HashSet<int>(), new HashSet<int>() };
        // Both path sources feed debts[0] through seen[0], so a debt reached by both ways is
        // listed once.
        Hunt(sources[0], debts[0], seen[0]);
        Hunt(sources[1], debts[0], seen[0]);
        Hunt(sources[2], debts[1], seen[1]);
        Hunt(sources[3], debts[2], seen[2]);
        Hunt(sources[4], debts[3], seen[3]);
        // A birth day that is itself a debt is taken directly; any other day is reduced through
        // Hunt.
        if (Array.IndexOf(Debts, day) >= 0) debts[4].Add(day);
        else Hunt(day, debts[4], seen[4]);

        // долг в самих словах имени
        var inWord = new List<string>();
        foreach (var w in Num.Words(name))
        {
            var s = 0;
            foreach (var c in w) s += Pythagorean.Value(c);
            // A word counts when its sum equals a debt, or when its sum is above 9 and its
            // Num.DigitSum is a debt. Only the first matching debt is recorded, then the loop
            // breaks.
            foreach (var d in Debts) if (s == d || (Num.DigitSum(s) == d && s > 9)) { inWord.Add(w + " = " + s); break; }
        }

        var force = new int[10];
        foreach (var w in Num.Words(name))
            foreach (var c in w)
            {
                var v = Pythagorean.Value(c);
                if (v > 0) force[v]++;
            }
        var dateHas = new int[10];
        // Zeros are not counted, so dateHas[0] stays 0 and only digits 1–9 matter below.
        foreach (var d in dob8) if (d > 0) dateHas[d]++;
        var lessons = new List<int>();
        var doubles = new List<int>();
        var passions = new List<int>();
        var maxF = 0;
        for (var d = 1; d <= 9; d++)
        {
            // A digit missing from the name is a lesson; if the date lacks it as well, it is also
            // a double lesson.
            if (force[d] == 0)
            {
                lessons.Add(d);
                if (dateHas[d] == 0) doubles.Add(d);
            }
            if (force[d] > maxF) maxF = force[d];
        }
        // Every digit that ties for the highest count is a passion. If no letter gave a digit,
        // maxF stays 0 and no passion is listed.
        if (maxF > 0)
            for (var d = 1; d <= 9; d++)
                if (force[d] == maxF) passions.Add(d);
        // Nine minus the number of lessons, but never below 3: two lessons give 7, seven lessons
        // give 3.
        var subconscious = Math.Max(9 - lessons.Count, 3);
        var b = Book;

        var r = new Reading();
        // The note lists debts place by place, in order 0 to 4. found merges them, so the wheel
        // marks each debt once, whatever its place.
        var wheelWarn = string.Join(", ", Enumerable.Range(0, 5)
            .SelectMany(i => debts[i].Select(d => DebtName(d) + " в " + Place[i])));
        var found = new HashSet<int>();
        var places = new bool[5];
        for (var i = 0; i < 5; i++)
        {
            places[i] = debts[i].Count > 0;
            foreach (var d in debts[i]) found.Add(d);
        }
        var wheelNote = wheelWarn.Length > 0
            ? "золотом — долги человека: " + wheelWarn : "в пяти местах человека кармических долгов нет";
        r.Portrait("Рисунок 1. Колесо кармических долгов", () => Schemes.KrmWheel(found, wheelNote));

        var latin = p.Text(Field.Latin.Key);
        // место пути: если долг дала только сумма чисел даты, показывается она, иначе полная сумма цифр
        var pathByParts = Num.Reduce(dob.Day) + Num.Reduce(dob.Month) + Num.Reduce(Num.DigitSum(dob.Year));
        var fullD = new List<int>();
        Hunt(path, fullD, new HashSet<int>());
        // If the full digit sum of the date gives no debt but debts[0] has one, the debt came from
        // the parts sum, so that trace is shown for the path place. Otherwise the full sum is
        // shown.
        var valPath = fullD.Count == 0 && debts[0].Count > 0 ? Num.Trace(pathByParts) : Num.Trace(path);
        var placeValues = new[] { valPath, Num.Trace(cn.All), Num.Trace(cn.Vowels),
            Num.Trace(cn.Consonants), Num.Trace(day) };
        var sections = new List<Schemes.KrmNameSection> { Section("По-русски", name) };
        // The Latin section and force row are added only when the Latin text has letters from the
        // Pythagorean table.
        if (Pythagorean.CountName(latin).All > 0) sections.Add(Section("Латиницей", latin));
        var forceRows = new List<Schemes.KrmForceRow> { ForceRow(name, dateHas) };
        if (Pythagorean.CountName(latin).All > 0) forceRows.Add(ForceRow(latin, dateHas));

        // A tile shows only the first debt of its place. The birth-day place has no tile; its
        // debts appear in the figures and cards.
        r.Tiles(new Tile("Путь",         Num.Master(pathNumber),          debts[0].Count > 0 ? DebtName(debts[0][0]) : "без долга"),
                new Tile("Выражение",    Num.Master(cn.Expression),       debts[1].Count > 0 ? DebtName(debts[1][0]) : "без долга"),
                new Tile("Душа",         Num.Master(cn.Soul),             debts[2].Count > 0 ? DebtName(debts[2][0]) : "без долга"),
                new Tile("Личность",     Num.Master(cn.Personality),      debts[3].Count > 0 ? DebtName(debts[3][0]) : "без долга"),
                new Tile("Уроки",        lessons.Count == 0 ? "нет" : string.Join(", ", lessons),
                    doubles.Count > 0 ? "двойные: " + string.Join(", ", doubles) : "только в имени"),
                new Tile("Страсть",      passions.Count == 0 ? "—" : string.Join(", ", passions), "сила " + maxF),
                new Tile("Подсознание",  subconscious.ToString(),         "уроков " + lessons.Count));
        r.Visual("Рисунок 2. Пять мест долга", () => Schemes.KrmPlaces(placeValues, places, found));
        r.Visual("Рисунок 3. Имя по буквам", () => Schemes.KrmLetters(
            "Имя по буквам: " + string.Join(" ", Num.Words(name).Select(Schemes.PynCap)), sections));
        r.Visual("Рисунок 4. Сила цифр в имени", () => Schemes.KrmForce("Сила цифр в имени", forceRows));
        var calc = new System.Text.StringBuilder();
        calc.AppendLine(name);
        calc.AppendLine(cn.Trace);
        calc.AppendLine("Путь:       " + Num.Trace(path));
        calc.AppendLine("Выражение:  " + Num.Trace(cn.All));
        calc.AppendLine("Душа:       " + Num.Trace(cn.Vowels));
        calc.AppendLine("Личность:   " + Num.Trace(cn.Consonants));
        calc.AppendLine("День:       " + day);
        calc.AppendLine("Цифры имени: " + string.Join("  ", Enumerable.Range(1, 9).Select(i => i + "×" + force[i])));
        calc.AppendLine("Нет в имени: " + (lessons.Count == 0 ? "—" : string.Join(", ", lessons)));
        calc.AppendLine("Нет и в дате: " + (doubles.Count == 0 ? "—" : string.Join(", ", doubles)));
        if (inWord.Count > 0) calc.AppendLine("Долг слова: " + string.Join("; ", inWord));
        r.Calc("Расчёт", calc.ToString());

        r.Head("Кармические долги");
        var anyDebt = false;
        // One card per debt per place, keyed by debt and place title; a debt found in two places
        // gets two cards.
        for (var i = 0; i < 5; i++)
            foreach (var d in debts[i])
            {
                anyDebt = true;
                r.Card(b.Entry("Четыре долга в пяти местах",
                    "Долг " + DebtName(d) + " в числе " + PlaceTitle[i], "Долг " + DebtName(d)), Tone.Gold);
            }
        // This note appears only when all five places have no debt.
        if (!anyDebt) r.Note("В пяти числах карты промежуточных сумм 13, 14, 16 и 19 нет — кармического долга в этой записи нет.");

        r.Head("Уроки и сила цифр");
        foreach (var l in lessons) r.Card(b.Entry("Кармические уроки", doubles.Contains(l) ? "Двойной урок" : "Урок", "Цифра " + l), Tone.Gold);
        for (var d = 1; d <= 9; d++) r.Card(b.Entry("Сила цифр", LevelKey(force[d]), "Цифра " + d), Tone.Gold);
        foreach (var d in passions) r.Card(b.Entry("Скрытая страсть", "Скрытая страсть " + d), Tone.Emerald);
        r.Card(b.Entry("Подсознательное «я»", "Подсознательное «я» " + subconscious), Tone.Emerald);

        if (latin.Length > 0)
        {
            var cn2 = Pythagorean.CountName(latin);
            if (cn2.All > 0)
            {
                r.Head("Латинская запись: «" + latin + "»");
                r.Calc(null, cn2.Trace + "\nВыражение " + Num.Trace(cn2.All) + "\nДуша " + Num.Trace(cn2.Vowels)
                    + "\nЛичность " + Num.Trace(cn2.Consonants));
                // The Latin totals share one seen set, so a debt found in several of them is named
                // once. These debts go only into this note, not into the wheel, tiles or cards.
                var d2 = new List<int>(); var s2 = new HashSet<int>();
                Hunt(cn2.All, d2, s2); Hunt(cn2.Vowels, d2, s2); Hunt(cn2.Consonants, d2, s2);
                if (d2.Count > 0) r.Note("В латинском имени долги: " + string.Join(", ", d2.Select(DebtName)) + ".");
            }
        }
        return r;
    }
}
