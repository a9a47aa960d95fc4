/*
 * Builds framed WPF figures for a numerology view: the Sefer Yetzirah circle of letters, the three
 * letter classes, the Atbash, Albam and Avgad tables, the gematria of a name, the karmic-debt
 * wheel and the five places where a debt is sought. Each public method creates a fresh canvas,
 * draws shapes and text through the shared Gem and Pyn helpers, and returns the framed element. No
 * state is kept between calls. Letters are highlighted through GemHas against a set the caller
 * supplies. A letter's position comes from GemIndex, and that same index selects its entry in
 * GemAlefbet, GemValues and GemSigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Numerograph.Controls;

public static partial class Schemes
{
    // ----- код буквы -----

    private static int GemValue(char c)
    {
        // A negative index marks a char outside the alphabet, and such a char counts as 0 rather
        // than being used to index GemValues.
        var i = GemIndex(c);
        return i < 0 ? 0 : GemValues[i];
    }

    /// <summary>
    /// A null set means nothing is highlighted. The char goes through GemPlain before the lookup,
    /// so the set is tested against that form and not against the raw char.
    /// </summary>
    private static bool GemHas(ISet<char> set, char c) => set != null && set.Contains(GemPlain(c));

    // ================================================================================================
    // «Круг букв Сефер Йецира»: 22 буквы по кругу, 231 соединение между ними, три матери,
    // и путь имени по вратам
    // ================================================================================================
    private static Color GemKindColor(char c)
    {
        // Mothers are tested first and doubles second. Every other char falls to Ink, including
        // one found in neither list.
        var plain = GemPlain(c);
        if (GemMothers.IndexOf(plain) >= 0) return Rose;
        if (GemDoubles.IndexOf(plain) >= 0) return Gold;
        return Ink;
    }

    /// <summary>
    /// Круг 22 врат Сефер Йецира: буквы с числами и знаками, три колоды своим цветом,
    /// буквы имени подсвечены, под кругом выложен путь имени.
    /// </summary>
    public static FrameworkElement GemGatesCircle(ISet<char> nameLetters, IList<char> namePath)
    {
        // A path is drawn only when there are at least two entries, because a single letter gives
        // no line. With a path, the sheet is 20 taller to make room for the extra legend row.
        bool hasPath = namePath is { Count: > 1 };
        double cheight = hasPath ? 720d : 700d;
        var frame = GemSheet(22, 2, 656, cheight, out var c);
        GemText(c, 350, 22, GemCaps("Сефер Йецира · круг букв"), 14, Rose, 0, null, false);
        GemCircle(c, 350, 350, 318, Colors.Transparent, GemA(192, Ink), 1.2);
        GemCircle(c, 350, 350, 312, Colors.Transparent, Gold, 0.6);
        GemCircle(c, 350, 350, 272, Colors.Transparent, Hair, 0.8);

        // врата: перемычка между каждой парой из 22 букв
        var pt = new Point[22];
        // Places the 22 gate points on radius 250. GemGatePoint puts index 0 at the top.
        for (int i = 0; i < 22; i++) pt[i] = GemGatePoint(350, 350, 250, i);
        // All 231 chords (22·21/2) go into one StreamGeometry, which is frozen and shown as a
        // single Path rather than 231 separate elements.
        var all = new StreamGeometry();
        using (var g = all.Open())
            for (int i = 0; i < 22; i++)
                for (int j = i + 1; j < 22; j++)
                { g.BeginFigure(pt[i], false, false); g.LineTo(pt[j], true, false); }
        all.Freeze();
        c.Children.Add(new Path { Data = all, Stroke = GemBrush(GemA(52, Gold)), StrokeThickness = 0.5 });

        // три матери вписаны в круг: Алеф · Мем · Шин
        var m0 = pt[0]; var m1 = pt[12]; var m2 = pt[20];
        // Indices 0, 12 and 20 are the ring positions the triangle joins. They follow the order of
        // GemAlefbet, so the triangle moves if that order changes.
        GemPath(c, $"M{GemF(m0.X)},{GemF(m0.Y)} L{GemF(m1.X)},{GemF(m1.Y)} L{GemF(m2.X)},{GemF(m2.Y)} Z", Rose, 1.3);

        // путь имени по вратам
        if (hasPath)
        {
            var path = new System.Text.StringBuilder();
            // prev holds the last index drawn. Chars outside the alphabet are skipped, and an
            // immediate repeat is dropped, so "אבב" gives M at א and a single L at ב. A repeat
            // that is not adjacent still draws a segment back. If no char is valid, the builder
            // stays empty and nothing is drawn.
            int prev = -1;
            foreach (var ch in namePath)
            {
                int idx = GemIndex(ch);
                if (idx < 0 || idx == prev) continue;
                path.Append(prev < 0 ? "M" : " L").Append(GemF(pt[idx].X)).Append(',').Append(GemF(pt[idx].Y));
                prev = idx;
            }
            if (path.Length > 0) GemPath(c, path.ToString(), GemA(208, Gold), 1.5);
        }

        // середина круга
        GemCircle(c, 350, 350, 58, GemPaper, GemA(192, Ink), 0.9);
        GemText(c, 350, 344, "רל״א", 28, Rose, 0, GemHebrew, false);
        GemText(c, 350, 371, "231 врата", 15, Ink, 0, null, false);
        GemText(c, 350, 389, "22 · 21 : 2", 12, Dim, 0, null, false);

        // кольцо букв алфавита: буквы имени — горячим, остальные — цветом своей колоды; знак с числом
        for (int i = 0; i < 22; i++)
        {
            // A name letter gets the GemHot fill, a gold stroke of width 2 and a glow. Any other
            // letter is filled with paper if it is a mother and with plate otherwise.
            char g = GemAlefbet[i];
            bool mother = GemMothers.IndexOf(g) >= 0;
            bool hot = GemHas(nameLetters, g);
            var inner = GemKindColor(g);
            var ring = GemCircle(c, pt[i].X, pt[i].Y, 17, hot ? GemHot : mother ? GemPaper : GemPlate,
                hot ? Gold : inner, hot ? 2 : 1.3);
            if (hot) ring.Effect = GemGlow(Gold, 14, .85);
            GemText(c, pt[i].X, pt[i].Y + 8, g.ToString(), 23, hot ? Gold : inner, 0, GemHebrew, false);
            // Numbers sit on an outer ring at radius 288 and signs on an inner ring at radius 209,
            // both at the same angle as the letter.
            var numPoint = GemGatePoint(350, 350, 288, i);
            GemText(c, numPoint.X, numPoint.Y + 4, GemValues[i].ToString(), 14, hot ? Gold : Ink);
            var signPoint = GemGatePoint(350, 350, 209, i);
            GemText(c, signPoint.X, signPoint.Y + 5, GemSigns[i], 15, hot ? Gold : Dim, 0, GemSymbol, false);
        }

        // легенда по колодам
        GemText(c, 30, 692, "● три матери", 13, Rose, -1);
        GemText(c, 152, 692, "● семь двойных", 13, Gold, -1);
        GemText(c, 286, 692, "● двенадцать простых", 13, Ink, -1);
        GemText(c, 672, 692, "каждая пара букв — одни врата", 13, Dim, 1);
        if (hasPath)
        {
            GemLine(c, 30, 710, 64, 710, GemA(208, Gold), 1.5);
            var gpath = new System.Text.StringBuilder();
            // The legend lists every char of namePath separated by spaces, including chars the
            // drawing skipped. The trailing U+200E left-to-right mark keeps the end of the mixed
            // Russian and Hebrew line left-to-right.
            foreach (char ch in namePath)
            {
                if (gpath.Length > 0) gpath.Append(' ');
                gpath.Append(ch);
            }
            GemText(c, 72, 714, "врата имени: " + gpath + "\u200E", 13, Gold, -1);
        }
        return frame;
    }

    private static Point GemGatePoint(double cx, double cy, double r, int i)
    {
        // Index 0 sits at −90°, which is the top because y grows downward. Each step subtracts
        // 360/22 ≈ 16.36°, moving counterclockwise on screen. For example, i = 11 gives −270°, so
        // cos is 0 and sin is 1, which is the bottom point.
        double ang = (-90 - 360 * i / 22.0) * Math.PI / 180.0; // от Алефа вверху, справа налево
        return new Point(cx + r * Math.Cos(ang), cy + r * Math.Sin(ang));
    }

    // ================================================================================================
    // «Три матери · семь двойных · двенадцать простых»
    // ================================================================================================
    public static FrameworkElement GemThreeKinds(ISet<char> nameLetters)
    {
        var frame = GemSheet(12, 14, 696, 376, out var c);
        GemText(c, 360, 36, GemCaps("Три матери · семь двойных · двенадцать простых"), 13.5, Rose, 0, null, false);

        // The triangle's vertices are the centres of the three mother discs drawn next.
        GemPath(c, "M115,137 L182.5,254 L47.5,254 Z", Rose, 1.2, null, GemA(38, Ink));
        GemKindDisc(c, 115, 137, 19, 'ש', 24, nameLetters, Rose, Rose, GemPaper);
        GemKindDisc(c, 182.5, 254, 19, 'מ', 24, nameLetters, Rose, Rose, GemPaper);
        GemKindDisc(c, 47.5, 254, 19, 'א', 24, nameLetters, Rose, Rose, GemPaper);
        GemText(c, 115, 109, "огонь · голова · лето", 12, Dim, 0);
        GemText(c, 185, 290, "вода · чрево", 12, Dim, 0);
        GemText(c, 58, 304, "воздух · грудь", 12, Dim, 0);
        GemText(c, 115, 322, "три матери: стихии", 13, Ink);
        GemText(c, 115, 221, "אמ״ש", 16, Dim, 0, GemHebrew, false);

        // doubles is indexed from 0 to 6 together with planets, so it must hold at least seven
        // letters.
        string doubles = GemDoubles;
        var planets = new[] { "♄", "♃", "♂", "☉", "♀", "☿", "☽" };
        var petals = new System.Text.StringBuilder();
        var dpt = new Point[7];
        for (int i = 0; i < 7; i++)
        {
            // The heptagon has radius 105 around (355,210), starts at the top and runs clockwise.
            // For example, i = 1 gives −90 + 51.43 = −38.57°.
            double ang = (-90 + 360 * i / 7.0) * Math.PI / 180.0;
            dpt[i] = new Point(355 + 105 * Math.Cos(ang), 210 + 105 * Math.Sin(ang));
            petals.Append(i == 0 ? "M" : " L").Append(GemF(dpt[i].X)).Append(',').Append(GemF(dpt[i].Y));
        }
        GemPath(c, petals + " Z", Gold, 1.2);
        GemCircle(c, 355, 210, 65, Colors.Transparent, Hair, .7);
        for (int i = 0; i < 7; i++)
        {
            // The same angle is used again at radius 62, so each planet symbol sits inward from
            // its letter.
            double ang = (-90 + 360 * i / 7.0) * Math.PI / 180.0;
            GemKindDisc(c, dpt[i].X, dpt[i].Y, 19, doubles[i], 24, nameLetters, Gold, Ink, GemPaper);
            bool hot = GemHas(nameLetters, doubles[i]);
            GemText(c, 355 + 62 * Math.Cos(ang), 210 + 62 * Math.Sin(ang) + 6, planets[i], 17, hot ? Gold : GemA(208, Gold), 0, GemSymbol, false);
        }
        GemText(c, 355, 215, "בגד כפרת", 16, Dim, 0, GemHebrew, false);
        GemText(c, 355, 350, "семь двойных: планеты, дни, врата лица", 13, Ink);

        // The twelve letters of simples pair with signs index by index.
        string simples = "הוזחטילנסעצק";
        var signs = new[] { "♈", "♉", "♊", "♋", "♌", "♍", "♎", "♏", "♐", "♑", "♒", "♓" };
        var ring = new System.Text.StringBuilder();
        for (int i = 0; i < 12; i++)
        {
            // Twelve points placed every 30° clockwise from the top, at radius 100 around
            // (598,210).
            double ang = (-90 + 30 * i) * Math.PI / 180.0;
            ring.Append(i == 0 ? "M" : " L").Append(GemF(598 + 100 * Math.Cos(ang))).Append(',').Append(GemF(210 + 100 * Math.Sin(ang)));
        }
        GemPath(c, ring + " Z", GemA(192, Ink), 0.9);
        GemCircle(c, 598, 210, 63, Colors.Transparent, Hair, .7);
        for (int i = 0; i < 12; i++)
        {
            double ang = (-90 + 30 * i) * Math.PI / 180.0;
            // Simple letters use a smaller disc, radius 15 and letter size 20, against 19 and 24
            // for the mothers and doubles.
            GemKindDisc(c, 598 + 100 * Math.Cos(ang), 210 + 100 * Math.Sin(ang), 15, simples[i], 20, nameLetters, GemA(192, Ink), Ink, GemPaper);
            bool hot = GemHas(nameLetters, simples[i]);
            GemText(c, 598 + 63 * Math.Cos(ang), 210 + 63 * Math.Sin(ang) + 5, signs[i], 13.5, hot ? Gold : GemA(208, Gold), 0, GemSymbol, false);
        }
        GemText(c, 598, 215, "Нисан → Адар", 11.5, Dim, 0);
        GemText(c, 598, 350, "двенадцать простых: знаки и месяцы", 13, Ink);
        GemText(c, 360, 382, "3 + 7 + 12 = 22 · порядок планет — по краткой редакции «Сефер Йецира»", 12, Dim, 0);
        return frame;
    }

    /// <summary>Буква своей колоды в кружке; буква имени подсвечена.</summary>
    private static void GemKindDisc(Canvas ink, double x, double y, double r, char ch, double size,
        ISet<char> hotSet, Color stroke, Color letter, Color fill)
    {
        // The letter's y is y + size·0.34. Size 24 gives y + 8.16, close to the fixed +8 used for
        // size-23 letters on the circle of gates.
        bool hot = GemHas(hotSet, ch);
        var ring = GemCircle(ink, x, y, r, hot ? GemHot : fill, hot ? Gold : stroke, hot ? 2 : 1.2);
        if (hot) ring.Effect = GemGlow(Gold, 14, .85);
        GemText(ink, x, y + size * .34, ch.ToString(), size, hot ? Gold : letter, 0, GemHebrew, false);
    }

    // ================================================================================================
    // «Атбаш · Албам · Авгад»: по одиннадцать пар букв для атбаша и албама, и ряд Авгада,
    // где каждая буква заменяется следующей
    // ================================================================================================
    public static FrameworkElement GemCiphers(ISet<char> nameLetters)
    {
        var frame = GemSheet(14, 12, 704, 442, out var c);
        var keyline = GemA(128, Gold);
        var groups = new[] { "Атбаш · אתב״ש", "Албам · אלב״ם" };
        var notes = new[]
        {
            "первая буква меняется с последней: א↔ת, ב↔ש … כ↔ל; бабель → шешах (Иер. 25:26)",
            "алфавит сложен пополам: א↔ל, ב↔מ … כ↔ת",
        };
        // The Albam block is drawn 142 below the Atbash block. Every y in the loop adds top.
        var tops = new[] { 0.0, 142 };
        for (int g = 0; g < 2; g++)
        {
            double top = tops[g];
            // Each label is split on '·'. The part before it passes through GemCaps, and the
            // Hebrew part after it is appended unchanged, so both labels need a '·'.
            GemText(c, 360, 38 + top, GemCaps(groups[g].Split('·')[0].Trim()) + "  ·  " + groups[g].Split('·')[1].Trim(),
                13, Rose, 0, null, false);
            for (int r = 0; r < 11; r++)
            {
                // Eleven columns 54 apart starting at x = 90, so r = 10 lands at 630.
                double x = 90 + 54 * r;
                char left = GemAlefbet[r];
                // Atbash pairs r with 21 − r (0↔21 through 10↔11). Albam pairs r with r + 11 (0↔11
                // through 10↔21).
                char right = g == 0 ? GemAlefbet[21 - r] : GemAlefbet[r + 11];
                // A column is framed when either of its letters is in the name, but each letter
                // turns gold only when that letter itself is in the name.
                bool hot = GemHas(nameLetters, left) || GemHas(nameLetters, right);
                // The highlight rectangle is added before the line and the letters, so they draw
                // on top of it.
                if (hot) GemRect(c, x - 21, 42 + top, 42, 86, GemA(38, Gold), GemA(144, Gold), 1, null, 5);
                GemLine(c, x, 70 + top, x, 98 + top, hot ? Gold : keyline, 1.0);
                GemText(c, x, 66 + top, left.ToString(), 23, hot && GemHas(nameLetters, left) ? Gold : Ink, 0, GemHebrew, false);
                GemText(c, x, 120 + top, right.ToString(), 23, hot && GemHas(nameLetters, right) ? Gold : Rose, 0, GemHebrew, false);
            }
            GemText(c, 360, 144 + top, notes[g], 12, Dim, 0, null, false);
        }

        GemText(c, 360, 322, GemCaps("Авгад") + "  ·  אבג״ד", 13, Rose, 0, null, false);
        for (int r = 0; r < 22; r++)
        {
            // Twenty-two columns 30.5 apart starting at 40. The last top letter is at 680.5, and
            // its successor is drawn at 711.
            double x = 40 + 30.5 * r;
            char cur = GemAlefbet[r];
            char next = GemAlefbet[(r + 1) % 22]; // после ת снова א
            // Only the top letter decides the highlight. A name letter appearing only as a
            // successor stays unhighlighted.
            bool hot = GemHas(nameLetters, cur);
            GemText(c, x, 352, cur.ToString(), 19, hot ? Gold : Ink, 0, GemHebrew, false);
            // The curve ends at x + 30.5, which is the x of the next column's top letter, so the
            // arrow leads to where that letter stands in the row.
            GemPath(c, $"M{GemF(x)},358 Q{GemF(x + 15.25)},376 {GemF(x + 30.5)},390", hot ? Gold : keyline, hot ? 1.4 : .9);
            // The successor is drawn one column to the right, so for r = 0, א is at 40 on top and
            // ב is at 70.5 below.
            GemText(c, x + 30.5, 408, next.ToString(), 19, hot ? Gold : Rose, 0, GemHebrew, false);
        }
        GemText(c, 360, 442, "каждая буква заменяется следующей; ת уходит в начало — א", 12, Dim, 0, null, false);

        return frame;
    }

    // ================================================================================================
    // «Гематрия имени»: буквы имени с числами и знаками, суммы по словам, общая сумма со сведением,
    // атбаш имени и состав букв по колодам
    // ================================================================================================
    public static FrameworkElement GemNameFigure(string name, string hebrew, string extra)
    {
        var words = new List<string>();
        // Words are split on space, middle dot, hyphen and maqaf. Chars that GemIndex does not
        // find are dropped, and empty words are discarded. If nothing remains, "א" is used, so
        // there is always at least one word.
        foreach (string w in (hebrew ?? "").Split(new[] { ' ', '·', '-', '־' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string h = new string(w.Where(ch => GemIndex(ch) >= 0).ToArray());
            if (h.Length > 0) words.Add(h);
        }
        if (words.Count == 0) words.Add("א");
        int letters = words.Sum(w => w.Length);
        // Each letter takes 50, letters within a word are 8 apart, and words are 38 apart. For
        // words of 3 and 2 letters: 5·50 + 3·8 + 1·38 = 312, so width = max(660, 462) = 660.
        double need = letters * 50 + (letters - words.Count) * 8 + (words.Count - 1) * 38;
        double width = Math.Max(660, need + 150);
        double mid = width / 2;
        var frame = GemSheet(0, 14, width, 398, out var c);
        string head = string.IsNullOrWhiteSpace(name) ? "" : GemCaps(name.Trim()) + "  ·  ";
        GemText(c, mid, 36, head + string.Join(" ", words) + "\u200E", 13, Rose, 0, null, false);

        // Cells are laid right to left from mid + need/2. Each letter moves right by 58 (a 50 cell
        // plus an 8 gap). For one letter, need = 50 and the cell's left edge is mid − 25, exactly
        // mid − need/2.
        double right = mid + need / 2;
        var sums = new List<int>();
        var atbash = new List<string>();
        var atbashSums = new List<int>();
        int mothers = 0, doubles = 0, simples = 0;
        foreach (string w in words)
        {
            double start = right;
            int s1 = 0, s2 = 0;
            var atb = new System.Text.StringBuilder();
            foreach (char ch in w)
            {
                double cell = right - 50;
                double letterMid = right - 25;
                int idx = GemIndex(ch);
                // idx is never negative here, because the words hold only chars GemIndex found.
                int val = GemValues[idx];
                // The Atbash partner is the mirror index 21 − idx, and its value is read at that
                // same index.
                char other = GemAlefbet[21 - idx];
                int otherVal = GemValues[21 - idx];
                // The class is tested on GemAlefbet[idx], the table's form of the letter, rather
                // than on ch.
                if (GemMothers.IndexOf(GemAlefbet[idx]) >= 0) mothers++;
                else if (GemDoubles.IndexOf(GemAlefbet[idx]) >= 0) doubles++;
                else simples++;
                GemRect(c, cell, 60, 50, 62, GemA(34, Ink), GemA(176, Ink), 0.9);
                GemText(c, letterMid, 100, ch.ToString(), 30, Ink, 0, GemHebrew, false);
                GemText(c, letterMid, 143, val.ToString(), 16, Rose);
                // The sign is rose only for mothers. Doubles and simples share gold.
                GemText(c, letterMid, 167, GemSigns[idx], 15, GemKindColor(ch) == Rose ? Rose : Gold, 0, GemSymbol, false);
                GemText(c, letterMid, 304, other.ToString(), 24, Ink, 0, GemHebrew, false);
                GemText(c, letterMid, 327, otherVal.ToString(), 13.5, Dim);
                s1 += val; s2 += otherVal;
                atb.Append(other);
                right -= 58;
            }
            // After the last letter, right is the last cell's left edge − 8, so barRight is that
            // edge. The bracket runs from there to start, the first cell's right edge.
            double barRight = right + 8;
            GemPath(c, $"M{GemF(barRight)},178 L{GemF(barRight)},188 L{GemF(start)},188 L{GemF(start)},178", GemA(192, Ink), 0.9);
            GemPieces(c, (barRight + start) / 2, 209, new[] { w, "= " + s1 }, 16, Ink);
            sums.Add(s1); atbash.Add(atb.ToString()); atbashSums.Add(s2);
            // Setting right to barRight − 38 leaves a 38 gap between words, the same value used in
            // need.
            right = barRight - 38;
        }

        int total = sums.Sum();
        // Sums 26 and 45 give "26 + 45 = 71 → 8". A single word shows only its trace.
        string eq = (sums.Count > 1 ? string.Join(" + ", sums) + " = " : "") + GemTrace(total);
        GemText(c, mid, 241, eq, 19, Rose);
        GemText(c, mid, 263, extra, 12.5, Dim, 0, null, false);

        // The label sits 12 to the left of where the letter row begins.
        GemText(c, mid - need / 2 - 12, 300, "атбаш", 13, Rose, 1);
        var atbParts = new List<string>();
        // Each word's Atbash form is followed by its sum, with words separated by "·". A combined
        // total is added only when there is more than one word.
        for (int p = 0; p < atbash.Count; p++)
        {
            if (p > 0) atbParts.Add("·");
            atbParts.Add(atbash[p]);
            atbParts.Add(atbashSums[p].ToString());
        }
        if (atbash.Count > 1) { atbParts.Add("·"); atbParts.Add("вместе " + atbashSums.Sum().ToString()); }
        GemPieces(c, mid, 363, atbParts, 15, Ink);
        string role;
        // When there are no mothers and no doubles, every counted letter is simple, so a fixed
        // sentence replaces the counts.
        if (mothers == 0 && doubles == 0)
            role = "все буквы имени — простые: знаки зодиака без единой матери и без двойной";
        else
            role = "в имени " + letters + " букв: матерей " + mothers + " (стихии) · двойных " + doubles + " (планеты) · простых " + simples + " (знаки)";
        GemText(c, mid, 393, role, 12.5, Dim, 0, null, false);
        return frame;
    }

    /// <summary>Строка из кусков: каждый кусок (иврит — ивритским шрифтом, прочее — основным)
    /// измеряется отдельно, и куски ставятся друг за другом с зазором gap, вся строка — по центру mid</summary>
    private static void GemPieces(Canvas c, double mid, double y, IList<string> pieces, double size, Color col, double gap = 5)
    {
        // Each non-empty piece is first created at x = 0 and measured with unbounded size to get
        // its natural width, then moved with SetLeft once the total width is known. Empty pieces
        // add neither text nor gap.
        var made = new List<TextBlock>();
        double need = 0;
        foreach (var p in pieces)
        {
            if (string.IsNullOrEmpty(p)) continue;
            // Any char in the Unicode Hebrew block U+0590–U+05FF switches the whole piece to the
            // Hebrew font.
            bool hebrew = p.Any(ch => ch >= 0x0590 && ch <= 0x05FF);
            var b = GemText(c, 0, y, p, size, col, -1, hebrew ? GemHebrew : GemSerif);
            b.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The gap is counted only between pieces, so the centred width has none at either end.
            if (made.Count > 0) need += gap;
            need += b.DesiredSize.Width;
            made.Add(b);
        }
        double left = mid - need / 2;
        foreach (var b in made)
        {
            Canvas.SetLeft(b, left);
            left += b.DesiredSize.Width + gap;
        }
    }

    private static string GemTrace(int n)
    {
        // Digits are summed repeatedly until one digit remains, recording each step. 1999 gives
        // "1999 → 28 → 10 → 1". Values of 9 or less, zero and negative numbers return just the
        // number.
        var sb = new System.Text.StringBuilder(n.ToString());
        while (n > 9)
        {
            int s = 0;
            for (int m = n; m > 0; m /= 10) s += m % 10;
            n = s;
            sb.Append(" → ").Append(n);
        }
        return sb.ToString();
    }

    // ================================================================================================
    // Кармические долги: колесо чисел 13 · 14 · 16 · 19 и пять мест, где их ищут
    // ================================================================================================
    private static void KrmFrame(Canvas c, double w, double h)
    {
        // The outer border is inset by 4 on each side, and the inner gold border spans 10 to w −
        // 10.
        PynRect(c, 4, 4, w - 8, h - 8, null, PynInkLine, 1.5);
        PynRect(c, 10, 10, w - 8 - 12, h - 8 - 12, null, Gold, 0.6);
    }

    /// <summary>Колесо кармических долгов: четыре сектора (13, 14, 16, 19) со сведением, уроком
    /// и причиной долга; найденные долги подсвечены, в центре — подпись, внизу — имя</summary>
    public static FrameworkElement KrmWheel(ISet<int> found, string person)
    {
        // The canvas is 626 tall while the frame covers 600, leaving the strip at y = 618 for the
        // person's name.
        var c = New(600, 626);
        KrmFrame(c, 600, 600);
        // Two concentric circles in one path with arcs swept in opposite directions. The inner
        // circle is a hole, so only the band between radius 254 and 262 is filled.
        PynPath(c, Geometry.Parse("M38,300 A262,262 0 1 1 562,300 A262,262 0 1 1 38,300 Z M46,300 A254,254 0 1 0 554,300 A254,254 0 1 0 46,300 Z"), PynDeep, null, 1);
        PynCircle(c, 300, 300, 262, null, PynInkLine, 1.6);
        PynCircle(c, 300, 300, 254, null, Gold, 0.6);

        // четыре сектора кольца
        var paths = new[]
        {
            "M120.4,120.4 A254,254 0 0 1 479.6,120.4 L363.6,236.4 A90,90 0 0 0 236.4,236.4 Z",
            "M479.6,120.4 A254,254 0 0 1 479.6,479.6 L363.6,363.6 A90,90 0 0 0 363.6,236.4 Z",
            "M479.6,479.6 A254,254 0 0 1 120.4,479.6 L236.4,363.6 A90,90 0 0 0 363.6,363.6 Z",
            "M120.4,479.6 A254,254 0 0 1 120.4,120.4 L236.4,236.4 A90,90 0 0 0 236.4,363.6 Z",
        };
        // Four parallel arrays indexed by sector. Each reduction is the digit sum of its number:
        // 1+3=4, 1+4=5, 1+6=7, and 1+9=10, which reduces to 1.
        int[] sums = { 13, 14, 16, 19 };
        string[] reductions = { "→ 4", "→ 5", "→ 7", "→ 1" };
        string[] lessons = { "труд", "мера", "смирение", "служение" };
        string[] causes = { "лень прошлого", "злоупотреблённая свобода", "гордыня и тайная связь", "власть ради себя" };
        // подписи секторов: x и четыре y (число, сведение, урок, причина)
        double[][] at =
        {
            new[] { 300.0, 126, 148, 172, 188 },
            new[] { 478.0, 304, 326, 350, 366 },
            new[] { 300.0, 502, 524, 440, 456 },
            new[] { 122.0, 304, 326, 350, 366 },
        };
        for (int i = 0; i < 4; i++)
        {
            // A sector is highlighted only when found contains its number. Otherwise fills
            // alternate between paper and deep. The sectors span the 45° diagonals between radius
            // 254 and radius 90, where 300 ± 254·0.7071 ≈ 120.4 and 479.6.
            bool current = found != null && found.Contains(sums[i]);
            var sector = PynPath(c, Geometry.Parse(paths[i]),
                current ? A(52, Gold) : i % 2 == 0 ? PynPaper : PynDeep,
                current ? Gold : PynInkLine, current ? 1.6 : 0.8);
            if (current) PynGlow(sector, Gold, 18, .55);
            double x = at[i][0];
            var digit = PynText(c, x, at[i][1], sums[i].ToString(), 40, current ? Gold : Rose, 'm', false, current);
            if (current) PynGlow(digit, Gold, 14, .9);
            PynText(c, x, at[i][2], reductions[i], 16, current ? Gold : Ink);
            PynText(c, x, at[i][3], lessons[i], 14, current ? Gold : Ink, 'm', true);
            PynText(c, x, at[i][4], causes[i], 10, Dim);
        }

        // центр колеса
        PynCircle(c, 300, 300, 90, PynPaper, PynInkLine, 1.2);
        PynCircle(c, 300, 300, 82, null, Gold, 0.6);
        PynText(c, 300, 282, "КАРМИЧЕСКИЕ", 12, Gold, 'm', false, false, 1.5);
        PynText(c, 300, 298, "ДОЛГИ", 12, Gold, 'm', false, false, 1.5);
        PynText(c, 300, 320, "сумма, которая", 10.5, Ink, 'm', true);
        PynText(c, 300, 334, "сводится к числу", 10.5, Ink, 'm', true);
        // One star on each diagonal seam between sectors, just outside the ring.
        foreach (var p in new[] { new Point(494.5, 111.5), new Point(494.5, 500.5), new Point(105.5, 500.5), new Point(105.5, 111.5) })
            PynText(c, p.X, p.Y, "✦", 16, Gold, 'm', false, false, 0, PynSymFont);
        PynText(c, 300, 618, person, 11.5, Gold, 'm', true);
        return c;
    }

    /// <summary>Пять мест, где ищут кармический долг: кружки на пятиугольнике со звездой,
    /// значения с отмеченными долгами, в центре — пары 13 · 14 и 16 · 19</summary>
    public static FrameworkElement KrmPlaces(string[] values, bool[] has, ISet<int> found)
    {
        var c = New(620, 470);
        KrmFrame(c, 620, 470);
        PynText(c, 310, 38, "Пять мест, где ищут кармический долг", 16, Gold);
        // Five pentagon vertices, starting at the top and running clockwise, matched by index to
        // names and spans.
        var pt = new[] { new Point(310, 90), new Point(462.2, 200.6), new Point(404, 379.4), new Point(216, 379.4), new Point(157.8, 200.6) };
        string[] names = { "Путь", "Выражение", "Душа", "Личность", "День" };
        string[] spans = { "вся дата", "все буквы имени", "гласные", "согласные", "число рождения" };
        // пятиугольник и звезда под кружками
        var holes = pt.Select(p => Tuple.Create(p, 40d)).ToList();
        holes.Add(Tuple.Create(new Point(310, 250), 46d));
        var under = PynUnder(c, holes);
        PynPoly(under, pt, PynDeep, PynInkLine, 1.2, true);
        // Joining every second vertex (0, 2, 4, 1, 3) draws the five-pointed star.
        PynPoly(under, new[] { pt[0], pt[2], pt[4], pt[1], pt[3] }, null, Gold, 0.8, true);
        for (int i = 0; i < 5; i++)
        {
            // A null or short has array counts as no debt for the missing places. A null or short
            // values array likewise skips the value line.
            bool hasDebt = has != null && i < has.Length && has[i];
            var edge = PynCircle(c, pt[i].X, pt[i].Y, 40, hasDebt ? PynHot : PynPaper, hasDebt ? Gold : PynInkLine, hasDebt ? 2 : 1.2);
            if (hasDebt) PynGlow(edge, Gold, 16, .8);
            PynText(c, pt[i].X, pt[i].Y - 2, names[i], 13, hasDebt ? Gold : Rose);
            PynText(c, pt[i].X, pt[i].Y + 14, spans[i], 9, Dim, 'm', true);
            if (values != null && i < values.Length)
                PynMarked(c, pt[i].X, pt[i].Y + 29, values[i], 10, Ink, Gold, KrmDebts, 'm');
        }
        // The centre ring turns gold and glows when at least one debt is found. A null or empty
        // set keeps it rose.
        var center = PynCircle(c, 310, 250, 46, PynPaper, found?.Count > 0 ? Gold : Rose, 1);
        if (found?.Count > 0) PynGlow(center, Gold, 14, .6);
        KrmPair(c, 244, 13, 14, found);
        KrmPair(c, 264, 16, 19, found);
        PynText(c, 310, 446, "долг читают в промежуточной сумме, до последнего сведения", 11, Dim, 'm', true);
        return c;
    }

    /// <summary>Пара чисел долга в центре; найденное число — золотом</summary>
    private static void KrmPair(Canvas c, double y, int a, int b, ISet<int> found)
    {
        // Each number of the pair turns gold on its own, so 13 · 14 can show 13 gold and 14 rose.
        var colA = found != null && found.Contains(a) ? Gold : Rose;
        var colB = found != null && found.Contains(b) ? Gold : Rose;
        PynRich(c, 310, y, new[] { new Tuple<string, Color>(a.ToString(), colA), new Tuple<string, Color>(" · ", Rose), new Tuple<string, Color>(b.ToString(), colB) }, 14, 'm');
    }
}
