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
        // ==================================================================
        //  Pythagorean numerology: the circle of nine numbers, the tetractys
        //  with the pentagram, and the name worked into numbers.
        // ==================================================================

        /// <summary>
        /// The circle of the nine numbers with 9 at the top and 1–8 clockwise, the triangle 3–6–9
        /// and the hexad 1–4–2–8–5–7 inside. The person's numbers are gold, the root of the path
        /// is ringed and glows, and each master number sits beside its root with an arrow to it.
        /// </summary>
        public static FrameworkElement PynCircle9(HashSet<int> hot, int pathRoot, HashSet<int> masters, string person)
        {
            const double w = 680, h = 720, cx = 340, cy = 370, R = 190;
            string[] names = { "", "монада", "диада", "триада", "тетрада", "пентада", "гексада", "гептада", "огдоада", "эннеада" };
            var cv = New(w, h);
            PynRect(cv, 6, 6, w - 12, h - 12, null, Hair);
            PynText(cv, cx, 36, "КРУГ ДЕВЯТИ ЧИСЕЛ", 18, Gold, 'm', false, false, 2.0);
            // 9 closes the circle at the top (i = 0), so n sits at index n mod 9.
            var node = new Point[10];
            for (int n = 1; n <= 9; n++) node[n] = OnCircle(cx, cy, R, n % 9, 9);

            // Rings and chords go on a layer that keeps clear of the nodes and the centre disc.
            var holes = Enumerable.Range(1, 9).Select(n => Tuple.Create(node[n], 34.0)).ToList();
            holes.Add(Tuple.Create(new Point(cx, cy), 56.0));
            var ink = PynUnder(cv, holes);
            PynCircle(cv, cx, cy, 292, null, Gold, 5, PynDash(5, 1.2, 4.8));
            PynCircle(cv, cx, cy, 284, null, Gold, 0.8);
            PynCircle(ink, cx, cy, R, null, PynInkLine, 1.3);
            PynPoly(ink, new[] { node[3], node[6], node[9] }, A(22, Ink), Gold, 1.1, true);
            PynPoly(ink, new[] { node[1], node[4], node[2], node[8], node[5], node[7] }, null, Rose, 0.9, true);

            for (int n = 1; n <= 9; n++)
            {
                var p = node[n];
                bool mine = hot != null && hot.Contains(n), root = n == pathRoot;
                var disc = PynCircle(cv, p.X, p.Y, 30, mine ? PynHot : PynPaper, mine ? Gold : PynInkLine,
                    root ? 2.4 : mine ? 1.6 : 1.2);
                if (root)
                {
                    PynGlow(disc, Gold, 18, 0.85);
                    PynCircle(cv, p.X, p.Y, 38, null, Gold, 1.2, PynDash(1.2, 4, 3));
                }
                PynText(cv, p.X, p.Y + 9, n.ToString(), 24, mine ? Gold : Ink, 'm', false, mine);
                // The Greek name of the number runs along the circle; in the lower half it is turned
                // by 180° so that it never reads upside down.
                double rot = 40 * (n % 9) % 180;
                if (rot > 90) rot -= 180;
                var at = OnCircle(cx, cy, 246, n % 9, 9);
                PynTextRot(cv, at.X, at.Y + 4, names[n], 11.5, mine ? Gold : Dim, rot);
            }

            // A master number stands just outside the circle, a little clockwise of its root.
            foreach (int m in new[] { 11, 22, 33 })
            {
                if (masters == null || !masters.Contains(m)) continue;
                int n = m / 11 * 2;
                double a = (-90 + 40 * (n % 9) + 17) * Math.PI / 180;
                var b = new Point(cx + 216 * Math.Cos(a), cy + 216 * Math.Sin(a));
                var bubble = PynCircle(cv, b.X, b.Y, 17, PynHot, Gold, 1.4);
                PynGlow(bubble, Gold, 10, 0.6);
                PynText(cv, b.X, b.Y + 5, m.ToString(), 14, Gold, 'm', false, true);
                var to = node[n] - b;
                double len = to.Length;
                PynArrow(cv, b.X + to.X / len * 19, b.Y + to.Y / len * 19,
                    node[n].X - to.X / len * 33, node[n].Y - to.Y / len * 33, Gold, 1.1);
            }

            PynCircle(cv, cx, cy, 52, PynPaper, Gold, 1);
            PynText(cv, cx, cy - 18, "путь", 12, Dim, 'm', true);
            if (pathRoot >= 1 && pathRoot <= 9)
                PynGlow(PynText(cv, cx, cy + 20, pathRoot.ToString(), 34, Gold, 'm', false, true), Gold, 12, 0.8);

            PynRich(cv, cx, h - 42, new[]
            {
                Tuple.Create("●", Gold), Tuple.Create(" числа человека    ", Dim),
                Tuple.Create("◎", Gold), Tuple.Create(" корень пути    ", Dim),
                Tuple.Create("11 → 2", Gold), Tuple.Create(" мастер-число у корня    ", Dim),
                Tuple.Create("△", Gold), Tuple.Create(" 3–6–9    ", Dim),
                Tuple.Create("⬡", Rose), Tuple.Create(" 1–4–2–8–5–7", Dim),
            }, 11);
            // The caption is scaled down when it is wider than the frame.
            double size = 11.5 * Math.Min(1, (w - 40) / Math.Max(1, PynWidth(person, 11.5, true)));
            PynText(cv, cx, h - 20, person, size, Gold, 'm', true);
            return cv;
        }

        /// <summary>
        /// The decade twice: the tetractys (ten points in rows of 1, 2, 3, 4) and the pentagram,
        /// whose five tips carry the odd numbers and five inner angles the even ones. The person's
        /// digits are gold; 10, the decade itself, is red.
        /// </summary>
        public static FrameworkElement PynDecade(HashSet<int> hot)
        {
            const double w = 760, h = 486;
            var cv = New(w, h);
            PynRect(cv, 6, 6, w - 12, h - 12, null, Hair);
            PynText(cv, w / 2, 36, "ТЕТРАКТИС И ПЕНТАГРАММА", 18, Gold, 'm', false, false, 2.0);
            PynLine(cv, w / 2, 66, w / 2, 414, Hair, 0.8, PynDash(0.8, 2, 4));

            // Tetractys: row r holds r + 1 points, 84 apart; point k of row r is number r(r+1)/2 + k + 1.
            var tp = new Point[11];
            for (int r = 0, n = 1; r < 4; r++)
                for (int k = 0; k <= r; k++, n++)
                    tp[n] = new Point(200 + (k - r / 2.0) * 84, 124 + 80 * r);
            PynPoly(cv, new[] { new Point(200, 70), new Point(24, 398), new Point(376, 398) }, PynDeep, Gold, 1.1, true);

            // Pentagram: point j lies at −90° + 36°·j, on the tips for even j and on the inner
            // pentagon (0.382 of the radius) for odd j, so walking its outline counts 1 to 10.
            const double px = 565, py = 240, pr = 132;
            var sp = new Point[11];
            for (int j = 0; j < 10; j++)
            {
                double a = (-90 + 36 * j) * Math.PI / 180, rr = j % 2 == 0 ? pr : pr * 0.381966;
                sp[j + 1] = new Point(px + rr * Math.Cos(a), py + rr * Math.Sin(a));
            }
            var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
            ring.Children.Add(new EllipseGeometry(new Point(px, py), pr + 34, pr + 34));
            ring.Children.Add(new EllipseGeometry(new Point(px, py), pr + 28, pr + 28));
            PynPath(cv, ring, PynDeep, PynInkLine, 0.8);

            // The lattice of the tetractys and the lines of the star stay clear of the points.
            var holes = Enumerable.Range(1, 10).Select(n => Tuple.Create(tp[n], 26.0))
                .Concat(Enumerable.Range(1, 10).Select(n => Tuple.Create(sp[n], n % 2 == 1 ? 24.0 : 19.0)));
            var ink = PynUnder(cv, holes);
            for (int r = 0, n = 1; r < 3; r++)
                for (int k = 0; k <= r; k++, n++)
                {
                    PynLine(ink, tp[n].X, tp[n].Y, tp[n + r + 1].X, tp[n + r + 1].Y, PynInkLine, 0.7);
                    PynLine(ink, tp[n].X, tp[n].Y, tp[n + r + 2].X, tp[n + r + 2].Y, PynInkLine, 0.7);
                    PynLine(ink, tp[n + r + 1].X, tp[n + r + 1].Y, tp[n + r + 2].X, tp[n + r + 2].Y, Hair, 0.7);
                }
            PynPoly(ink, new[] { sp[1], sp[5], sp[9], sp[3], sp[7] }, null, Gold, 1.2, true);

            for (int n = 1; n <= 10; n++)
            {
                DecadePoint(cv, tp[n], 22, n, hot);
                DecadePoint(cv, sp[n], n % 2 == 1 ? 20 : 15, n, hot);
            }
            PynText(cv, px, py + 4, "ὑγίεια", 10.5, Dim, 'm', true);

            PynRich(cv, 200, 432, new[]
            {
                Tuple.Create("1", Gold), Tuple.Create(" точка · ", Dim), Tuple.Create("2", Gold), Tuple.Create(" линия · ", Dim),
                Tuple.Create("3", Gold), Tuple.Create(" плоскость · ", Dim), Tuple.Create("4", Gold), Tuple.Create(" тело", Dim),
            }, 11.5);
            PynText(cv, 200, 452, "1 + 2 + 3 + 4 = 10", 13, Ink, 'm', true);
            PynText(cv, px, 432, "нечётные — на лучах, чётные — во внутренних углах", 11.5, Dim, 'm', true);
            PynText(cv, px, 452, "5 = 2 + 3: первое чётное и первое нечётное", 13, Ink, 'm', true);
            PynText(cv, w / 2, h - 16, "золотом — цифры человека; 10 — декада, возвращение к единице", 11, Gold, 'm', true);
            return cv;
        }

        /// <summary>A numbered point of the decade: gold when the person has the digit, red for 10.</summary>
        private static void DecadePoint(Canvas cv, Point p, double r, int n, HashSet<int> hot)
        {
            bool mine = n <= 9 && hot != null && hot.Contains(n), ten = n == 10;
            var disc = PynCircle(cv, p.X, p.Y, r, mine ? PynHot : PynPaper, mine ? Gold : ten ? Rose : PynInkLine,
                mine ? 1.6 : 1.1, ten ? PynDash(1.1, 3, 2) : null);
            if (mine) PynGlow(disc, Gold, 10, 0.6);
            PynText(cv, p.X, p.Y + r * 0.3, n.ToString(), r * 0.8, mine ? Gold : ten ? Rose : Ink, 'm', false, mine);
        }

        /// <summary>
        /// The name worked into numbers: the date with the path at its end, the day line, then
        /// for each row its label, the letters in cells with their values under them (vowels in
        /// dark cells and red), a bracket and the sum under each word, and the row's summary with
        /// its master numbers in gold. The canvas grows with the longest line.
        /// </summary>
        public static FrameworkElement PynNameNumbers(string title, string dateLine, string path, string dayLine, List<PynNameRow> rows)
        {
            const double cell = 24, gap = 22, step = 140, top = 146;
            var masters = new HashSet<int> { 11, 22, 33 };
            rows = rows ?? new List<PynNameRow>();
            // A word takes its letters' cells, or the width of its sum when that is wider.
            var blocks = rows.Select(row => row.Words.Select(word =>
            {
                int sum = word.Sum(t => t.Item2), root = Numerograph.Core.Num.Reduce(sum);
                string text = root == sum ? sum.ToString() : sum + " → " + root;
                return Tuple.Create(Math.Max(word.Count * cell, PynWidth(text, 13, false, true) + 6), text, masters.Contains(root));
            }).ToList()).ToList();

            double widest = new[] { PynWidth(title, 17), PynWidth(dateLine + "  " + path, 15), PynWidth(dayLine, 12, true) }.Max();
            for (int i = 0; i < rows.Count; i++)
                widest = Math.Max(widest, Math.Max(PynWidth(rows[i].Label, 13, true), PynWidth(rows[i].Summary, 12)));
            for (int i = 0; i < rows.Count; i++)
                widest = Math.Max(widest, blocks[i].Sum(b => b.Item1) + gap * Math.Max(0, blocks[i].Count - 1));
            double w = Math.Max(720, Math.Ceiling(widest) + 80);
            double h = top + Math.Max(0, rows.Count - 1) * step + 114 + 30;

            var cv = New(w, h);
            PynRect(cv, 6, 6, w - 12, h - 12, null, Hair);
            PynText(cv, w / 2, 36, title, 17, Gold);
            PynRich(cv, w / 2, 66, new[] { Tuple.Create(dateLine + "  ", Ink), Tuple.Create(path, Gold) }, 15);
            PynMarked(cv, w / 2, 90, dayLine, 12, Dim, Gold, masters, 'm', true);
            PynText(cv, w / 2, 112, "тёмные клетки и красные числа — гласные (душа), светлые — согласные (личность); под скобкой — сумма слова",
                10.5, Dim, 'm', true);

            double y = top;
            for (int i = 0; i < rows.Count; i++, y += step)
            {
                if (i > 0) PynLine(cv, 40, y - 24, w - 40, y - 24, Hair, 0.8, PynDash(0.8, 3, 4));
                PynText(cv, 40, y, rows[i].Label, 13, Ink, 's', true);
                double x = 40;
                for (int j = 0; j < rows[i].Words.Count; j++)
                {
                    var word = rows[i].Words[j];
                    var block = blocks[i][j];
                    // Letters are centred in the block when the sum is the wider of the two.
                    double lx = x + (block.Item1 - word.Count * cell) / 2;
                    foreach (var letter in word)
                    {
                        PynRect(cv, lx, y + 12, cell, 28, letter.Item3 ? PynDeep : PynPaper, PynInkLine, 0.7);
                        PynText(cv, lx + cell / 2, y + 32, letter.Item1.ToString(), 16, Ink);
                        PynText(cv, lx + cell / 2, y + 56, letter.Item2.ToString(), 12, letter.Item3 ? Rose : Dim);
                        lx += cell;
                    }
                    double x0 = x + 2, x1 = x + block.Item1 - 2;
                    PynPoly(cv, new[] { new Point(x0, y + 62), new Point(x0, y + 68), new Point(x1, y + 68), new Point(x1, y + 62) },
                        null, Gold, 0.8, false);
                    var sum = PynText(cv, (x0 + x1) / 2, y + 88, block.Item2, 13, block.Item3 ? Gold : Ink, 'm', false, true);
                    if (block.Item3) PynGlow(sum, Gold, 10, 0.9);
                    x += block.Item1 + gap;
                }
                PynMarked(cv, 40, y + 114, rows[i].Summary, 12, Ink, Gold, masters, 's');
            }
            return cv;
        }
    }
}
