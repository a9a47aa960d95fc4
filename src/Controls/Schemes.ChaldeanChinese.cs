using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Numerograph.Controls
{
    public static partial class Schemes
    {
        // Схема примера: блоки слов с числами букв, корень суммы каждого слова,
        // итоговая рамка и боковые рамки чтения.
        public static FrameworkElement ChdExample(string title, IList<ChdWord> words, string sumLine, string sumNote, string sumPlanet, string leftHead, string leftLine, string rightHead, string rightLine, bool rightGood, string ladLine, string altLine)
        {
            // n is at least 1, so cx has a slot even for an empty list. Then w is empty, rowW is
            // 60 and the drawing loop below runs zero times.
            int n = Math.Max(1, words.Count);

            // Default centres are on the 760-wide template. One word sits at 380 and two at fixed
            // spots. Three or more spread evenly from 130 to 630; for n = 3 that gives 130, 380
            // and 630.
            var cx = new double[n];
            if (n == 1) cx[0] = 380;
            else if (n == 2) { cx[0] = 162; cx[1] = 545; }
            else
                for (int i = 0; i < n; i++) cx[i] = 130 + 500.0 * i / (n - 1);

            // ширины блоков — 34px на значение
            var w = words.Select(wd => wd.Values.Length * 34d - 3).ToArray();
            // Row width is the blocks plus 30px between them and 30px padding at each end. For
            // blocks of 4 and 5 values, w is 133 and 167, so rowW = 300 + 30 + 60 = 390.
            double rowW = w.Sum() + 30 * (n - 1) + 60;
            // The canvas grows past 760 only for a wider row. Half the excess becomes margin,
            // which is added to every template x so the 760 layout stays centred.
            double canvasW = Math.Max(760, rowW);
            double margin = (canvasW - 760) / 2;

            // ряд шире шаблона — блоки расставляются подряд
            if (rowW > 760)
            {
                // x is the real left edge of the next block. margin is subtracted here because it
                // is added back when drawing, so the drawn centre is x + w/2. For rowW 900, margin
                // is 70: the first block starts at 30 and is stored as 30 + w/2 − 70.
                double x = 30;
                for (int i = 0; i < n; i++) { cx[i] = x + w[i] / 2 - margin; x += w[i] + 30; }
            }
            else
            {
                for (int i = 0; i < w.Length; i++)
                {
                    // Moves a block right only when it would overlap the block before it, or cross
                    // the 30px left padding, keeping 30px between edges. The pass goes left to
                    // right, so each shift carries on to the blocks that follow.
                    double r = (i == 0 ? 30 : cx[i - 1] + w[i - 1] / 2 + 30) + w[i] / 2;
                    if (cx[i] < r) cx[i] = r;
                }
                // The same from the right: a block past the 30px right padding, or over the block
                // after it, moves left. The row fits the template, so none is pushed past the left.
                for (int i = w.Length - 1; i >= 0; i--)
                {
                    double l = (i == w.Length - 1 ? 730 : cx[i + 1] - w[i + 1] / 2 - 30) - w[i] / 2;
                    if (cx[i] > l) cx[i] = l;
                }
            }

            // The canvas is 470 high with a hairline frame inset 6px on every side.
            var c = New(canvasW, 470);
            PynRect(c, 6, 6, canvasW - 12, 458, null, Hair, 1);
            PynText(c, canvasW / 2, 34, title, 17, Gold, 'm', false);

            for (int i = 0; i < words.Count; i++)
            {
                var wd = words[i];
                // mx is the block centre in real canvas coordinates; cx stays on the 760 template.
                var mx = cx[i] + margin;
                double left = mx - w[i] / 2;
                // Cells are 31 wide on a 34 pitch, which matches w = count × 34 − 3. wd.Text is
                // indexed by the same k, so it needs at least Values.Length characters.
                for (int k = 0; k < wd.Values.Length; k++)
                {
                    PynRect(c, left + 34 * k, 64, 31, 52, PynPaper, Color.FromArgb(176, Gold.R, Gold.G, Gold.B), 0.8);
                    PynText(c, left + 34 * k + 15, 86, wd.Text[k].ToString(), 19, Ink, 'm', false);
                    PynText(c, left + 34 * k + 15, 108, wd.Values[k].ToString(), 15, Rose, 'm', false, true);
                }
                PynText(c, mx, 146, wd.Sum.ToString(), 24, Rose, 'm', false, true);
                PynText(c, mx, 166, wd.Title, 12, Ink, 'm', true);

                // A sum of exactly 16 gets the tower regardless of its root, and root 1 gets the
                // sun. Any other root gets its ChdGlyph in a plain circle. For example, 16 reduces
                // to 7 but still shows the tower, while 28 → 10 → 1 shows the sun.
                int root = ChdRoot(wd.Sum);
                if (wd.Sum == 16) { ChdTower(c, mx, 222); }
                else if (root == 1) { ChdSun(c, mx, 214); }
                else
                {
                    PynCircle(c, mx, 214, 18, PynDeep, Gold, 1.2);
                    PynText(c, mx, 221, ChdGlyph[root], 20, Gold, 'm', false, false, 0, PynSymFont);
                }

                // стрелка ряда: от суммы блока к центральному индикатору
                if (mx < canvasW / 2 - 60) PynArrow(c, mx + 24, 252, 330 + margin, 300, Rose, 1.2);
                else if (mx > canvasW / 2 + 60) PynArrow(c, mx - 22, wd.Sum == 16 ? 292 : 252, 470 + margin, 302, Rose, 1.2);
                else PynArrow(c, mx, 256, mx, 300, Rose, 1.2);
            }

            // итоговая рамка и боковые рамки чтения
            var mxc = 380 + margin;
            // The central box spans template x 250–510 around 380. The left box ends at 220 and
            // the right box starts at 540, leaving 30px gaps.
            PynRect(c, 250 + margin, 304, 260, 70, PynDeep, PynInkLine, 1.4);
            // The font shrinks only when the line is wider than 240px at size 17. A 300px line
            // drops to 17 × 240/300 = 13.6. Math.Max(1, …) keeps an empty line from dividing by
            // zero.
            PynText(c, mxc, 330, sumLine, 17 * Math.Min(1, 240 / Math.Max(1, PynWidth(sumLine, 17, false, false))), Gold, 'm', false);
            PynText(c, mxc, 350, sumNote, 12, Dim, 'm', true);
            PynText(c, mxc, 366, sumPlanet, 12, Ink, 'm', false);

            PynRect(c, 40 + margin, 304, 180, 70, PynPaper, Gold, 1);
            PynText(c, 130 + margin, 330, leftHead, 14, Ink, 'm', false);
            PynText(c, 130 + margin, 354, leftLine, 13, Rose, 'm', false);
            // A dashed connector bridges the 30px gap from the left box to the central box.
            PynLine(c, 220 + margin, 339, 250 + margin, 339, Rose, 1, PynDash(1, 3, 3));
            // The right box is drawn only when rightHead has text. rightGood turns its reading
            // gold instead of rose.
            if (!string.IsNullOrEmpty(rightHead))
            {
                PynRect(c, 540 + margin, 304, 180, 70, PynPaper, Gold, 1);
                PynText(c, 630 + margin, 330, rightHead, 14, Ink, 'm', false);
                PynText(c, 630 + margin, 354, rightLine, 13, rightGood ? Gold : Rose, 'm', false);
            }
            PynText(c, canvasW / 2, 408, ladLine, 13, Ink, 'm', false);
            PynText(c, canvasW / 2, 434, altLine, 12, Dim, 'm', true);

            return c;
        }

        /// <summary>
        /// Sums the digits repeatedly until one digit remains; for example 79 → 16 → 7. Values of 9
        /// or less, including zero and negatives, are returned unchanged.
        /// </summary>
        static int ChdRoot(int n) { while (n > 9) { int s = 0; while (n > 0) { s += n % 10; n /= 10; } n = s; } return n; }

        static void ChdSun(Canvas c, double cx, double cy)
        {
            PynCircle(c, cx, cy, 18, PynDeep, Gold, 1.2);
            // There are twelve rays 30° apart, each running from radius 22 to 30, outside the 18px
            // circle.
            for (int i = 0; i < 12; i++)
            {
                double a = i * Math.PI / 6;
                PynLine(c, cx + 22 * Math.Cos(a), cy + 22 * Math.Sin(a), cx + 30 * Math.Cos(a), cy + 30 * Math.Sin(a), Gold, 1, null);
            }
            PynCircle(c, cx, cy, 3, B(Rose), null, 1);
        }

        static void ChdTower(Canvas c, double cx, double cy)
        {
            // A zero-size child canvas carries the transform, so the shapes below use coordinates
            // around a local origin. The scale applies before the translate, so the point (x, y)
            // lands at (cx + 0.7x, cy + 0.7y). The base at y = 90 therefore lands 63px below cy.
            var g = new Canvas { Width = 0, Height = 0 };
            var tg = new TransformGroup();
            tg.Children.Add(new ScaleTransform(0.7, 0.7));
            tg.Children.Add(new TranslateTransform(cx, cy));
            g.RenderTransform = tg;
            c.Children.Add(g);
            PynPoly(g, new[] { new Point(-18, 90), new Point(18, 90), new Point(12, 10), new Point(-12, 10) }, PynDeep, PynInkLine, 1.2, true);
            for (double y = 30; y <= 70; y += 20) PynLine(g, -15, y, 15, y, Gold, 0.6, null);
            PynPoly(g, new[] { new Point(-16, 10), new Point(-16, 0), new Point(-8, 0), new Point(-8, 6), new Point(0, 6), new Point(0, 0), new Point(8, 0), new Point(8, 6), new Point(16, 6), new Point(16, -4) }, null, PynInkLine, 1.2, false);
            // The small triangle is rotated 28° about the local point (12, −6), not about the
            // canvas origin.
            PynPoly(g, new[] { new Point(4, -4), new Point(22, -4), new Point(14, -14) }, B(Gold), null, 1, true)
                .RenderTransform = new RotateTransform(28, 12, -6);
            PynPoly(g, new[] { new Point(40, -60), new Point(22, -30), new Point(32, -28), new Point(12, 4) }, null, Rose, 2, false);
            PynRect(g, -5, 60, 10, 16, A(192, Ink), null, 1);
        }

        // Круг десяти цифр и их созвучий; в середине — число человека и первое
        // найденное в нём сочетание.
        public static FrameworkElement CnDigitCircle(string digits, IList<Tuple<string, string>> combos)
        {
            // The canvas is 30px taller than the frame to leave room for the caption strip.
            var c = New(700, 730);
            PcFrame(c, 700, 700);
            PcRuns(c, 350, 36, 12, 1, false, null,
                PcR(PcSpaced("КРУГ ДЕСЯТИ ЦИФР · ", true), Rose), PcR("谐音", Rose), PcR(" " + PcSpaced("СОЗВУЧИЯ", true), Rose));

            PcCircle(c, 350, 350, 300, null, Ink, 1.2);
            PcCircle(c, 350, 350, 294, null, Gold, 0.6);
            PcCircle(c, 350, 350, 170, null, Hair, 0.8);
            // Spokes start at −72°, half a step from the digit positions at −90°, so they fall
            // between the digit circles.
            foreach (int i in Enumerable.Range(0, 10))
            {
                var a = PcPolar(350, 350, 170, -72 + 36 * i);
                var b = PcPolar(350, 350, 294, -72 + 36 * i);
                PcLine(c, a.X, a.Y, b.X, b.Y, Hair, 0.7, null, false);
            }

            // Null digits count as empty, so nothing later checks for null.
            var d = digits ?? "";
            foreach (int i in Enumerable.Range(0, 10))
            {
                var p = PcPolar(350, 350, 232, -90 + 36 * i);
                int kind = CnDigitKind[i];
                // Counts characters equal to digit i. Any other character in the string is
                // ignored.
                int occurs = d.Count(ch => ch == '0' + i);
                bool hit = occurs > 0;
                // A digit present in the number always gets a gold outline. Otherwise the sign of
                // CnDigitKind picks gold, rose or ink. A positive kind keeps the deep fill even
                // when present; otherwise a present digit gets a faint gold fill and an absent one
                // none.
                var stroke = hit ? Gold : kind > 0 ? Gold : kind < 0 ? Rose : Ink;
                var el = PcCircle(c, p.X, p.Y, 46, kind > 0 ? PcDeep : hit ? A(16, Gold) : null,
                    stroke, hit ? 2.2 : 1.3);
                if (hit) el.Effect = PcGlow(Gold, 12, 0.75);
                PcText(c, p.X - 14, p.Y - 6, i.ToString(), 26, hit ? Gold : Ink, glow: hit);
                PcText(c, p.X + 16, p.Y - 8, CnNumHan[i], 18, Dim, font: PcHan);
                PcText(c, p.X, p.Y + 20, CnSound[i], 20, kind > 0 ? Gold : kind < 0 ? Rose : Ink, font: PcHan);
                PcText(c, p.X, p.Y + 36, CnSoundRu[i], 9.5, Dim);
                // A ×count badge appears only for digits that repeat.
                if (occurs > 1) PcText(c, p.X + 34, p.Y - 30, "×" + occurs, 11, Gold);
            }

            PcCircle(c, 350, 350, 118, PcDeep, Ink, 0.9);
            if (d.Length == 0)
            {
                // без числа — два известных примера: 168 и 520
                PcText(c, 350, 320, "一路发", 30, Rose, font: PcHan);
                PcText(c, 350, 346, "168 — «всю дорогу богатеть»", 14, Ink);
                PcText(c, 350, 380, "我爱你", 26, Ink, font: PcHan);
                PcText(c, 350, 402, "520 — «я тебя люблю»", 14, Ink);
            }
            else
            {
                // The number drops from size 28 to 20 once it is longer than 10 characters.
                PcText(c, 350, 320, d, d.Length > 10 ? 20 : 28, Gold, glow: true);
                PcText(c, 350, 344, "число по созвучию", 12, Dim, italic: true);
                // Only the first combination is shown in full: Item2 in the Han font, with Item1
                // in the label. At most three more Item1 names follow; with five combinations, the
                // fifth is not named.
                var firstCombo = combos != null ? combos.FirstOrDefault() : null;
                if (firstCombo != null)
                {
                    if (!string.IsNullOrEmpty(firstCombo.Item2)) PcText(c, 350, 380, firstCombo.Item2, 26, Rose, font: PcHan);
                    string rest = combos.Count > 1 ? " · ещё " + string.Join(", ", combos.Skip(1).Take(3).Select(x => x.Item1)) : "";
                    PcText(c, 350, 402, firstCombo.Item1 + " — в этом числе" + rest, 12.5, Ink);
                }
                else PcText(c, 350, 392, "сочетаний из свода нет", 12.5, Dim);
            }
            PcText(c, 350, 426, "цифра читается как слово, число — как фраза", 10, Dim);

            PcText(c, 30, 680, "● благие", 10, Gold, 0);
            PcText(c, 110, 680, "● худая", 10, Rose, 0);
            PcText(c, 190, 680, "● двойственные", 10, Ink, 0);
            if (d.Length > 0) PcText(c, 670, 680, "в светящемся круге — цифры числа " + d, 10, Gold, 2);

            PcCaption(c, 700, 706, "Десять цифр и их созвучия. В середине — число человека и найденное в нём сочетание.");
            return c;
        }

        // Таблица восьмидесяти одного числа; числа пяти решёток имени выделены.
        public static FrameworkElement Cn81(int[] five)
        {
            // The canvas is 30px taller than the frame to leave room for the caption.
            var c = New(640, 624);
            PcFrame(c, 640, 594);
            PcRuns(c, 320, 34, 12, 1, false, null,
                PcR(PcSpaced("ВОСЕМЬДЕСЯТ ОДНО ЧИСЛО · ", true), Rose), PcR("八十一数理", Rose));

            // Only values 1–81 can highlight a cell, and duplicates collapse in the set.
            var hit = new HashSet<int>(five.Where(n => n >= 1 && n <= 81));
            for (int n = 1; n <= 81; n++)
            {
                // This is a 9×9 grid of 50px cells from (95, 62). For example, n = 10 maps to
                // column 0, row 1, at (95, 112).
                double x = 95 + ((n - 1) % 9) * 50, y = 62 + ((n - 1) / 9) * 50;
                // Good takes precedence; a number counts as mixed only if it is not good. Every
                // remaining number is bad, is drawn in rose and gets the underline below.
                bool good = CnGood81.Contains(n);
                bool mixed = !good && CnMixed81.Contains(n);
                PcRect(c, x, y, 50, 50, good ? PcDeep : null, Hair, 0.8);
                var fill = good ? Gold : mixed ? Ink : Rose;
                bool h = hit.Contains(n);
                PcText(c, x + 25, y + 31, n.ToString(), 17, fill, glow: h);
                if (!good && !mixed) PcLine(c, x + 6, y + 43, x + 44, y + 43, Rose, 0.8);
                if (h)
                {
                    // The highlight is inset 3px inside the cell and drawn over it with a glow.
                    var r = PcRect(c, x + 3, y + 3, 44, 44, A(32, Gold), Gold, 1.8);
                    r.Effect = PcGlow(Gold, 10, 0.8);
                }
            }
            // The outer border is 450px, nine 50px cells, and is drawn last so it sits on top of
            // the cell edges.
            PcRect(c, 95, 62, 450, 450, null, Ink, 1.2);

            PcText(c, 100, 542, "золото — благие (吉)", 11, Gold, 0, font: PcSerif);
            PcText(c, 250, 542, "чернила — смешанные (半吉)", 11, Ink, 0);
            PcText(c, 440, 542, "красные — худые (凶)", 11, Rose, 0);
            // The legend lists every positive value, sorted and distinct, including values above
            // 81 that have no cell to highlight.
            PcText(c, 320, 566, "в рамке — пять решёток: " + string.Join(", ", five.Where(n => n > 0).Distinct().OrderBy(n => n)) +
                "; после 81 счёт начинается заново (82 = 1)", 10.5, Dim);
            PcCaption(c, 640, 600, "Восемьдесят одно число черт: золото — благие, чернила — смешанные, красные с чертой — худые.");
            return c;
        }

        // стихия по последней цифре числа
        static int CnWuOf(int n) { int d = Math.Abs(n) % 10; return d == 0 || d == 9 ? 4 : (d - 1) / 2; }

        /// <summary>
        /// x and r are element indices 0–4 in the generating order, where i generates i+1 and
        /// controls i+2, both mod 5. Any two distinct indices differ by 1, 2, 3 or 4 mod 5, so
        /// exactly one branch matches. For x = 0 and r = 2, (0+2)%5 == 2 selects the branch where x
        /// controls r.
        /// </summary>
        static string CnRelation(int x, int r, string who, string whoAcc)
        {
            string a = CnWuHan[x], b = CnWuHan[r];
            if (x == r) return a + " и " + b + " — одна стихия (" + who + " вторит человеку)";
            if ((x + 1) % 5 == r) return a + " рождает " + b + " (" + who + " питает человека)";
            if ((r + 1) % 5 == x) return b + " рождает " + a + " (человек питает " + whoAcc + ")";
            if ((x + 2) % 5 == r) return a + " " + CnWuCtrl[x] + " " + b + " (" + who + " подтачивает человека)";
            return b + " " + CnWuCtrl[r] + " " + a + " (человек подавляет " + whoAcc + ")";
        }

        // Круг пяти стихий: по кругу — порождение, по звезде пунктиром — подавление.
        public static FrameworkElement CnWuXing(int tian, int ren, int di, string who)
        {
            var c = New(640, 650);
            PcFrame(c, 640, 620);
            PcRuns(c, 320, 34, 12, 1, false, null,
                PcR(PcSpaced("ТРИ ОСНОВЫ · ", true), Rose), PcR("三才", Rose), PcR(" " + PcSpaced("· КРУГ ПЯТИ СТИХИЙ", true), Rose));

            // trimDeg is the angle a 50px chord spans at radius 205, about 14°. Each arc therefore
            // stops near the 50px node circles.
            double trimDeg = 2 * Math.Asin(50.0 / 2 / 205) * 180 / Math.PI;
            var pt = new Point[5];
            for (int i = 0; i < 5; i++) pt[i] = PcPolar(320, 340, 205, -90 + 72 * i);
            for (int i = 0; i < 5; i++) PcArc(c, 320, 340, 205, -90 + 72 * i + trimDeg, -90 + 72 * (i + 1) - trimDeg, Gold, 1.2);
            // Each star edge joins a node to the one two steps on, the control pair that
            // CnRelation tests. Both ends are cut 52px back so the dashes begin just outside the
            // circles.
            for (int i = 0; i < 5; i++)
            {
                var start = pt[i];
                var end = pt[(i + 2) % 5];
                var d = end - start;
                d.Normalize();
                var p = start + d * 52;
                var q = end - d * 52;
                PcLine(c, p.X, p.Y, q.X, q.Y, PcA(192, Rose), 0.9, PcDash(5, 4));
            }

            // di of 0 or less counts as absent: it gets no tag and no second relation. Two or
            // three bases that fall on one element share its node, joined with " · ".
            int wTian = CnWuOf(tian), wRen = CnWuOf(ren), wDi = CnWuOf(di);
            for (int i = 0; i < 5; i++)
            {
                var tags = new List<string>();
                if (wTian == i) tags.Add("天 " + tian);
                if (wRen == i) tags.Add("人 " + ren);
                if (di > 0 && wDi == i) tags.Add("地 " + di);
                bool hit = tags.Count > 0;
                var node = PcCircle(c, pt[i].X, pt[i].Y, 50, hit ? A(40, Gold) : A(10, Ink), hit ? Gold : Ink, hit ? 1.8 : 1);
                if (hit) node.Effect = PcGlow(Gold, 16, 0.75);
                PcText(c, pt[i].X, pt[i].Y + 2, CnWuHan[i], 30, hit ? Gold : Ink, font: PcHan);
                PcText(c, pt[i].X, pt[i].Y + 22, CnWuRu[i], 11, Dim);
                PcText(c, pt[i].X, pt[i].Y + 36, CnWuDigits[i], 10.5, Gold);
                if (hit) PcText(c, pt[i].X, pt[i].Y - 58, string.Join(" · ", tags), 13, Gold, font: PcHan);
            }

            PcText(c, 320, 334, "по кругу — порождение", 11, Gold);
            PcText(c, 320, 352, "по звезде — подавление", 11, Rose);
            // The heaven-to-person relation comes first. The earth-to-person relation is added
            // only when di is positive.
            string note = CnRelation(wTian, wRen, "небо", "небо") + (di > 0 ? ", " + CnRelation(wDi, wRen, "земля", "землю") : "");
            // The colon appears only when who has text.
            PcText(c, 320, 600, (who ?? "") + (string.IsNullOrEmpty(who) ? "" : ": ") + note, 11, Ink, font: PcSerif);
            PcCaption(c, 640, 626, "Круг пяти стихий для трёх основ: последняя цифра решётки называет стихию. Выделены стихии имени.");
            return c;
        }

        // Пять решёток имени: небо, земля, человек, целое и внешнее, плюс три основы.
        public static FrameworkElement CnFiveGrids(string[] famChars, int[] fam, string[] givChars, int[] giv,
            int tian, int ren, int di, int wai, int zong, string title)
        {
            var c = New(720, 482);
            PcFrame(c, 720, 452);
            PcRuns(c, 360, 34, 12, 1, false, null,
                PcR(PcSpaced("ПЯТЬ РЕШЁТОК ИМЕНИ · ", true), Rose), PcR("五格", Rose), PcR(string.IsNullOrEmpty(title) ? "" : " · " + title, Rose));

            int f = fam.Length, g = giv.Length;
            int n = f + g;
            // Cells are placed step apart, and the first given-name cell gets the wider gap
            // instead. The 66 is the last cell's width. A row wider than 640 is scaled down, and
            // cells shrink to step − 8 so they never touch.
            double step = 80, gap = 110, cw = (n - 1) * step + (g > 0 ? gap - step : 0) + 66;
            if (cw > 640) { double scale = 640 / cw; step *= scale; gap *= scale; cw = 640; }
            double chw = Math.Min(66, step - 8);
            // With one surname and two given values, n = 3 and cw = 160 + 30 + 66 = 256, so there
            // is no scaling. ox = max(40, min(270, 424)) = 270, placing the cells at 270, 380 and
            // 460. The row is centred near 398 but clamped to stay between 40 and 680.
            double ox = Math.Max(40, Math.Min(398 - cw / 2, 680 - cw));
            var cells = new double[n];
            for (int i = 0; i < n; i++) cells[i] = ox + i * step + (i >= f ? gap - step : 0);

            for (int i = 0; i < n; i++)
            {
                bool inSurname = i < f;
                // A glyph comes from the matching character array only when that array is long
                // enough. Otherwise the cell shows the number itself in dim.
                int v = inSurname ? fam[i] : giv[i - f];
                string glyph = inSurname ? (famChars != null && i < famChars.Length ? famChars[i] : null) :
                                  (givChars != null && i - f < givChars.Length ? givChars[i - f] : null);
                double x = cells[i];
                double mx = x + chw / 2;
                PcRect(c, x, 150, chw, 66, PcDeep, Ink, 1);
                if (!string.IsNullOrEmpty(glyph)) PcText(c, mx, 197, glyph, 38, Ink, font: PcHan);
                else PcText(c, mx, 193, v.ToString(), 26, Dim);
                PcText(c, mx, 238, v.ToString(), 17, Rose);
            }

            // These are the midpoints of the surname span and the given-name span, used for the
            // labels and sum lines.
            double fmx = f > 0 ? (cells[0] + cells[f - 1] + chw) / 2 : 0;
            double gmx = g > 0 ? (cells[f] + cells[n - 1] + chw) / 2 : 0;
            if (f > 0) PcText(c, fmx, 92, "фамилия · 姓", 11, Dim);
            if (g > 0) PcText(c, gmx, 92, "имя · 名", 11, Dim);
            if (f > 0)
            {
                // The bracket path rises from 138 to 128, runs across the surname span inset 5px
                // at each end, and drops back down.
                PcPath(c, "M" + PcF(cells[0] + 5) + ",138 L" + PcF(cells[0] + 5) + ",128 L" + PcF(cells[f - 1] + chw - 5) + ",128 L" + PcF(cells[f - 1] + chw - 5) + ",138",
                    null, Rose, 1.1);
                // The terms are the fam values as given, while the result shown is the tian
                // argument.
                PcRuns(c, fmx, 122, 13, 1, false, null, PcR("天格", Rose), PcR(" небо = " + string.Join("+", fam) + " = " + tian, Rose));
            }
            if (g > 0)
            {
                PcPath(c, "M" + PcF(cells[f] + 5) + ",138 L" + PcF(cells[f] + 5) + ",128 L" + PcF(cells[n - 1] + chw - 5) + ",128 L" + PcF(cells[n - 1] + chw - 5) + ",138",
                    null, Rose, 1.1);
                PcRuns(c, gmx, 122, 13, 1, false, null, PcR("地格", Rose), PcR(" земля = " + string.Join("+", giv) + " = " + di, Rose));
            }

            // The person bracket runs from 20px left of the last surname cell's centre to 20px
            // right of the first given cell's centre. When one side is empty, it falls back to the
            // other side's cell.
            double pl = f > 0 ? cells[f - 1] + chw / 2 - 20 : cells[0], pr = g > 0 ? cells[f] + chw / 2 + 20 : cells[f - 1] + chw / 2 + 20;
            PcPath(c, "M" + PcF(pl) + ",268 L" + PcF(pl) + ",278 L" + PcF(pr) + ",278 L" + PcF(pr) + ",268",
                null, Gold, 1.4).Effect = PcGlow(Gold, 8, 0.8);
            PcRuns(c, (pl + pr) / 2, 294, 13, 1, false, null,
                PcR("人格", Gold), PcR(" человек = " + (f > 0 ? fam[f - 1] : 0) + "+" + (g > 0 ? giv[0] : 0) + " = " + ren, Gold));

            // The total bracket spans the whole row, inset 13px at each end.
            double tl = cells[0] + 13, tr = cells[n - 1] + chw - 13;
            PcPath(c, "M" + PcF(tl) + ",318 L" + PcF(tl) + ",328 L" + PcF(tr) + ",328 L" + PcF(tr) + ",318",
                null, Ink, 1.1);
            PcRuns(c, (tl + tr) / 2, 344, 13, 1, false, null,
                PcR("总格", Ink), PcR(" целое = " + tian + "+" + di + " = " + zong, Ink));

            // The outer grid lists every cell except the two that form the person grid. For
            // surname [a, b] and given name [c, d], only a and d are listed.
            var waiCells = new List<string>();
            for (int i = 0; i < n; i++)
            {
                if (i == f - 1) continue;
                if (g > 0 && i == f) continue;
                bool inSurname = i < f;
                string glyph = inSurname ? (famChars != null && i < famChars.Length ? famChars[i] : null) :
                                  (givChars != null && i - f < givChars.Length ? givChars[i - f] : null);
                int v = inSurname ? fam[i] : giv[i - f];
                waiCells.Add((string.IsNullOrEmpty(glyph) ? "" : glyph + " ") + v);
            }
            PcText(c, 360, 386, "外格 внешнее = 总格 − 人格 = " + zong + " − " + ren + " = " + wai +
                (waiCells.Count > 0 ? "  (" + string.Join(" + ", waiCells) + ")" : ""), 13, Ink);
            // Each base shows its last digit, Math.Abs(n) % 10, which is the same digit CnWuOf
            // uses to choose the element.
            PcText(c, 360, 412, "三才: 天 " + tian + " → " + Math.Abs(tian) % 10 + " " + CnWuHan[CnWuOf(tian)] + " " + CnWuRu[CnWuOf(tian)] +
                " · 人 " + ren + " → " + Math.Abs(ren) % 10 + " " + CnWuHan[CnWuOf(ren)] + " " + CnWuRu[CnWuOf(ren)] +
                " · 地 " + di + " → " + Math.Abs(di) % 10 + " " + CnWuHan[CnWuOf(di)] + " " + CnWuRu[CnWuOf(di)], 12.5, Dim);
            PcText(c, 360, 436, "черты по словарю Канси: ключ 扌 считается как 手 — четыре черты", 11, Dim);
            PcCaption(c, 720, 458, "Пять решёток имени: небо " + tian + ", человек " + ren + ", земля " + di + ", целое " + zong + ", внешнее " + wai + "; три основы — " +
                CnWuRu[CnWuOf(tian)] + ", " + CnWuRu[CnWuOf(ren)] + ", " + CnWuRu[CnWuOf(di)] + ".");
            return c;
        }

        // заливка ячейки сравнения по её букве
        static Color? CmpFill(char m)
        {
            // Rose is drawn at alpha 128 and gold at 112. Any other letter gets no fill.
            switch (m)
            {
                case 'Р': return Color.FromArgb(128, Rose.R, Rose.G, Rose.B);
                case 'Д': return Color.FromArgb(112, Gold.R, Gold.G, Gold.B);
                case 'Н': return LeafDeep;
                case 'С': return CmpDark;
                default: return null;
            }
        }

        // цвет текста ячейки сравнения по её букве
        static Color CmpInk(char m)
        {
            // Only 'С' and 'З' change the text colour; every other letter uses Ink.
            switch (m)
            {
                case 'С': return Dim;
                case 'З': return Rose;
            }
            return Ink;
        }

        // короткое имя для подписи: целиком до 16 знаков, иначе первое и последнее слово
        public static string CmpShort(string name)
        {
            // Splitting with RemoveEmptyEntries collapses runs of spaces. Four five-letter words
            // join to 23 characters, over 16, so first plus last word (11 characters) is returned.
            // If that pair is over 18, only the last word is returned, whatever its length.
            var parts = (name ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string s = string.Join(" ", parts);
            if (s.Length <= 16) return s;
            s = parts[0] + " " + parts[parts.Length - 1];
            return s.Length > 18 ? parts[parts.Length - 1] : s;
        }
    }
}
