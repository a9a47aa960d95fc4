/*
 * Builds vector diagrams as WPF Canvas elements for karmic name letters, digit strength, the Lo
 * Shu square, its eight arrows, a personal date grid and the eight-direction compass. The small Pc
 * helpers create a TextBlock or Rectangle, measure and position it by absolute canvas coordinates,
 * and add it to the canvas in one call. Each public builder gets a sized canvas from New, draws a
 * frame, and places every cell, line and label at computed coordinates. Z-order is the order of
 * Children.Add calls, so later shapes paint over earlier ones.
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
    /// <summary>
    /// Редакционные схемы книги как векторные FrameworkElement.
    /// Всё в натуральной ширине.
    /// </summary>
    public static partial class Schemes
    {
        internal static Brush PcDeep { get { return A(0x16, Ink); } }
        internal static Brush PcHotFill { get { return A(0x40, Gold); } }
        internal static Color PcA(byte a, Color c) { return Color.FromArgb(a, c.R, c.G, c.B); }
        internal static DropShadowEffect PcGlow(Color c, double blur = 14, double op = 0.8) { return new DropShadowEffect { BlurRadius = blur, ShadowDepth = 0, Color = c, Opacity = op }; }
        /// <summary>
        /// Puts a thin space (wide) or a hair space between every character to letter-space
        /// headings; for example "ЮГ" becomes Ю, thin space, Г. Null or empty input is returned
        /// unchanged.
        /// </summary>
        internal static string PcSpaced(string s, bool wide = true) { return string.IsNullOrEmpty(s) ? s : string.Join(wide ? "\u2009" : "\u200A", s.Select(ch => ch.ToString())); }

        /// <summary>
        /// Anchor selects horizontal alignment against x: 0 start, 1 middle (the default), 2 end; y
        /// is the baseline. Returns null and adds nothing when the string is null or empty, so
        /// callers that set an Effect on the result check for null first.
        /// </summary>
        internal static TextBlock PcText(Canvas c, double x, double y, string s, double size, Color col, int anchor = 1, bool italic = false, FontFamily font = null, bool bold = false, bool glow = false)
        {
            if (string.IsNullOrEmpty(s)) return null;
            var tb = PcBlock(size, italic, font, bold);
            tb.Foreground = B(col);
            if (glow) tb.Effect = PcGlow(col, 12, 0.8);
            tb.Text = s;
            PcPlace(c, tb, x, y, anchor);
            return tb;
        }

        /// <summary>
        /// Builds one TextBlock from several differently coloured Runs so that a mixed-colour label
        /// is measured and anchored as a single unit; runs with empty text are skipped, but the
        /// block is still placed even if none remain.
        /// </summary>
        internal static TextBlock PcRuns(Canvas c, double x, double y, double size, int anchor, bool italic, FontFamily ff, params Tuple<string, Color>[] runs)
        {
            var tb = PcBlock(size, italic, ff, false);
            foreach (var rn in runs)
            {
                if (string.IsNullOrEmpty(rn.Item1)) continue;
                tb.Inlines.Add(new System.Windows.Documents.Run(rn.Item1) { Foreground = B(rn.Item2) });
            }
            PcPlace(c, tb, x, y, anchor);
            return tb;
        }

        internal static Tuple<string, Color> PcR(string s, Color c) { return Tuple.Create(s, c); }

        /// <summary>
        /// Text is made invisible to hit testing, so labels drawn over cells never catch mouse
        /// input meant for the shapes beneath them.
        /// </summary>
        private static TextBlock PcBlock(double size, bool italic, FontFamily ff, bool bold)
        {
            return new TextBlock
            {
                FontSize = size,
                FontFamily = ff ?? PcSerif,
                FontStyle = italic ? FontStyles.Italic : FontStyles.Normal,
                FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal,
                IsHitTestVisible = false
            };
        }

        /// <summary>
        /// Converts an anchor and baseline position into Canvas Left/Top. The block must be
        /// measured first because it is not yet in a layout pass, so DesiredSize would otherwise be
        /// zero.
        /// </summary>
        private static void PcPlace(Canvas c, TextBlock tb, double x, double y, int anchor)
        {
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var w = tb.DesiredSize.Width;
            // FontFamily.Baseline is the baseline's distance from the top as a fraction of the em
            // size; 0.9 is used when the family reports none.
            var bl = tb.FontFamily.Baseline > 0 ? tb.FontFamily.Baseline : 0.9;
            double left;
            switch (anchor)
            {
                case 2: left = x - w; break;      // end
                case 1: left = x - w / 2; break;  // middle
                default: left = x; break;         // start
            }
            Canvas.SetLeft(tb, left);
            // Example: size 20 with fallback baseline 0.9 sets Top 18 above y, so the glyph
            // baseline sits on y.
            Canvas.SetTop(tb, y - bl * tb.FontSize);
            c.Children.Add(tb);
        }

        /// <summary>
        /// Draws text rotated -90 degrees so it reads bottom to top. With the default transform
        /// origin at the top-left, the text's width runs upward and its height runs rightward.
        /// </summary>
        internal static void PcTextUp(Canvas c, double x, double y, string s, double size, Color col, bool middle = false)
        {
            var tb = PcBlock(size, false, null, false);
            tb.Text = s;
            tb.Foreground = B(col);
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var asc = tb.FontFamily.Baseline * size;
            var w = tb.DesiredSize.Width;
            tb.RenderTransform = new RotateTransform(-90);
            // Shifting left by the ascent makes the rotated baseline fall on x.
            Canvas.SetLeft(tb, x - asc);
            // The rotated text extends upward from Top, so adding half the width centres it
            // vertically on y when middle is set; otherwise it ends at y.
            Canvas.SetTop(tb, middle ? y + w / 2 : y);
            c.Children.Add(tb);
        }

        /// <summary>
        /// Mirror of PcTextUp: rotating +90 degrees makes the text read top to bottom, with its
        /// width running downward and its height running leftward.
        /// </summary>
        internal static void PcTextDown(Canvas c, double x, double y, string s, double size, Color col)
        {
            var tb = PcBlock(size, false, null, false);
            tb.Text = s;
            tb.Foreground = B(col);
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var asc = tb.FontFamily.Baseline * size;
            var w = tb.DesiredSize.Width;
            tb.RenderTransform = new RotateTransform(90);
            // Adding the ascent puts the baseline on x, and subtracting half the width always
            // centres the text on y.
            Canvas.SetLeft(tb, x + asc);
            Canvas.SetTop(tb, y - w / 2);
            c.Children.Add(tb);
        }

        internal static Rectangle PcRect(Canvas c, double x, double y, double w, double h, Brush fill, Color stroke, double thick)
        {
            // Width and Height are clamped at zero because WPF rejects negative sizes with an
            // exception.
            var r = new Rectangle { Width = Math.Max(0, w), Height = Math.Max(0, h), Fill = fill, Stroke = B(stroke), StrokeThickness = thick };
            Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
            c.Children.Add(r);
            return r;
        }

        // ---------------- Кармические буквы и силы ----------------

        /// <summary>Буквы имени по словам: тёмные клетки — гласные, светлые — согласные; под словом — его сумма, кармические суммы красным.</summary>
        public static FrameworkElement KrmLetters(string title, IList<KrmNameSection> sections)
        {
            // The canvas width follows the longest section: 26 px per letter cell plus a 14 px gap
            // between words. For example, words of 5 and 4 letters give 9*26 + 14 = 248, so the
            // width is Max(740, 328) = 740.
            double widest = 0;
            foreach (var sec in sections)
            {
                widest = Math.Max(widest, sec.Words.Sum(word => word.Count) * 26 + Math.Max(0, sec.Words.Count - 1) * 14);
            }
            var width = Math.Max(740, widest + 80);
            // Each section takes 172 px, plus a header and legend margin. Two sections give 96 +
            // 172 + 128 + 38 = 434. An empty list gives 90, because the section term becomes -172.
            double h = 96 + (sections.Count - 1) * 172 + 128 + 38;
            var c = New(width, h);
            KrmFrame(c, width, h);
            PynText(c, width / 2, 38, title, 16, Gold, 'm', false, false, 0, null);
            PynText(c, width / 2, 56, "тёмные клетки — гласные (душа), светлые — согласные (личность); красным — кармические суммы", 10.5, Dim, 'm', true, false, 0, null);
            var y = 96.0;
            foreach (var sec in sections)
            {
                PynText(c, 40, y, sec.Label, 12, Ink, 's', true, false, 0, null);
                var x = 40.0;
                for (var j = 0; j < sec.Words.Count; j++)
                {
                    var word = sec.Words[j];
                    var x0 = x;
                    foreach (var letter in word)
                    {
                        // Item3 chooses the dark cell and the rose number; Item1 is the letter and
                        // Item2 is its number.
                        PynRect(c, x, y + 10, 26, 26, letter.Item3 ? PynDeep : PynPaper, PynInkLine, 0.7, null);
                        PynText(c, x + 13, y + 28, letter.Item1.ToString(), 14, Ink, 'm', false, false, 0, null);
                        PynText(c, x + 13, y + 51, letter.Item2.ToString(), 12, letter.Item3 ? Rose : Ink, 'm', false, false, 0, null);
                        x += 26;
                    }
                    var x1 = x;
                    // Draws an open bracket under the word's cells, inset 2 px at each end so that
                    // brackets of adjacent words do not touch.
                    PynPoly(c, new[] { new Point(x0 + 2, y + 60), new Point(x0 + 2, y + 66), new Point(x1 - 2, y + 66), new Point(x1 - 2, y + 60) }, null, Gold, 0.8, false);
                    // A word with no matching entry in Sums is shown as 0. Sums found in KrmDebts
                    // are drawn in rose with a glow.
                    var sum = j < sec.Sums.Count ? sec.Sums[j] : 0;
                    var debt = KrmDebts.Contains(sum);
                    var tb = PynText(c, (x0 + x1) / 2, y + 82, sum.ToString(), 13, debt ? Rose : Ink, 'm', false, debt, 0, null);
                    if (debt) PynGlow(tb, Rose, 10, 0.9);
                    // The 14 px gap after each word matches the width formula above.
                    x += 14;
                }
                // The two summary lines of the section are drawn with every number found in
                // KrmDebts highlighted in rose.
                PynMarked(c, 40, y + 110, sec.Line1, 12, Ink, Rose, KrmDebts, 's', false);
                PynMarked(c, 40, y + 128, sec.Line2, 12, Ink, Rose, KrmDebts, 's', false);
                y += 172;
            }
            return c;
        }

        /// <summary>Сила цифр 1–9 по строкам: точка — одна буква, пустой круг — урок, двойной — цифры нет и в дате.</summary>
        public static FrameworkElement KrmForce(string title, IList<KrmForceRow> rows)
        {
            // Each row takes 130 px including a 10 px gap that the last row does not need, plus
            // room for the title and the two legend lines. Two rows give 92 + 260 - 10 + 36 + 18 +
            // 24 = 420.
            double h = 92 + rows.Count * 130 - 10 + 36 + 18 + 24;
            var c = New(720, h);
            KrmFrame(c, 720, h);
            PynText(c, 360, 38, title, 16, Gold, 'm', false, false, 0, null);
            for (var d = 1; d <= 9; d++)
            {
                // The header x, 172.5 + 55*d, equals the centre of digit column d (200 + 55*(d-1)
                // + 27.5), so for d = 1 it is 227.5.
                PynText(c, 172.5 + 55 * d, 76, d.ToString(), 18, Rose, 'm', false, false, 0, null);
            }
            var y = 92.0;
            foreach (var row in rows)
            {
                PynText(c, 186, y + 64, row.Label1, 12, Ink, 'e', false, false, 0, null);
                PynText(c, 186, y + 80, row.Label2, 11, Dim, 'e', false, false, 0, null);
                for (var g = 1; g <= 9; g++)
                {
                    double x = 200 + 55 * (g - 1);
                    var mid = x + 27.5;
                    PynRect(c, x, y, 55, 120, g % 2 == 1 ? PynDeep : PynPaper, PynInkLine, 0.6, null);
                    // Force and DateHas are indexed by the digit itself, 1 through 9, so both
                    // arrays need at least ten entries.
                    var force = row.Force[g];
                    if (force == 0)
                    {
                        // A missing DateHas array is treated like a zero in the date, so every
                        // missing digit then gets the double circle.
                        var twice = row.DateHas == null || row.DateHas[g] == 0;
                        PynCircle(c, mid, y + 60, 14, null, Rose, 1.4, null);
                        if (twice) PynCircle(c, mid, y + 60, 19, null, Rose, 0.9, null);
                        PynText(c, mid, y + 112, twice ? "урок ×2" : "урок", 10, Rose, 'm', true, false, 0, null);
                    }
                    else
                    {
                        // A force of 5 or more turns the dots rose. A force of 9 or more switches
                        // to three smaller, tighter columns so the dots still fit the 55 px cell.
                        var hot = force >= 5;
                        var cols = force > 8 ? 3 : 2;
                        var radius = cols == 3 ? 5.5 : 6.5;
                        var step = cols == 3 ? 15.5 : 19.0;
                        // No more than five rows of dots are drawn. Force 7 gives 7 dots in 2
                        // columns over 4 rows; force 20 is capped at 15 dots in 3 columns. The
                        // numeric value under the dots still shows the full count.
                        var dots = Math.Min(force, cols * 5);
                        for (var q = 0; q < dots; q++)
                        {
                            // q % cols picks the column and q / cols picks the row, 20 px apart.
                            var dx = cols == 3 ? 12 + q % 3 * step : 18 + q % 2 * step;
                            PynCircle(c, x + dx, y + 16 + 20 * (q / cols), radius, B(hot ? Rose : Ink), null, 1, null);
                        }
                        PynText(c, mid, y + 112, force.ToString(), 12, Ink, 'm', false, false, 0, null);
                    }
                }
                y += 130;
            }
            PynText(c, 360, y + 26, "точка — одна буква; пустой круг — недостающая цифра (урок); двойной круг — её нет и в дате", 10.5, Dim, 'm', true, false, 0, null);
            PynText(c, 360, y + 44, "красные точки — избыток силы: скрытая страсть имени", 10.5, Dim, 'm', true, false, 0, null);
            return c;
        }

        // ---------------- Квадрат Ло Шу ----------------

        /// <summary>Сетка 3×3: золотая цифра — есть в сетке; подписи сторон, областей и стихий.</summary>
        public static FrameworkElement LsSquare(int[] cnt, int gua)
        {
            // The frame is 30 px shorter than the canvas, leaving space below it for the caption
            // at y 606.
            const double w = 700, h = 630;
            var c = New(w, h);
            PcFrame(c, w, h - 30);
            PcText(c, w / 2, 36, PcSpaced("КВАДРАТ ЛО ШУ · ", true) + "洛書", 12, Rose, 1);
            PcText(c, w / 2, 70, PcSpaced("ЮГ", true), 12, Rose, 1);
            PcText(c, w / 2, 526, PcSpaced("СЕВЕР", true), 12, Rose, 1);
            PcTextUp(c, 124, 290, PcSpaced("ВОСТОК", true), 12, Rose, true);
            PcTextDown(c, 582, 290, PcSpaced("ЗАПАД", true), 12, Rose);
            for (var i = 0; i < 9; i++)
            {
                // LsLayout maps grid position i (row-major, column i % 3, row i / 3) to the digit
                // shown there; cnt, LsHan, LsSide, LsTri, LsElem and LsArea are all indexed by
                // that digit.
                var n = LsLayout[i];
                var x = 140 + (i % 3) * 140;
                var y = 80 + (i / 3) * 140;
                var filled = cnt[n] > 0;
                var isGua = n == gua;
                // The centre digit 5 gets its own tint. Other cells alternate in a checkerboard
                // where row + column is odd, and the remaining cells stay unfilled.
                Brush fill = n == 5 ? A(0x26, Gold) : (((i % 3) + (i / 3)) % 2 == 1 ? PcDeep : null);
                PcRect(c, x, y, 140, 140, fill, Ink, 1);
                if (isGua)
                {
                    // The Gua cell gets an inner glowing gold border inset 3 px, drawn after the
                    // cell so it paints on top.
                    var rr = PcRect(c, x + 3, y + 3, 134, 134, null, Gold, 1.6);
                    rr.Effect = PcGlow(Gold, 14, 0.8);
                }
                // A digit present in cnt is gold. An absent 5 is rose, and any other absent digit
                // uses Ink.
                PcText(c, x + 70, y + 72, n.ToString(), 46, filled ? Gold : (n == 5 ? Rose : Ink), 1);
                PcText(c, x + 14, y + 24, LsHan[n], 15, Gold, 0, false, PcHan);
                PcText(c, x + 128, y + 22, LsSide[n], 10, Dim, 2);
                if (LsTri[n].Length > 0) PcText(c, x + 126, y + 126, LsTri[n], 16, Gold, 2, false, PcSym);
                PcText(c, x + 70, y + 100, LsElem[n], 11.5, Ink, 1);
                PcText(c, x + 70, y + 118, LsArea[n], 10, Dim, 1);
                if (isGua) PcText(c, x + 14, y + 126, "Гуа", 9, Gold, 0);
            }
            // The outer border is 4 px larger on every side than the 420 px grid, which starts at
            // 140, 80.
            PcRect(c, 136, 76, 428, 428, null, Ink, 1.6);
            PcText(c, w / 2, 556, "по каждой строке, столбцу и диагонали сумма — 15; юг наверху, как на старых китайских картах", 11, Dim, 1);
            PcText(c, w / 2, 576, "золотом — цифры вашей сетки; в рамке — клетка Гуа " + gua, 11, Gold, 1, true);
            PcCaption(c, w, 606, "Квадрат Ло Шу: девять клеток, их стихии, стороны и области жизни. Сумма по любой линии — пятнадцать.");
            return c;
        }

        // ---------------- Восемь стрел ----------------

        private static int LsFilled(int[] cnt, int i) { return LsArrowCells[i].Count(k => cnt[k] > 0); }

        /// <summary>Три панели (строки, столбцы, диагонали): полные стрелы — яркие линии, пустые — пунктир, неполные — бледные.</summary>
        public static FrameworkElement LsArrows(int[] cnt)
        {
            const double w = 720, h = 402;
            var c = New(w, h);
            PcFrame(c, w, h - 30);
            PcText(c, w / 2, 34, PcSpaced("ВОСЕМЬ СТРЕЛ ЛО ШУ", true), 12, Rose, 1);
            // There are three side-by-side panels of 180 px grids. Arrow index ai = p*3 + k, so
            // rows are arrows 0–2, columns 3–5 and diagonals 6–7.
            var panelX = new double[] { 50, 280, 510 };
            var panelT = new[] { "строки", "столбцы", "диагонали" };
            var panelC = new[] { Rose, Gold, Ink };
            var dim = Color.FromRgb(0xC9, 0xCF, 0xD6);
            for (var p = 0; p < 3; p++)
            {
                var px = panelX[p];
                var py = 80.0;
                for (var i = 0; i < 9; i++) // фоновая сетка
                {
                    var n = LsLayout[i];
                    var cx = px + (i % 3) * 60;
                    var cy = py + (i / 3) * 60;
                    PcRect(c, cx, cy, 60, 60, cnt[n] > 0 ? PcDeep : null, Hair, 0.9);
                    PcText(c, cx + 30, cy + 38, n.ToString(), 22, cnt[n] > 0 ? Gold : PcA(0x90, Dim));
                }
                // The diagonal panel draws only two lines, because k stops at 2 when p is 2.
                for (var k = 0; k < 3 && (p < 2 || k < 2); k++) // линии стрел
                {
                    var ai = p * 3 + k;
                    Point fPt, tPt;
                    if (p == 0) { fPt = new Point(px, py + 30 + 60 * k); tPt = new Point(px + 180, py + 30 + 60 * k); }
                    else if (p == 1) { fPt = new Point(px + 30 + 60 * k, py); tPt = new Point(px + 30 + 60 * k, py + 180); }
                    else if (k == 0) { fPt = new Point(px + 8.8, py + 8.8); tPt = new Point(px + 171.2, py + 171.2); }
                    else { fPt = new Point(px + 171.2, py + 8.8); tPt = new Point(px + 8.8, py + 171.2); }
                    // Rows and columns take a different colour per line, while the two diagonals
                    // use gold and a grey.
                    var col = p < 2 ? panelC[k] : (k == 0 ? Gold : dim);
                    var f = LsFilled(cnt, ai);
                    // Line style encodes fill: a full arrow gets a thick, glowing line, an empty
                    // arrow gets a thin dashed line, and a partial arrow gets a thick, faint line.
                    if (f == 3)
                    {
                        var ln = PcLine(c, fPt.X, fPt.Y, tPt.X, tPt.Y, PcA(0xE0, col), 3.6, null, true);
                        ln.Effect = PcGlow(col, 10, 0.8);
                    }
                    else if (f == 0) PcLine(c, fPt.X, fPt.Y, tPt.X, tPt.Y, PcA(0x90, col), 1.6, PcDash(3, 3), true);
                    else PcLine(c, fPt.X, fPt.Y, tPt.X, tPt.Y, PcA(0x55, col), 3.0, null, true);
                }
                PcText(c, px + 90, py + 220, panelT[p], 11.5, Ink, 1);
                var runs = new List<Tuple<string, Color>>();
                var arrowCount = p < 2 ? 3 : 2;
                for (var k = 0; k < arrowCount; k++)
                {
                    var ai = p * 3 + k;
                    var f = LsFilled(cnt, ai);
                    if (k > 0) runs.Add(PcR(" · ", Dim));
                    // Only diagonal labels add their cell digits, joined by hyphens. Rows and
                    // columns are identifiable from their position in the panel.
                    var label = LsArrowWord[ai] + (p == 2 ? " " + string.Join("-", LsArrowCells[ai]) : "");
                    runs.Add(PcR(label, f == 3 ? Gold : (f == 0 ? Rose : Dim)));
                }
                PcRuns(c, px + 90, py + 240, 10, 1, false, null, runs.ToArray());
            }
            PcText(c, w / 2, 350, "у этой сетки: золотом и ярко — полные стрелы, пунктиром и розовым — пустые, бледно — неполные", 10.5, Dim, 1, true);
            PcCaption(c, w, h - 24, "Восемь стрел сетки: плоскости разума, чувства и практики, мысли, воли и действия, золотая и серебряная стрелы.");
            return c;
        }

        // ---------------- Сетка человека ----------------

        /// <summary>Сетка по дате: в клетке — все цифры даты, число пути (красным) и Гуа (золотом); полные стрелы проведены линиями, пустые перечислены снизу.</summary>
        public static FrameworkElement LsPersonGrid(string date, int[] dateCnt, int[] digits, int sum, int path, int gua, bool male, int guaYear)
        {
            // cnt counts the date digits plus the path number and the Gua. dcnt omits the Gua, so
            // comparing the two shows which arrows are complete only because of the Gua. path and
            // gua must lie in 0–9, or the increments throw.
            var cnt = new int[10];
            var dcnt = new int[10];
            for (var i = 1; i <= 9; i++) cnt[i] = dcnt[i] = dateCnt[i];
            cnt[path]++;
            dcnt[path]++;
            cnt[gua]++;
            // Both empty-cell and empty-arrow checks use cnt, so a digit supplied only by the path
            // or the Gua counts as present.
            var empty = Enumerable.Range(1, 9).Where(k => cnt[k] == 0).ToList();
            var full = new List<string>();
            var emptyArrows = new List<string>();
            for (var i = 0; i < 8; i++)
            {
                if (LsFilled(cnt, i) == 3) full.Add(LsArrowWord[i] + (LsFilled(dcnt, i) == 3 ? "" : " (с Гуа)"));
                if (LsFilled(cnt, i) == 0) emptyArrows.Add(LsArrowWord[i] + " " + string.Join("-", LsArrowCells[i]));
            }
            // The canvas grows by 20 px only when an extra line is needed to list empty arrows.
            double h = emptyArrows.Count > 0 ? 584 : 564;
            var c = New(640, h + 30);
            PcFrame(c, 640, h);
            PcText(c, 320, 36, PcSpaced("СЕТКА ЛО ШУ · " + date, true), 12, Rose, 1);
            for (var i = 0; i < 9; i++)
            {
                var n = LsLayout[i];
                var x = 140 + (i % 3) * 120;
                var y = 90 + (i / 3) * 120;
                PcRect(c, x, y, 120, 120, cnt[n] > 0 ? PcDeep : null, Ink, 1);
                PcText(c, x + 10, y + 18, n + " · " + LsSide[n], 10, Dim, 0);
                // An empty cell shows only a label and skips the digit stack.
                if (cnt[n] == 0) { PcText(c, x + 60, y + 70, "пусто", 13, PcA(0x99, Gold), 1); continue; }
                var entries = new List<Color>();
                // Each occurrence in the date adds one Ink copy of the digit, followed by a rose
                // copy for the path and a gold copy for the Gua. A digit can therefore carry
                // several colours.
                for (var q = 0; q < dateCnt[n]; q++) entries.Add(Ink);
                if (n == path) entries.Add(Rose);
                if (n == gua) entries.Add(Gold);
                // The font size shrinks as copies accumulate: up to 3 copies use 32, 4 use 28, 5
                // use 23, and more use 19. Each step equals the font size.
                var fs = entries.Count <= 3 ? 32.0 : (entries.Count == 4 ? 28 : (entries.Count == 5 ? 23 : 19));
                var step = fs;
                // The copies are centred on the cell's middle. With 3 copies at step 32, they sit
                // at x + 28, x + 60 and x + 92.
                var px = x + 60 - step * (entries.Count - 1) / 2;
                for (var q = 0; q < entries.Count; q++)
                {
                    var tb = PcText(c, px + q * step, y + 72, n.ToString(), fs, entries[q], 1);
                    if (entries[q] == Gold && tb != null)
                    {
                        tb.Effect = PcGlow(Gold, 12, 0.9);
                    }
                }
                if (n == gua) PcText(c, x + 110, y + 112, "Гуа", 9, Gold, 2);
                // When the path and the Gua share a cell, the path label moves up to 100 so it
                // does not overlap the Gua label.
                if (n == path) PcText(c, x + 110, y + (n == gua ? 100 : 112), "путь", 9, Rose, 2);
            }
            for (var i = 0; i < 8; i++)
            {
                if (LsFilled(cnt, i) < 3) continue;
                // An arrow that is full in cnt but not in dcnt depends on the Gua, so it is drawn
                // dashed in gold and labelled "(с Гуа)". Arrows full from the date and path alone
                // are solid rose.
                var inGua = LsFilled(dcnt, i) < 3;
                var col = inGua ? Gold : Rose;
                var dash = inGua ? PcDash(2.5, 1.5) : null;
                var lbl = LsArrowWord[i] + (inGua ? " (с Гуа)" : "");
                // Arrow lines are offset into the lower part of each row (98.4 of 120 px) or the
                // left part of each column (16.8 px). This keeps them away from the centred
                // digits.
                if (i < 3) { var ly = 90 + i * 120 + 98.4; PcLine(c, 120, ly, 520, ly, PcA(0x80, col), 4, dash, true); PcText(c, 526, ly + 4, lbl, 11, col, 0); }
                else if (i < 6) { var lx = 140 + (i - 3) * 120 + 16.8; PcLine(c, lx, 70, lx, 470, PcA(0x80, col), 4, dash, true); PcText(c, lx, 470 + 22, lbl, 11, col, 1); }
                else if (i == 6) { PcLine(c, 128, 102, 490, 464, PcA(0x80, col), 4, dash, true); PcText(c, 490 + 6, 464 + 14, lbl, 11, col, 0); }
                else { PcLine(c, 512, 102, 150, 464, PcA(0x80, col), 4, dash, true); PcText(c, 150 - 6, 464 + 14, lbl, 11, col, 2); }
            }
            PcRect(c, 137, 87, 366, 366, null, Ink, 1.6);
            // Shows the date digits and the reduction of sum to path, then the Gua year and gender
            // used.
            PcText(c, 320, 520, "дата: " + string.Join(", ", digits) + " · путь " + sum + " → " + path
                + " · Гуа " + (male ? "мужчины " : "женщины ") + guaYear + " года = " + gua, 11.5, Ink, 1);
            PcText(c, 320, 540,
                (empty.Count > 0 ? "пустые клетки " + string.Join(", ", empty) : "пустых клеток нет")
                + " · " + (full.Count > 0 ? "полные стрелы: " + string.Join(", ", full) : "полных стрел нет"), 10.5, Dim, 1);
            if (emptyArrows.Count > 0) PcText(c, 320, 560, "пустые стрелы: " + string.Join(", ", emptyArrows), 10.5, Rose, 1);
            PcCaption(c, 640, h + 6, "Лошу-сетка: цифры даты, число пути (красным) и Гуа " + gua + " (золотом); полные стрелы проведены линиями.");
            return c;
        }

        // ---------------- Восемь направлений ----------------

        private static double LsDirAngle(string dir)
        {
            // Returns the angle in degrees for each direction name, so "юг" gets -90, to match the
            // "юг наверху" legend. Any name not listed, including "юго-восток", falls to -135.
            switch (dir)
            {
                case "юг": return -90;
                case "юго-запад": return -45;
                case "запад": return 0;
                case "северо-запад": return 45;
                case "север": return 90;
                case "северо-восток": return 135;
                case "восток": return 180;
                default: return -135;
            }
        }

        private static string LsDirShort(string dir)
        {
            // Any name not listed falls back to "ЮВ", in the same way as LsDirAngle.
            switch (dir)
            {
                case "юг": return "Ю";
                case "юго-запад": return "ЮЗ";
                case "запад": return "З";
                case "северо-запад": return "СЗ";
                case "север": return "С";
                case "северо-восток": return "СВ";
                case "восток": return "В";
                default: return "ЮВ";
            }
        }

        /// <summary>Восемь секторов по направлениям: первые четыре — благие (с заливкой), остальные — худые; в золотой рамке — лучший сектор Шэн Ци; в центре — Гуа.</summary>
        public static FrameworkElement LsCompass(int gua, string[] dirs, string[] names)
        {
            const double w = 700, h = 706 + 24;
            var c = New(w, h);
            PcFrame(c, w, h - 30);
            PcRuns(c, w / 2, 34, 12, 1, false, null,
                PcR(PcSpaced("ВОСЕМЬ НАПРАВЛЕНИЙ · ГУА " + gua + " ", true), Rose),
                PcR(LsGuaTri[gua], Rose),
                PcR(" " + PcSpaced(LsGuaName[gua].ToUpperInvariant(), true), Rose));
            // The sectors span from the inner radius ir to the outer radius R around the centre.
            // Labels sit at radius 255, and names and meanings sit at 205.
            const double cx = 350, cy = 350, R = 290, ir = 120;
            // The dirs order carries meaning: indices 0–3 are favourable and index 0 is the best.
            // names and LsDirMeaning are indexed by the same d, so they need as many entries as
            // the number of drawn sectors.
            for (var d = 0; d < 8 && d < dirs.Length; d++)
            {
                var ang = LsDirAngle(dirs[d]);
                var good = d < 4;
                var best = d == 0;
                // Each sector covers 45 degrees, centred on its direction's angle.
                var path = PcSector(c, cx, cy, ir, R, ang - 22.5, ang + 22.5,
                    good ? (best ? A(0x30, Gold) : PcDeep) : null,
                    best ? Gold : Ink, best ? 1.4 : 0.9);
                if (best) path.Effect = PcGlow(Gold, 16, 0.7);
                var p1 = PcPolar(cx, cy, 255, ang);
                var p2 = PcPolar(cx, cy, 205, ang);
                PcText(c, p1.X, p1.Y + 5, LsDirShort(dirs[d]), 15, Rose);
                PcText(c, p2.X, p2.Y + 8, names[d], 24, good ? Gold : Ink, 1, false, PcHan);
                PcText(c, p2.X, p2.Y + 34, LsDirMeaning[d], 11, good ? Ink : Dim, 1);
            }
            PcCircle(c, cx, cy, R + 14, null, Gold, 0.7);
            PcCircle(c, cx, cy, R + 20, null, Ink, 1.2);
            // There are 72 ticks, 5 degrees apart. Every ninth tick, at each 45 degrees, is a
            // major tick that runs from R + 4 to R + 20; the others span only R + 13 to R + 19.
            for (var k = 0; k < 72; k++)
            {
                var ang = k * 5.0;
                var major = k % 9 == 0;
                var p1 = PcPolar(cx, cy, major ? R + 4 : R + 13, ang);
                var p2 = PcPolar(cx, cy, major ? R + 20 : R + 19, ang);
                PcLine(c, p1.X, p1.Y, p2.X, p2.Y, Hair, 0.6);
            }
            PcCircle(c, cx, cy, 112, A(0x0C, Ink), Ink, 1);
            PcText(c, cx, cy - 30, LsGuaTri[gua], 40, Rose, 1, false, PcSym);
            var tbg = PcText(c, cx, cy + 10, gua.ToString(), 28, Gold, 1, false, null, true);
            if (tbg != null) tbg.Effect = PcGlow(Gold, 12, 0.8);
            PcText(c, cx, cy + 34, LsGuaName[gua] + " · " + LsGuaElem[gua] + " · " + LsGuaSide[gua], 11, Dim, 1);
            // Gua values 1, 3, 4 and 9 are labelled the eastern group. Every other value,
            // including any out-of-range one, is labelled western.
            PcText(c, cx, cy + 52, (gua == 1 || gua == 3 || gua == 4 || gua == 9) ? "восточная группа" : "западная группа", 10, Dim, 1);
            const double legendY = 660;
            PcRect(c, 30, legendY, 14, 10, PcDeep, Ink, 0.7);
            PcText(c, 50, legendY + 9, "благие стороны", 10.5, Ink, 0);
            PcRect(c, 170, legendY, 14, 10, null, Ink, 0.7);
            PcText(c, 190, legendY + 9, "худые стороны", 10.5, Ink, 0);
            PcText(c, 310, legendY + 9, "в золотой рамке — лучшая сторона 生气", 10.5, Gold, 0);
            PcText(c, w - 30, legendY + 9, "юг наверху", 10, Dim, 2);
            // The caption repeats the dirs ordering: the first four are listed as favourable and
            // the next four as unfavourable.
            PcCaption(c, w, h - 24, "Восемь направлений для Гуа " + gua + " (" + LsGuaName[gua] + ", " + LsGuaElem[gua].ToLowerInvariant()
                + "): благие — " + string.Join(", ", dirs.Take(4)) + "; худые — " + string.Join(", ", dirs.Skip(4).Take(4)) + ".");
            return c;
        }
    }
}
