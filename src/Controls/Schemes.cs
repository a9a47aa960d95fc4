/*
 * Builds WPF drawings for two numerology schemes and returns each as a finished element:
 * Anka-jyotish (a nine-number wheel, a 9×9 friendship sheet, a letter table, a three-number panel)
 * and Chaldean (a letter table, a planet wheel, a ladder of compound numbers 10–52). Each public
 * builder creates its sheet or canvas, draws shapes and text onto it through shared drawing
 * helpers, and returns the root. Number relations come from a caller-supplied lookup delegate;
 * AnkaRelation folds the two directed answers into one label, which AnkaThreeNumbers and AnkaLink
 * turn into colours. Lookup tables such as AnkaX, AnkaSym, ChdGlyph and ChdCompName are indexed by
 * the number itself, so numbers passed in must fall within their ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Numerograph.Controls
{
    public static partial class Schemes
    {
        // ==================================================================
        //  Анка-джйотиш: колесо девяти чисел и их граха; лист дружбы
        //  чисел; халдейская таблица букв.
        // ==================================================================

        const string GemAlefbet = "אבגדהוזחטיכלמנסעפצקרשת";
        const string GemMothers = "אמש";
        const string GemDoubles = "בגדכפרת";

        /// <summary>
        /// Folds two directed lookups into one symmetric label. Enmity from either side wins over
        /// everything; two friend answers give "дружба", one gives "полудружба", anything else
        /// gives "ровно". For example, look(3,6)="друг" and look(6,3)="ровный" yield "полудружба".
        /// Equal numbers return "одно" without calling look, and the strings are compared exactly.
        /// </summary>
        public static string AnkaRelation(int a, int b, Func<int, int, string> look)
        {
            if (a == b) return "одно";
            string f = look(a, b), r = look(b, a);
            if (f == "враг" || r == "враг") return "вражда";
            if (f == "друг" && r == "друг") return "дружба";
            if (f == "друг" || r == "друг") return "полудружба";
            return "ровно";
        }

        /// <summary>
        /// Drawing order sets layering: rings first, then friend chords, then dashed enemy chords,
        /// then the hub, then the nine number discs, so discs sit over chord ends. Chords whose two
        /// ends are both among mul, bhag and nam are drawn opaque and thicker; the rest are faded.
        /// </summary>
        public static FrameworkElement AnkaWheel(int mul, int bhag, int nam)
        {
            Canvas ink;
            var cv = GemSheet(34, 10, 632, 670, out ink);
            var dash = new DoubleCollection { 5, 4 };
            GemText(ink, 350, 30, GemCaps("Анка-джйотиш · девять чисел и девять грах"), 14, Rose);
            GemCircle(ink, 350, 350, 300, Colors.Transparent, GemA(192, Ink), 1.2);
            GemCircle(ink, 350, 350, 294, Colors.Transparent, Gold, 0.6);
            GemCircle(ink, 350, 350, 232, Colors.Transparent, Hair, 0.8);
            GemCircle(ink, 350, 350, 150, Colors.Transparent, Hair, 0.8);
            // True only when both endpoints are among the three chosen numbers, so with mul=1,
            // bhag=5, nam=1 the pair (1,5) is emphasised but (1,3) is not.
            Func<int, int, bool> bothMine = (a, b) => (a == mul || a == bhag || a == nam) &&
                                                      (b == mul || b == bhag || b == nam);
            for (int p = 0; p < AnkaFriendPairs.GetLength(0); p++)
            {
                // Each table row holds two numbers that index the AnkaX/AnkaY position arrays
                // directly.
                int a = AnkaFriendPairs[p, 0], b = AnkaFriendPairs[p, 1];
                bool m = bothMine(a, b);
                GemLine(ink, AnkaX[a], AnkaY[a], AnkaX[b], AnkaY[b],
                    m ? Gold : GemA(176, Gold), m ? 2.4 : 1.1);
            }
            for (int p = 0; p < AnkaEnemyPairs.GetLength(0); p++)
            {
                int a = AnkaEnemyPairs[p, 0], b = AnkaEnemyPairs[p, 1];
                bool m = bothMine(a, b);
                GemLine(ink, AnkaX[a], AnkaY[a], AnkaX[b], AnkaY[b],
                    m ? Rose : GemA(192, Rose), m ? 2.0 : 0.9, dash);
            }
            GemCircle(ink, 350, 350, 62, GemPlate, GemA(192, Ink), 0.9);
            GemText(ink, 350, 340, "анка", 17, Rose);
            GemText(ink, 350, 363, "число — граха", 13.5, Ink);
            GemText(ink, 350, 382, "1 … 9", 12, Dim);
            // Chosen numbers get a hot fill, a gold stroke, a glow and gold digits; the others
            // keep paper fill and rose digits.
            for (int n = 1; n <= 9; n++)
            {
                bool m = n == mul || n == bhag || n == nam;
                var dot = GemCircle(ink, AnkaX[n], AnkaY[n], 34,
                    m ? GemHot : GemPaper, m ? Gold : GemA(208, Ink), m ? 2.0 : 1.2);
                if (m) dot.Effect = GemGlow(Gold, 18, 0.85);
                GemText(ink, AnkaX[n], AnkaY[n] - 4, n.ToString(), 27, m ? Gold : Rose);
                GemText(ink, AnkaX[n], AnkaY[n] + 22, AnkaSym[n], 17, Gold, 0, GemSymbol);
                GemText(ink, AnkaLX[n], AnkaLY[n], AnkaGraha[n], 15, m ? Gold : Ink);
                GemText(ink, AnkaLX[n], AnkaLY[n] + 16, AnkaSanskrit[n], 12, Dim);
                if (!m) continue;
                // One number can hold several roles, so mul=bhag=4 labels node 4 "мулянк ·
                // бхагьянк".
                var roles = new List<string>();
                if (n == mul) roles.Add("мулянк");
                if (n == bhag) roles.Add("бхагьянк");
                if (n == nam) roles.Add("намянк");
                // Nudges the role caption outward: labels left of x 340 shift 16 left, labels
                // right of 360 shift 12 right, and labels near the vertical axis stay put.
                double dx = AnkaLX[n] < 340 ? -16 : AnkaLX[n] > 360 ? 12 : 0;
                GemText(ink, AnkaLX[n] + dx, AnkaLY[n] + 32, string.Join(" · ", roles), 12, Gold);
            }
            // Legend line and dashed line reuse the chord colours and dash pattern.
            GemLine(ink, 40, 670, 80, 670, Gold, 1.1);
            GemText(ink, 86, 674, "взаимная дружба", 13, Ink, -1);
            GemLine(ink, 226, 670, 266, 670, Rose, 0.9, dash);
            GemText(ink, 272, 674, "взаимная вражда", 13, Ink, -1);
            GemText(ink, 662, 674, "четыре — Раху, семь — Кету", 12.5, Dim, 1);
            return cv;
        }

        /// <summary>
        /// Draws a 9×9 grid where row r is the number looking and column c the number looked at,
        /// calling look(r, c) for every off-diagonal cell, so asymmetric friendship shows as
        /// different marks in mirrored cells. Gold frames around the chosen numbers' mutual cells
        /// are collected and added only after the outer border.
        /// </summary>
        public static FrameworkElement AnkaFriendSheet(int mul, int bhag, int nam,
            Func<int, int, string> look)
        {
            Canvas ink;
            var cv = GemSheet(12, 12, 700, 494, out ink);
            GemText(ink, 360, 32, GemCaps("Лист дружбы чисел"), 14, Rose);
            GemText(ink, 180, 80, "кто смотрит ↓  на кого →", 12, Dim, 1);
            for (int c = 1; c <= 9; c++)
            {
                // Header x is the cell centre: cell left 190+48(c−1) plus half of 48 gives 214 for
                // column 1.
                double x = 214 + 48 * (c - 1);
                bool m = c == bhag || c == nam || c == mul;
                GemText(ink, x, 80, c.ToString(), 14, m ? Gold : Ink);
                GemText(ink, x, 63, AnkaSym[c], 13, Gold, 0, GemSymbol);
            }
            var frames = new List<Rectangle>();
            for (int r = 1; r <= 9; r++)
            {
                // Rows are 38 high from y 92, so row 9 starts at 396 and ends at 434, where the
                // outer border drawn later also ends.
                double y = 92 + 38 * (r - 1);
                bool me = r == mul;
                bool bigRow = r == mul || r == bhag || r == nam;
                // Only mul's row gets the gold band behind its label.
                if (me) GemRect(ink, 34, y + 2, 150, 34, GemA(34, Gold), Colors.Transparent, 0, null, 5);
                GemText(ink, 130, y + 24, r.ToString(), 15, bigRow ? Gold : Ink);
                GemText(ink, 160, y + 24, AnkaSym[r], 15, Gold, 0, GemSymbol);
                GemText(ink, 72, y + 23, AnkaGraha[r], 12.5, me ? Gold : Dim);
                for (int c = 1; c <= 9; c++)
                {
                    double x = 190 + 48 * (c - 1);
                    double ex = x + 24, ey = y + 19;
                    string rel = r == c ? "одно" : look(r, c);
                    // Diagonal cells get the strongest gold tint, friend cells a light ink tint,
                    // and every other cell a faint one.
                    Color paint = r == c ? GemA(64, Gold)
                                         : rel == "друг" ? GemA(34, Ink) : GemA(12, Ink);
                    GemRect(ink, x, y, 48, 38, paint, Hair, 0.8);
                    // Diagonal cells repeat the number; otherwise "друг" gives a filled gold dot,
                    // "враг" a rose cross of two 14-pixel strokes, and any other answer a hollow
                    // circle.
                    if (r == c) GemText(ink, ex, y + 24, r.ToString(), 14, bigRow ? Gold : Ink);
                    else if (rel == "друг") GemCircle(ink, ex, ey, 8, Gold, Colors.Transparent);
                    else if (rel == "враг")
                        GemPath(ink, "M" + GemF(ex - 7) + "," + GemF(ey - 7) + " L" + GemF(ex + 7) + "," + GemF(ey + 7) +
                                     " M" + GemF(ex + 7) + "," + GemF(ey - 7) + " L" + GemF(ex - 7) + "," + GemF(ey + 7), Rose, 2);
                    else GemCircle(ink, ex, ey, 7, Colors.Transparent, Dim, 1);
                    // Frames mark mul's looks at bhag and nam and their looks back, diagonal
                    // excluded. With mul=2, bhag=5, nam=7 the framed cells are (2,5), (2,7), (5,2)
                    // and (7,2); when bhag equals mul its cells fall on the diagonal and get no
                    // frame.
                    if (r != c && ((r == mul && (c == bhag || c == nam)) ||
                                   (c == mul && (r == bhag || r == nam))))
                    {
                        // Built directly rather than through GemRect so it stays off the canvas
                        // until the loop is done.
                        var frame = new Rectangle
                        {
                            Width = 44, Height = 34, Stroke = GemBrush(Gold),
                            StrokeThickness = 2, RadiusX = 3, RadiusY = 3
                        };
                        Canvas.SetLeft(frame, x + 2);
                        Canvas.SetTop(frame, y + 2);
                        frames.Add(frame);
                    }
                }
            }
            // Border spans all nine columns and rows: 432 by 342 from (190, 92).
            GemRect(ink, 190, 92, 9 * 48, 9 * 38, Colors.Transparent, GemA(192, Ink), 1.2);
            // Added last so frames render above the cell fills and the border.
            foreach (var f in frames)
                ink.Children.Add(f);
            // Легенда.
            GemCircle(ink, 190, 458, 7, Gold, Colors.Transparent);
            GemText(ink, 202, 463, "друг", 13, Ink, -1);
            GemCircle(ink, 262, 458, 6, Colors.Transparent, Dim, 1);
            GemText(ink, 274, 463, "ровный", 13, Ink, -1);
            GemPath(ink, "M346,452 L358,464 M358,452 L346,464", Rose, 2);
            GemText(ink, 366, 463, "враг", 13, Ink, -1);
            GemText(ink, 700, 463, "дружба не всегда взаимна: читайте по строке", 12, Dim, 1);
            string caption = "рамкой — взгляды мулянка " + mul + " на бхагьянк " + bhag + " и намянк " + nam +
                             " и их взгляды на него";
            // When all three numbers coincide no cell is framed, so the caption names the single
            // number instead.
            if (bhag == mul && nam == mul) caption = "мулянк, бхагьянк и намянк — одно число " + mul;
            GemText(ink, 360, 488, caption, 12.5, Gold);
            return cv;
        }

        /// <summary>
        /// Counts the letters of nameLetters by their value, then draws eight columns for values
        /// 1–8 with their letter groups, lighting each column that received a letter and each
        /// letter that occurred. A fixed ninth column explains that nine goes to no letter.
        /// </summary>
        public static FrameworkElement AnkaChaldeanTable(string nameLetters, Func<char, int> value)
        {
            Canvas ink;
            var cv = GemSheet(34, 14, 652, 302, out ink);
            string[] groups = { "AIJQY", "BKR", "CGLS", "DMT", "EHNX", "UVW", "OZ", "FP" };
            var tally = new int[10];
            var present = new HashSet<char>();
            // A null name is treated as empty, which draws the table with nothing lit.
            string letters = nameLetters ?? "";
            for (int i = 0; i < letters.Length; i++)
            {
                char ch = letters[i];
                int v = value(ch);
                // Values outside 1–9 are skipped and their letters stay unlit. The set stores
                // characters exactly as passed, and the group letters are uppercase, so a cell
                // lights only on an exact match.
                if (v >= 1 && v <= 9) { tally[v]++; present.Add(ch); }
            }
            GemText(ink, 360, 36, GemCaps("Халдейская таблица букв"), 14, Rose);
            for (int n = 0; n < groups.Length; n++)
            {
                // Columns are 70 wide from x 50, so the eight columns end at 610, where the fixed
                // ninth column begins.
                double x = 50 + 70 * n, mx = x + 35;
                bool m = tally[n + 1] > 0;
                GemRect(ink, x, 56, 70, 40, m ? GemHot : GemPlate, GemA(192, Ink), 0.9);
                var t = GemText(ink, mx, 84, (n + 1).ToString(), 23, m ? Gold : Rose);
                // Glow is applied only when GemText returned an element.
                if (m && t != null) t.Effect = GemGlow(Gold, 12, 0.85);
                GemText(ink, mx, 117, AnkaSym[n + 1], 16, Gold, 0, GemSymbol);
                GemRect(ink, x, 96, 70, 170, Colors.Transparent, GemA(192, Ink), 0.9);
                for (int k = 0; k < groups[n].Length; k++)
                {
                    char ch = groups[n][k];
                    bool h = present.Contains(ch);
                    // Letter rows are 24 high from y 128; a lit letter gets a rounded gold backing
                    // 30 wide.
                    if (h) GemRect(ink, mx - 15, 128 + 24 * k, 30, 24, GemA(48, Gold), Colors.Transparent, 0, null, 4);
                    GemText(ink, mx, 146 + 24 * k, ch.ToString(), 20, h ? Gold : Ink);
                }
                // Shows how many name letters fell in this column, such as "× 2".
                if (m) GemText(ink, mx, 259, "× " + tally[n + 1], 13, Gold);
            }
            // The static column sits at 610 with width 55, so its texts are centred at 637.5.
            GemRect(ink, 610, 56, 55, 210, GemA(34, Ink), Hair, 0.9, new DoubleCollection { 4, 3 });
            GemText(ink, 637.5, 84, "9", 23, Dim);
            GemText(ink, 637.5, 117, "♂", 16, Dim, 0, GemSymbol);
            GemText(ink, 637.5, 170, "не даётся", 11.5, Dim);
            GemText(ink, 637.5, 185, "буквам", 11.5, Dim);
            GemText(ink, 360, 298, "девятка священна и остаётся за суммой: буквы получают числа от одного до восьми по звуку,", 12, Dim);
            GemText(ink, 360, 314, "а не по порядку алфавита", 12, Dim);
            return cv;
        }

        /// <summary>
        /// Shows the three numbers as large circles, with straight links for mul–bhag and bhag–nam
        /// and a dashed arc below for mul–nam, followed by a list of text lines.
        /// </summary>
        public static FrameworkElement AnkaThreeNumbers(string title, int mul, int bhag, int nam,
            string mulTrace, string bhagTrace, string namTrace,
            string arcText, IList<string> lines, Func<int, int, string> look)
        {
            int n = lines == null ? 0 : lines.Count;
            // Height grows 24 per line after the first: no lines or one line give 368, three lines
            // give 416.
            double height = 352 + 24 * Math.Max(0, n - 1) + 16;
            Canvas ink;
            var cv = GemSheet(14, 14, 692, height - 14, out ink);
            GemText(ink, 360, 36, GemCaps(title), 13, Rose);
            string relMulBhag = AnkaRelation(mul, bhag, look), relBhagNam = AnkaRelation(bhag, nam, look),
                   relMulNam = AnkaRelation(mul, nam, look);
            // mul is always gold; bhag turns rose when at enmity with either neighbour, and nam
            // turns rose when at enmity with mul or bhag.
            Color toneMul = Gold, toneBhag = relMulBhag == "вражда" || relBhagNam == "вражда" ? Rose : Gold,
                  toneNam = relMulNam == "вражда" || relBhagNam == "вражда" ? Rose : Gold;
            // Link ends touch the circle edges: 150+78=228 and 360−78=282 for the first link, and
            // likewise 438 and 492 for the second.
            AnkaLink(ink, 228, 282, 160, relMulBhag);
            AnkaLink(ink, 438, 492, 160, relBhagNam);
            AnkaBig(ink, 150, "мулянк", mul, mulTrace, toneMul);
            AnkaBig(ink, 360, "бхагьянк", bhag, bhagTrace, toneBhag);
            AnkaBig(ink, 570, "намянк", nam, namTrace, toneNam);
            // Arc is rose for enmity, gold for the same number or mutual friendship, and dim for
            // half-friendship or neutral.
            Color arc = relMulNam == "вражда" ? Rose : (relMulNam == "одно" || relMulNam == "дружба" ? Gold : Dim);
            GemPath(ink, "M150,280 Q360,338 570,280", arc, 1.2,
                new DoubleCollection { 6, 4 });
            GemText(ink, 360, 298, arcText, 12.5, arc);
            // The first line is dimmed as a heading; the rest use ink, spaced 24 apart from y 352.
            for (int i = 0; i < n; i++)
                GemText(ink, 360, 352 + 24 * i, lines[i], 14, i == 0 ? Dim : Ink);
            return cv;
        }

        /// <summary>
        /// Draws one number's circle at height 160: a radius-78 disc glowing in the tone, an inner
        /// hairline ring, the label above, the number, its symbol, and the trace text below the
        /// circle. n must be a valid AnkaSym index.
        /// </summary>
        static void AnkaBig(Canvas ink, double cx, string label, int n, string trace, Color tone)
        {
            var dot = GemCircle(ink, cx, 160, 78, GemPlate, tone, 1.8);
            dot.Effect = GemGlow(tone, 16, 0.6);
            GemCircle(ink, cx, 160, 70, Colors.Transparent, Hair, 0.7);
            GemText(ink, cx, 118, label, 14, Dim);
            GemText(ink, cx, 175, n.ToString(), 46, Ink);
            GemText(ink, cx, 208, AnkaSym[n], 23, tone, 0, GemSymbol);
            GemText(ink, cx, 262, trace, 15, Ink);
        }

        /// <summary>
        /// Enmity is dashed rose at thickness 2; "одно" and "дружба" are solid gold at 2; any other
        /// label is dim at 1.2. The label is centred 10 above the line.
        /// </summary>
        static void AnkaLink(Canvas ink, double x1, double x2, double y, string rel)
        {
            Color c;
            DoubleCollection dash = null;
            double th = 2;
            if (rel == "вражда") { c = Rose; dash = new DoubleCollection { 3, 2 }; }
            else if (rel == "одно" || rel == "дружба") c = Gold;
            else { c = Dim; th = 1.2; }
            GemLine(ink, x1, y, x2, y, c, th, dash);
            GemText(ink, (x1 + x2) / 2, y - 10, rel, 12, c);
        }

        // ==================================================================
        //  Халдейская нумерология: таблица букв, круг планет и лестница
        //  составных чисел 10–52.
        // ==================================================================

        const string ChdOmen = "GRRNNNRGRGNGRGGNRGRRNNNGNRGGRNNNGRRGGRNNNGR";
        const string PynFont = "Cambria, Segoe UI Symbol";
        const string PynSymFont = "Segoe UI Symbol, Cambria";

        /// <summary>
        /// Nine columns each carry a number, glyph and planet, then Latin letters in an upper box
        /// and Cyrillic letters in a lower box. The ninth column's letter strings are empty, so its
        /// boxes hold only the note at x 663 (34+74·8+37, the column centre) and the empty-set
        /// sign. Letters in hot are highlighted.
        /// </summary>
        public static FrameworkElement ChdLetterTable(ISet<char> hot, int nameN, int birthN)
        {
            string[] latin = { "AIJQY", "BKR", "CGLS", "DMT", "EHNX", "UVW", "OZ", "FP", "" };
            string[] ru = { "АИЙЫЯ", "БКР", "ГЛСЦЧШЩ", "ДМТ", "ЕНХЭ", "ВУЮ", "ЁЖЗО", "ПФ", "" };
            var cv = New(740, 424);
            PynRect(cv, 6, 6, 728, 412, null, Hair);
            PynText(cv, 370, 34, "ХАЛДЕЙСКАЯ ТАБЛИЦА: ЛАТИНИЦА И КИРИЛЛИЦА ПО ЗВУКУ", 17, Gold, 'm');
            var groupLine = Color.FromArgb(176, Gold.R, Gold.G, Gold.B);
            for (int d = 0; d < 9; d++)
            {
                int n = d + 1;
                double x = 34 + 74 * d, cx = x + 37;
                bool mine = n == nameN, isBirth = n == birthN;
                // The name number gets a thicker stroke and a glow; the birth number shares only
                // the hot fill and gold colouring.
                var box = PynRect(cv, x, 54, 74, 34, mine || isBirth ? PynHot : PynDeep,
                                  mine || isBirth ? Gold : PynInkLine, mine ? 2 : 1);
                if (mine) PynGlow(box, Gold, 14, 0.8);
                PynText(cv, cx, 77, n.ToString(), 19, mine || isBirth ? Gold : Rose, 'm', false, true);
                PynText(cv, cx, 110, ChdGlyph[n], 16, Gold, 'm', false, false, 0, PynSymFont);
                PynText(cv, cx, 124, ChdPlanet[n], 9.5, mine || isBirth ? Gold : Dim, 'm');
                PynRect(cv, x, 132, 74, 120, null, groupLine, 0.8);
                for (int i = 0; i < latin[d].Length; i++)
                    ChdLetter(cv, cx, 154 + 23 * i, latin[d][i], 18, hot);
                PynRect(cv, x, 258, 74, 120, null, groupLine, 0.8);
                string cyr = ru[d];
                // Groups longer than five letters split into two sub-columns 14 left and right of
                // centre, rows 26 apart: the seven-letter group fills four rows, and its last
                // letter sits at y 358, inside the box that ends at 378.
                if (cyr.Length > 5)
                    for (int i = 0; i < cyr.Length; i++)
                        ChdLetter(cv, cx + (i % 2 == 0 ? -14 : 14), 280 + 26 * (i / 2), cyr[i], 17, hot);
                else
                    for (int i = 0; i < cyr.Length; i++)
                        ChdLetter(cv, cx, 278 + 22 * i, cyr[i], 17, hot);
            }
            PynText(cv, 663, 184, "не", 10, Rose, 'm', true);
            PynText(cv, 663, 198, "присваи-", 10, Rose, 'm', true);
            PynText(cv, 663, 212, "вается", 10, Rose, 'm', true);
            PynText(cv, 663, 334, "∅", 44, Hair);
            PynText(cv, 34, 406, "латиница — буквы Кейро; кириллица — по звучанию; Ъ и Ь = 0 (не звучат)",
                    11, Dim, 's', true);
            return cv;
        }

        /// <summary>
        /// A null set highlights nothing; a highlighted letter turns gold, and the same flag is
        /// also passed to PynText's last argument.
        /// </summary>
        static void ChdLetter(Canvas cv, double x, double y, char ch, double size, ISet<char> hot)
        {
            bool h = hot != null && hot.Contains(ch);
            PynText(cv, x, y, ch.ToString(), size, h ? Gold : Ink, 'm', false, h);
        }

        /// <summary>
        /// Places nine nodes on a radius-178 circle, starting at the top. Every line goes on the
        /// canvas PynUnder returns, which is given each node centre with radius 30 and the hub with
        /// radius 46, matching the discs drawn later directly on cv.
        /// </summary>
        public static FrameworkElement ChdPlanetWheel(int nameN, int birthN, string person)
        {
            var cv = New(680, 702);
            PynRect(cv, 6, 6, 668, 668, null, Hair);
            PynText(cv, 340, 36, "ХАЛДЕЙСКИЙ КРУГ ПЛАНЕТ", 18, Gold, 'm', false, false, 2.0);
            double cx = 340, cy = 350;
            // Узлы: Солнце 1 наверху, далее 2,3,4,…,9 по кругу.
            var node = new Point[10];
            for (int n = 1; n <= 9; n++) node[n] = OnCircle(cx, cy, 178, n - 1, 9, -90);
            var shield = Enumerable.Range(1, 9).Select(n => Tuple.Create(node[n], 30.0))
                                                .ToList();
            shield.Add(Tuple.Create(new Point(cx, cy), 46.0));
            var ink = PynUnder(cv, shield);
            PynCircle(ink, cx, cy, 294, null, Gold, 6, PynDash(6, 1.2, 4.8));
            PynCircle(ink, cx, cy, 286, null, Gold, 0.8);
            PynCircle(ink, cx, cy, 178, null, PynInkLine, 1.3);
            // Triangle joins nodes 3, 6 and 9.
            PynPoly(ink, new[] { node[3], node[6], node[9] }, A(22, Ink), Gold, 1.1, true);
            // Thin rays run from node 5 to every other node.
            for (int n = 1; n <= 9; n++)
                if (n != 5) PynLine(ink, node[5].X, node[5].Y, node[n].X, node[n].Y, Hair, 0.5);
            PynLine(ink, node[1].X, node[1].Y, node[4].X, node[4].Y, Rose, 1.4); // Солнце–Раху
            PynLine(ink, node[2].X, node[2].Y, node[7].X, node[7].Y, Rose, 1.4); // Луна–Кету
            PynLine(ink, node[4].X, node[4].Y, node[8].X, node[8].Y, PynInkLine, 1.4); // Раху–Сатурн
            // The dashed gold chord joins name and birth numbers only when both are set (at least
            // 1) and differ.
            if (nameN >= 1 && birthN >= 1 && nameN != birthN)
                PynLine(ink, node[nameN].X, node[nameN].Y, node[birthN].X, node[birthN].Y,
                        Gold, 2, PynDash(2, 6, 4));
            for (int n = 1; n <= 9; n++)
            {
                var p = node[n];
                bool mine = n == nameN || n == birthN;
                var dot = PynCircle(cv, p.X, p.Y, 30, mine ? PynHot : PynPaper,
                                    mine ? Gold : PynInkLine, mine ? 2 : 1.3);
                if (mine) PynGlow(dot, Gold, 18, 0.8);
                PynText(cv, p.X, p.Y + 9, ChdGlyph[n], 24, mine ? Gold : Ink, 'm', false, false,
                        0, PynSymFont);
                // Number and planet labels sit on a radius-238 circle at the same angle as their
                // node, outside the disc.
                var label = OnCircle(cx, cy, 238, n - 1, 9, -90);
                PynText(cv, label.X, label.Y - 4, n.ToString(), 22, mine ? Gold : Rose,
                        'm', false, true);
                PynText(cv, label.X, label.Y + 12, ChdPlanet[n], 11.5, mine ? Gold : Ink, 'm', true);
                if (n == 4) PynText(cv, label.X, label.Y + 26, "☊ Раху", 11, Dim, 'm', false, false, 0, PynFont);
                if (n == 7) PynText(cv, label.X, label.Y + 26, "☋ Кету", 11, Dim, 'm', false, false, 0, PynFont);
            }
            // Hub disc is drawn after the rays so it covers their crossing at the centre.
            PynCircle(cv, cx, cy, 46, PynPaper, Gold);
            PynText(cv, cx, cy - 4, "9 — число", 12, Dim);
            PynText(cv, cx, cy + 12, "без букв", 12, Dim);
            PynText(cv, 340, 666, "красные хорды — пары 1–4 и 2–7; чёрная — 4–8; треугольник — ряд Юпитера 3–6–9; тонкие лучи — Меркурий",
                    11, Dim, 'm', true);
            PynText(cv, 340, 690, person, 11.5, Gold, 'm', true);
            return cv;
        }

        /// <summary>
        /// Returns null outside 10–52; otherwise it reads entry n−10 and turns the line-break
        /// marker "|" into spaces for single-line use.
        /// </summary>
        public static string ChdLadderName(int n)
        {
            if (n < 10 || n > 52) return null;
            return ChdCompName[n - 10].Replace("|", " ");
        }

        /// <summary>
        /// Draws digits 1–9 with glyphs across the top, then the 43 numbers 10–52 as coloured
        /// cells, marking the person's compound number and day compound number.
        /// </summary>
        public static FrameworkElement ChdLadder(int compound, int dayCompound, int nameN,
                                                 string person)
        {
            var cv = New(760, 490);
            PynRect(cv, 6, 6, 748, 478, null, Hair);
            PynText(cv, 380, 34, "ЛЕСТНИЦА СОСТАВНЫХ ЧИСЕЛ 10–52", 17, Gold, 'm');
            // наверху — однозначные числа 1–9 со знаками планет
            for (int n = 1; n <= 9; n++)
            {
                // Top digit n sits at x 76n, which lines up over the cell centres computed below.
                double x = 76 * n;
                bool mine = n == nameN;
                var t = PynText(cv, x, 60, ChdGlyph[n], 15, Gold, 'm', false, false, 0, PynSymFont);
                if (mine) PynGlow(t, Gold, 10, 0.9);
                PynText(cv, x, 74, "→ " + n, 11, mine ? Gold : Dim, 'm', false, mine);
            }
            // ряды по девять чисел слева направо, сверху вниз
            for (int n = 10; n <= 52; n++)
            {
                // Column is the number's digit sum reduced to 1–9, so each cell sits under its
                // root digit: 10 is column 1, row 0; 18 is column 9, row 0; 19 starts row 1; 52 is
                // column 7, row 4. Cell centre 42+34+76(col−1) equals 76·col, and y rises 3 pixels
                // per column.
                int col = (n - 1) % 9 + 1, row = (n - 10) / 9;
                double x = 42 + 76 * (col - 1), y = 108 + 66 * row - 3 * (col - 1);
                // знамение: G — доброе, R — предостережение, иначе — по уму и выбору
                char om = ChdOmen[n - 10];
                // The omen string is read at n−10; 'G' gives gold, 'R' gives rose, and any other
                // character gives ink, with matching light fills.
                Color tone = om == 'G' ? Gold : (om == 'R' ? Rose : Ink);
                Brush paint = om == 'G' ? A(38, Gold) : (om == 'R' ? A(34, Rose) : PynPaper);
                // The compound cell gets a strong gold fill, a 2.2 stroke and a glow; the day
                // compound gets only a dashed gold border, and when both are the same number the
                // compound style wins.
                bool isCompound = n == compound, isDayCompound = n == dayCompound;
                var sq = PynRect(cv, x, y, 68, 54, isCompound ? A(85, Gold) : paint,
                                 (isCompound || isDayCompound) ? Gold : Color.FromArgb(192, tone.R, tone.G, tone.B),
                                 isCompound ? 2.2 : (isDayCompound ? 1.6 : 1),
                                 isDayCompound && !isCompound ? PynDash(1.6, 4, 3) : null);
                if (isCompound) PynGlow(sq, Gold, 16, 0.85);
                // A name with "|" is printed on two 8.5-point lines; one without it is centred
                // lower at y+40.
                var parts = ChdCompName[n - 10].Split('|');
                PynText(cv, x + 34, y + 23, n.ToString(), 19,
                        isCompound ? Gold : tone, 'm', false, true);
                if (parts.Length > 1)
                {
                    PynText(cv, x + 34, y + 37, parts[0], 8.5, Ink);
                    PynText(cv, x + 34, y + 47, parts[1], 8.5, Ink);
                }
                else
                    PynText(cv, x + 34, y + 40, parts[0], 8.5, Ink);
            }
            // Legend swatches repeat the fills and strokes used for the three omen kinds.
            PynRect(cv, 120, 430, 14, 12, A(38, Gold), Gold);
            PynText(cv, 140, 440, "доброе знамение", 11, Ink, 's');
            PynRect(cv, 290, 430, 14, 12, A(34, Rose), Rose);
            PynText(cv, 310, 440, "предостережение", 11, Ink, 's');
            PynRect(cv, 460, 430, 14, 12, PynPaper, PynInkLine);
            PynText(cv, 480, 440, "по уму и выбору", 11, Ink, 's');
            PynText(cv, 380, 470, person, 11.5, Gold, 'm', true);
            return cv;
        }
    }
}
