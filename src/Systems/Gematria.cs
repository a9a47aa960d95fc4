/*
 * Computes gematria values for the Hebrew spelling of a name and builds a Reading from them:
 * tiles, four figures, a letter-by-letter calculation and book cards. The Hebrew text comes from
 * the Hebrew field, or from Translit on the Cyrillic name when that field is empty. Compute walks
 * the text once and uses Val, Ordinal, Small, Atbash and the Milui table for each letter. All of
 * these fold final letter forms to plain ones through Plain. Characters outside the 22-letter
 * Alefbet count as zero, and space, middle dot and hyphen only break lines in the breakdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Numerograph.Controls;
using Numerograph.Core;

namespace Numerograph.Systems;

/// <summary>
/// Гематрия еврейского написания имени: простое и малое число, порядковое, катан, милуй и атбаш.
/// Если еврейского написания нет, оно собирается из кириллицы грубой транслитерацией.
/// В разборе по буквам пробел, точка и дефис только переносят строку.
/// </summary>
public sealed class Gematria : NumSystem
{
    /// <summary>
    /// Position matters here: Std, Ordinal and Atbash all depend on a letter's index, which runs
    /// from 0 to 21.
    /// </summary>
    private const string Alefbet = "אבגדהוזחטיכלמנסעפצקרשת";
    /// <summary>
    /// Values run parallel to Alefbet by index, so index 10 (כ) is 20 and index 21 (ת) is 400.
    /// </summary>
    internal static readonly int[] Std = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200, 300, 400 };
    /// <summary>
    /// Final forms are not in Alefbet, so every lookup passes through Plain first; ך is valued as
    /// כ, which is 20.
    /// </summary>
    private static readonly Dictionary<char, char> Finals = new()
    { ['ך'] = 'כ', ['ם'] = 'מ', ['ן'] = 'נ', ['ף'] = 'פ', ['ץ'] = 'צ' };
    /// <summary>
    /// Each of the 22 plain letters has a spelled name. Sum values that name, and final forms
    /// inside it count as plain letters: אלף = 1 + 30 + 80 = 111.
    /// </summary>
    private static readonly Dictionary<char, string> Milui = new()
    {
        ['א'] = "אלף", ['ב'] = "בית", ['ג'] = "גימל", ['ד'] = "דלת", ['ה'] = "הא",
        ['ו'] = "ואו", ['ז'] = "זין", ['ח'] = "חית", ['ט'] = "טית", ['י'] = "יוד",
        ['כ'] = "כף", ['ל'] = "למד", ['מ'] = "מם", ['נ'] = "נון", ['ס'] = "סמך",
        ['ע'] = "עין", ['פ'] = "פא", ['צ'] = "צדי", ['ק'] = "קוף", ['ר'] = "ריש",
        ['ש'] = "שין", ['ת'] = "תו",
    };
    public override int BookNo => 8;

    public override string Name => "Гематрия";

    public override string Icon => "\uE8C1";

    public override Field[] Fields => new[] { Field.Name, Hebrew, Field.Date };

    private static readonly Field Hebrew = new("gematria.he", "Еврейское написание",
        "ניקולה טסלה", "пусто — собрать из кириллицы") { Width = 280 };

    /// <summary>Кириллица в еврейский ряд — нужно тогда, когда имя известно только по-русски.</summary>
    private static readonly Dictionary<char, string> RuMap = new()
    {
        ['Б'] = "ב", ['В'] = "ו", ['Г'] = "ג", ['Д'] = "ד", ['Ж'] = "ז", ['З'] = "ז",
        ['Й'] = "י", ['К'] = "ק", ['Л'] = "ל", ['М'] = "מ", ['Н'] = "נ", ['П'] = "פ",
        ['Р'] = "ר", ['С'] = "ס", ['Т'] = "ט", ['Ф'] = "פ", ['Х'] = "ח", ['Ц'] = "צ",
        ['Ч'] = "צ", ['Ш'] = "ש", ['Щ'] = "שצ", ['И'] = "י", ['О'] = "ו", ['У'] = "ו",
    };

    private static char Plain(char c) => Finals.TryGetValue(c, out var p) ? p : c;
    /// <summary>
    /// Returns 0 for anything not in Alefbet after folding. That is how spaces, punctuation and
    /// other scripts drop out of every sum.
    /// </summary>
    private static int Val(char c)
    {
        var i = Alefbet.IndexOf(Plain(c));
        return i < 0 ? 0 : Std[i];
    }
    private static int Sum(string s)
    {
        var t = 0;
        foreach (var c in s) t += Val(c);
        return t;
    }
    private static int Ordinal(char c)
    {
        var i = Alefbet.IndexOf(Plain(c));
        return i < 0 ? 0 : i + 1;
    }
    /// <summary>
    /// Applies Num.DigitSum again while the value is above 9. Values of 9 or less, including 0,
    /// come back unchanged.
    /// </summary>
    private static int Small(int n)
    {
        while (n > 9) n = Num.DigitSum(n);
        return n;
    }
    /// <summary>
    /// Mirrors the position, so index i becomes 21 - i: א becomes ת and ב becomes ש. Characters
    /// outside Alefbet pass through unchanged, and final forms come back as the plain mirror
    /// letter.
    /// </summary>
    private static char Atbash(char c)
    {
        var i = Alefbet.IndexOf(Plain(c));
        return i < 0 ? c : Alefbet[21 - i];
    }

    /// <summary>Грубая транслитерация кириллицы: гласные А, Я, Е, Э, Ё в начале слова дают алеф, внутри слова опускаются.</summary>
    private static string Translit(string name)
    {
        var sb = new StringBuilder();
        // first marks the start of a word. Each space sets it, and any other character clears it,
        // even one that adds nothing to the output.
        var first = true;
        foreach (var c in Num.Letters(name))
        {
            if (c == ' ') { sb.Append(' '); first = true; continue; }
            // A character found neither in RuMap nor in the vowel branches, such as Ь, adds
            // nothing.
            if (RuMap.TryGetValue(c, out var h)) sb.Append(h);
            else if (c is 'А' or 'Я' or 'Е' or 'Э' or 'Ё') { if (first) sb.Append('א'); }
            else if (c == 'Ю') sb.Append(first ? "יו" : "ו");
            first = false;
        }
        // Trim removes spaces at the ends. A name made only of dropped letters therefore gives an
        // empty string, and Compute then raises NeedInput.
        return sb.ToString().Trim();
    }

    public override Reading Compute(Profile p)
    {
        var he = p.Text(Hebrew.Key);
        // Only an empty Hebrew field falls back to transliteration. Any text there is used as it
        // stands, even if it has no Hebrew letters.
        if (he.Length == 0) he = Translit(p.NeedText(Field.Name));
        if (he.Length == 0) throw new NeedInput("Нет еврейского написания и не из чего его собрать.");

        var simple = Sum(he);
        var small = Small(simple);
        var sidury = 0; var katan = 0; var milui = 0; var atbash = 0;
        var bd = new StringBuilder();
        var atb = new StringBuilder();
        foreach (var c in he)
        {
            // The separator check comes before Val, so these characters still break lines. Other
            // zero-value characters are skipped without a trace.
            if (c is ' ' or '·' or '-') { bd.AppendLine(); continue; }
            var v = Val(c);
            if (v == 0) continue;
            // For each letter the loop adds its 1–22 position, the Small of its value (ש 300 → 3)
            // and the Sum of its plain name from Milui.
            sidury += Ordinal(c);
            katan += Small(v);
            milui += Milui.TryGetValue(Plain(c), out var nm) ? Sum(nm) : v;
            // The atbash total uses the mirrored letter's value: ב (2) counts as ש (300), and the
            // mirrored letters also build the tile's caption.
            var a = Atbash(c);
            atbash += Val(a);
            atb.Append(a);
            bd.Append(c).Append("  ").Append(v).AppendLine();
        }

        // первая буква имени
        char first = '\0';
        // If the text has no Hebrew letter, first stays '\0' and the first-letter card below is
        // skipped.
        foreach (var c in he) if (Val(c) > 0) { first = Plain(c); break; }
        var b = Book;

        var r = new Reading();
        r.Tiles(new Tile("Простое", simple.ToString(),    "миспар хехрехи"),
                new Tile("Малое",   small.ToString(),     "сумма цифр"),
                new Tile("Порядковое", sidury.ToString(), "сидури"),
                new Tile("Катан",   katan.ToString(),     "малый счёт"),
                new Tile("Милуй",   milui.ToString(),     "полные имена букв"),
                new Tile("Атбаш",   atbash.ToString(),    atb.ToString()));

        // буквы имени в порядке записи для чертежей
        var letters = new HashSet<char>();
        var path = new List<char>();
        // letters holds each distinct plain letter once; path keeps every letter in writing order,
        // with repeats, for the gates circle.
        foreach (var c in he) if (Alefbet.IndexOf(Plain(c)) >= 0) { letters.Add(Plain(c)); path.Add(Plain(c)); }
        var shown = p.Text(Field.Name.Key);
        // simple + 1 is shown as the value with kolel.
        var extra = "с колелем " + (simple + 1) + " · малое " + small + " · порядковое " + sidury
            + " · катан " + katan + " · милуй " + milui;
        // The figures are passed as delegates, so they capture letters, path, shown, he and extra;
        // none of these change after this point.
        r.Portrait("Рисунок 1. Круг 231 врат", () => Schemes.GemGatesCircle(letters, path));
        r.Visual("Рисунок 2. Три рода букв", () => Schemes.GemThreeKinds(letters));
        r.Visual("Рисунок 3. Атбаш, албам, авгад", () => Schemes.GemCiphers(letters));
        r.Visual("Рисунок 4. Имя еврейскими буквами", () => Schemes.GemNameFigure(shown, he, extra));
        r.Calc("Буквы", he + "\n\n" + bd + "\nпростое " + simple + " → малое " + small
            + "\nсидури " + sidury + "\nкатан " + katan + "\nмилуй " + milui + "\nатбаш "
            + atb + " = " + atbash);
        if (first != '\0') r.Card(b.Entry("Первая буква имени", "Имя на " + first), Tone.Gold);
        r.Card(b.Entry("Малые числа", small + " ("), Tone.Gold);
        r.Card(b.Entry("Числа-ключи", simple + " —"), Tone.Gold);
        return r;
    }
}
