/*
 * Builds static WPF diagrams for numerology readings: a pinnacle-and-challenge diamond, a table of
 * pinnacle age spans per path number, a wheel of challenge values 0–8, a personal timeline, and
 * two Pythagorean-square sheets. Each public method asks LeafFrame for a frame and its canvas,
 * adds shapes and texts to that canvas, and returns the frame; nothing is kept between calls.
 * Later canvas children paint over earlier ones, so lines are laid down before the nodes and
 * labels that must cover them. Colours come from shared members such as Gold, Ink and Rose and the
 * Leaf* tints below, which are recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace Numerograph.Controls
{
    public static partial class Schemes
    {
        /// <summary>
        /// Turns the month, day and year numbers and the pinnacle and challenge arrays into
        /// strings, then hands them to PinDiamond with font sizes 22, 22 and 20. pin and ch need at
        /// least four entries each, because PinDiamond reads indices 0–3 of both. cur picks the
        /// pinnacle and challenge pair to highlight.
        /// </summary>
        public static FrameworkElement PinDiamondPerson(string title, string sub, int m, int d, int g,
            int[] pin, int[] ch, int cur)
        {
            var frame = LeafFrame(30, 16, 560, 592, out var canvas);
            LeafTitle(canvas, 310, 40, title, 16, Gold, false);
            LeafT(canvas, 310, 58, sub, 11, Dim, 1, true);
            PinDiamond(canvas, new[] { m.ToString(), d.ToString(), g.ToString() }, 22,
                pin.Select(x => x.ToString()).ToArray(), 22, ch.Select(x => x.ToString()).ToArray(), 20, cur);
            return frame;
        }

        /// <summary>
        /// Draws pinnacles, built by addition, in the upper half of a diamond. Challenges, built by
        /// subtraction, are mirrored in the lower half across the line at y 318. The diamond, feed
        /// lines and curves go down first, then the nodes, whose near-opaque backing hides the line
        /// ends beneath them, then the texts.
        /// </summary>
        static void PinDiamond(Canvas c, string[] dates, double dateSize,
            string[] tops, double topSize, string[] lows, double lowSize, int cur)
        {
            // The vertices are top (310,70), right (580,318), bottom (310,566) and left (40,318).
            // Hit testing is off, so the shape never takes mouse input.
            c.Children.Add(new Polygon
            {
                Points = new PointCollection { new Point(310, 70), new Point(580, 318), new Point(310, 566), new Point(40, 318) },
                Fill = B(LeafDeep), Stroke = B(Hair), StrokeThickness = 0.8, IsHitTestVisible = false
            });
            LeafLine(c, 40, 318, 580, 318, LeafLineInk, 0.8);

            // Each pair is {date index, node index}: dates 0 and 1 feed node 0, and dates 1 and 2
            // feed node 1. The two lines after the loop then join nodes 0 and 1 into node 2. The
            // same table drives the dashed rose lines of the lower half.
            int[][] feeds = { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 1 } };
            foreach (var h in feeds)
                LeafLine(c, PinDateAt[h[0]].X, PinDateAt[h[0]].Y, PinTopAt[h[1]].X, PinTopAt[h[1]].Y, LeafLineInk, 1.0);
            LeafLine(c, PinTopAt[0].X, PinTopAt[0].Y, PinTopAt[2].X, PinTopAt[2].Y, LeafLineInk, 1.0);
            LeafLine(c, PinTopAt[1].X, PinTopAt[1].Y, PinTopAt[2].X, PinTopAt[2].Y, LeafLineInk, 1.0);
            foreach (var h in feeds)
                LeafLine(c, PinDateAt[h[0]].X, PinDateAt[h[0]].Y, PinLowAt[h[1]].X, PinLowAt[h[1]].Y, Rose, 0.9, new double[] { 4, 3 });
            LeafLine(c, PinLowAt[0].X, PinLowAt[0].Y, PinLowAt[2].X, PinLowAt[2].Y, Rose, 0.9, new double[] { 4, 3 });
            LeafLine(c, PinLowAt[1].X, PinLowAt[1].Y, PinLowAt[2].X, PinLowAt[2].Y, Rose, 0.9, new double[] { 4, 3 });

            // The ink curves rise from each side of the middle line toward the top centre. The
            // dashed rose ones fall toward the bottom centre. Their ends stop short of x 310,
            // leaving a gap between them.
            PinCurve(c, 160, 290, 160, 98, 280, 98, LeafLineInk, false);
            PinCurve(c, 460, 290, 460, 98, 340, 98, LeafLineInk, false);
            PinCurve(c, 160, 346, 160, 538, 282, 538, Rose, true);
            PinCurve(c, 460, 346, 460, 538, 338, 538, Rose, true);

            for (int i = 0; i < 3; i++)
            {
                PinNode(c, PinDateAt[i], 28, true, false);
                // The digit is placed 0.35 × font size below the node centre; with dateSize 22
                // that is 7.7 px.
                LeafT(c, PinDateAt[i].X, PinDateAt[i].Y + dateSize * 0.35, dates[i], dateSize, Ink);
            }
            LeafT(c, 120, 336, "месяц", 11, Dim, 2);
            LeafT(c, 500, 336, "год", 11, Dim, 0);
            LeafT(c, 310, 282, "день", 11, Dim);

            string[] topLabel = { "I", "II", "III", "IV" };
            Point[] topLabelAt = { new Point(197, 248), new Point(423, 248), new Point(348, 175), new Point(350, 86) };
            for (int i = 0; i < 4; i++)
            {
                bool h = cur == i + 1;
                // The fourth pinnacle gets radius 30 instead of 28.
                PinNode(c, PinTopAt[i], i == 3 ? 30 : 28, false, h);
                // Colour is gold when highlighted or when topSize exceeds 16, otherwise rose. The
                // 22 passed by PinDiamondPerson therefore always gives gold.
                LeafT(c, PinTopAt[i].X, PinTopAt[i].Y + topSize * 0.35, tops[i], topSize, h ? Gold : topSize > 16 ? Gold : Rose);
                LeafT(c, topLabelAt[i].X, topLabelAt[i].Y, topLabel[i], 13, h ? Gold : Ink, i == 0 ? 2 : 0);
            }
            // The third challenge is labelled as the main one, the same position PinWheel treats
            // as main.
            string[] lowLabel = { "1", "2", "3 · главный", "4" };
            Point[] lowLabelAt = { new Point(199, 398), new Point(421, 398), new Point(346, 471), new Point(346, 554) };
            for (int i = 0; i < 4; i++)
            {
                bool h = cur == i + 1;
                PinNode(c, PinLowAt[i], 26, false, h);
                LeafT(c, PinLowAt[i].X, PinLowAt[i].Y + lowSize * 0.35, lows[i], lowSize, h ? Gold : Ink);
                LeafT(c, lowLabelAt[i].X, lowLabelAt[i].Y, lowLabel[i], 12, h ? Gold : Rose, i == 0 ? 2 : 0);
            }
            LeafTitle(c, 70, 150, "ПИННАКЛЫ", 12, Ink, true);
            LeafT(c, 70, 166, "сложение", 10, Dim, 0, true);
            LeafTitle(c, 70, 480, "ВЫЗОВЫ", 12, Rose, true);
            LeafT(c, 70, 496, "вычитание", 10, Dim, 0, true);
            LeafT(c, 310, 598, "вершины — дары времени; корни — его испытания", 11, Dim, 1, true);
        }

        /// <summary>
        /// Draws a node as three circles at one centre: a near-opaque LeafHole disc that blanks
        /// whatever lies under it, the visible ring, and a hairline inner ring 4 px smaller. The
        /// ring fill is LeafDeep for deep nodes, faint gold (alpha 44) for hot ones, and none
        /// otherwise. deep wins when both flags are set.
        /// </summary>
        static void PinNode(Canvas c, Point p, double r, bool deep, bool hot)
        {
            LeafCircle(c, p.X, p.Y, r, LeafHole);
            var ring = LeafCircle(c, p.X, p.Y, r, deep ? LeafDeep : (hot ? Color.FromArgb(44, Gold.R, Gold.G, Gold.B) : (Color?)null),
                hot ? Gold : LeafLineInk, hot ? 1.8 : 1.2);
            // Only hot rings get the glow, alongside their thicker 1.8 gold stroke.
            if (hot) ring.Effect = LeafGlow(Gold);
            LeafCircle(c, p.X, p.Y, r - 4, null, Hair, 0.5);
        }

        /// <summary>
        /// Adds one unfilled quadratic Bézier from (x0,y0) to (x1,y1), bent toward the control
        /// point (qx,qy).
        /// </summary>
        static void PinCurve(Canvas c, double x0, double y0, double qx, double qy, double x1, double y1, Color col, bool dash)
        {
            var fig = new PathFigure { StartPoint = new Point(x0, y0), IsFilled = false };
            fig.Segments.Add(new QuadraticBezierSegment(new Point(qx, qy), new Point(x1, y1), true));
            var pathGeo = new PathGeometry(); pathGeo.Figures.Add(fig);
            var p = new Path { Data = pathGeo, Stroke = B(col), StrokeThickness = dash ? 0.9 : 1, IsHitTestVisible = false };
            // WPF measures dash lengths in multiples of stroke thickness. Dividing by the 0.9
            // thickness yields a 4 px dash and a 3 px gap.
            if (dash) p.StrokeDashArray = new DoubleCollection { 4 / 0.9, 3 / 0.9 };
            c.Children.Add(p);
        }

        /// <summary>
        /// Draws nine rows, one per path number, each split into four pinnacle bands on an age axis
        /// from 0 to 72. The axis is mapped onto 600 px starting at x 90, about 8.33 px per year.
        /// pathR is compared directly with 1–9, so a master path number must be reduced by the
        /// caller, or no row is highlighted.
        /// </summary>
        public static FrameworkElement PinTiming(int pathR, int age)
        {
            var frame = LeafFrame(30, 18, 672, 392, out var canvas);
            LeafTitle(canvas, 360, 38, "Сроки пиннаклов по числу пути", 16, Gold, false);
            for (int p = 1; p <= 9; p++)
            {
                // Rows sit 30 px apart from y 70. The first pinnacle ends at 36 − p, the next two
                // last nine years each, and the fourth runs to 72. For p = 3 the bounds are 0, 33,
                // 42, 51 and 72.
                double y = 70 + (p - 1) * 30; bool on = p == pathR; int f = 36 - p;
                double[] b = { 0, f, f + 9, f + 18, 72 };
                string[] lab = { "I", "II", "III", "IV →" };
                for (int i = 0; i < 4; i++)
                {
                    // With p = 3 the second band spans x 90 + 33·8.33 ≈ 365 to 90 + 42·8.33 = 440.
                    double x0 = 90 + b[i] * (600.0 / 72), x1 = 90 + b[i + 1] * (600.0 / 72);
                    LeafRect(canvas, x0, y, x1 - x0, 24, i % 2 == 1 ? LeafDeep : (on ? Color.FromArgb(20, Gold.R, Gold.G, Gold.B) : (Color?)null), on ? Gold : LeafLineInk, on ? 1.3 : 0.7);
                    LeafT(canvas, (x0 + x1) / 2, y + 17, lab[i], 11, on ? Gold : Rose);
                    // Start ages are printed only for bands II–IV; age 0 already appears on the
                    // axis below.
                    if (i > 0) LeafT(canvas, x0, y - 1, b[i].ToString(), 8.5, on ? Gold : Dim);
                }
                LeafT(canvas, 78, y + 17, "путь " + p, 11, on ? Gold : Ink, 2, false, on);
                // The age marker appears only on the highlighted row and only for ages 0–72, which
                // keeps it on the axis.
                if (on && age >= 0 && age <= 72)
                {
                    double x = 90 + age * (600.0 / 72);
                    LeafLine(canvas, x, y - 3, x, y + 27, Gold, 2.2);
                    LeafCircle(canvas, x, y + 27, 3, Gold);
                }
            }
            // Axis ticks fall every nine years: 0, 9, …, 72.
            for (int mark = 0; mark <= 72; mark += 9)
            {
                double x = 90 + mark * (600.0 / 72);
                LeafLine(canvas, x, 346, x, 352, LeafLineInk, 0.8);
                LeafT(canvas, x, 364, mark.ToString(), 10, Dim);
            }
            LeafT(canvas, 360, 384, "возраст в полных годах; мастер-числа пути: 11 как 2, 22 как 4, 33 как 6" +
                (pathR >= 1 && pathR <= 9 && age <= 72 ? "; золотая черта — нынешний возраст" : ""), 11, Dim, 1, true);
            LeafT(canvas, 360, 402, "первый пиннакл длится до 36 − путь, второй и третий — по девять лет, четвёртый — до конца",
                11, Ink, 1, true);
            return frame;
        }

        /// <summary>
        /// Draws nine sectors for challenge values 0–8 around a centre disc and marks each value
        /// that equals one of the four entries of ch. A null ch leaves the wheel unmarked;
        /// otherwise ch needs four entries. PinLesson is read at 0–8.
        /// </summary>
        public static FrameworkElement PinWheel(int[] ch)
        {
            var frame = LeafFrame(50, 18, 460, 498, out var canvas);
            LeafTitle(canvas, 280, 38, "Девять вызовов: от нуля до восьми", 15, Gold, false);
            // EvenOdd fill on two concentric ellipses paints only the ring between radius 150 and
            // 220.
            var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
            ring.Children.Add(new EllipseGeometry(new Point(280, 290), 220, 220));
            ring.Children.Add(new EllipseGeometry(new Point(280, 290), 150, 150));
            canvas.Children.Add(new Path { Data = ring, Fill = B(LeafDeep), IsHitTestVisible = false });
            LeafCircle(canvas, 280, 290, 220, null, LeafLineInk, 1.4);
            LeafCircle(canvas, 280, 290, 150, null, LeafLineInk, 0.8);
            LeafCircle(canvas, 280, 290, 70, LeafDeep, LeafLineInk, 0.8);

            for (int n = 0; n <= 8; n++)
            {
                // Spokes use an angle offset of −110 while the texts use −90, so the spokes do not
                // run through the number labels.
                var p1 = OnCircle(280, 290, 70, n, 9, -110);
                var p2 = OnCircle(280, 290, 220, n, 9, -110);
                LeafLine(canvas, p1.X, p1.Y, p2.X, p2.Y, LeafLineInk, 0.6);

                var which = new List<int>();
                // Collects the 1-based positions of every challenge equal to n, so duplicates
                // stack. With ch = {2, 2, 0, 2}, value 2 shows "вызовы 1, 2, 4" and value 0 shows
                // "вызов 3".
                for (int j = 1; j <= 4; j++) if (ch != null && ch[j - 1] == n) which.Add(j);
                // main marks the value equal to the third challenge; it sets the trailing flag
                // that other calls set for highlighted items.
                bool marked = which.Count > 0, main = which.Contains(3);
                var rim = OnCircle(280, 290, 185, n, 9, -90);
                LeafT(canvas, rim.X, rim.Y + 9, n.ToString(), 26, marked ? Gold : Rose, 1, false, main);
                var mid = OnCircle(280, 290, 112, n, 9, -90);
                LeafT(canvas, mid.X, mid.Y + 5, PinLesson[n], 13, marked ? Gold : Ink, 1, true);
                if (marked)
                {
                    var lab = OnCircle(280, 290, 208, n, 9, -90);
                    LeafT(canvas, lab.X, lab.Y + 3.5, (which.Count > 1 ? "вызовы " : "вызов ") + string.Join(", ", which), 9, Gold, 1, true);
                }
            }
            LeafT(canvas, 280, 284, "разность", 12, Ink, 1, false);
            LeafT(canvas, 280, 300, "двух чисел", 12, Ink, 1, false);
            LeafT(canvas, 280, 316, "даты", 12, Ink, 1, false);
            return frame;
        }

        /// <summary>
        /// Plots the four periods as adjacent pinnacle and challenge columns on an age axis, then
        /// adds boundary tags and, when tracking, a "now" marker. from, to, pin and ch need four
        /// entries and passPy three. to[0..2] serve as the column boundaries in years of age.
        /// </summary>
        public static FrameworkElement PinTimeline(string title, int birthYear, int pathR,
            int[] pin, int[] ch, int[] from, int[] to, int cur, double ageNow, int yearNow, int[] passPy)
        {
            var frame = LeafFrame(22, 14, 694, 304, out var canvas);
            LeafTitle(canvas, 370, 38, title, 16, Gold, false);

            // An ageNow above 110 means no tracking: there is no now-marker and the axis ignores
            // the current age.
            bool tracking = ageNow <= 110;
            // The axis runs 34 years past from[3], stretched to four years beyond the rounded-up
            // current age if that is later. With from[3] = 51 and ageNow = 40.3, end is max(85,
            // 45) = 85, so q = 640/85 ≈ 7.53 px per year from x 50.
            double end = tracking ? Math.Max(from[3] + 34, Math.Ceiling(ageNow) + 4) : from[3] + 34;
            double q = 640.0 / end;
            Func<double, double> X = v => 50 + v * q;

            double[] cut = { 0, to[0], to[1], to[2], end };
            for (int i = 0; i < 4; i++)
            {
                double x0 = X(cut[i]), x1 = X(cut[i + 1]);
                bool on = cur == i + 1;
                LeafRect(canvas, x0, 120, x1 - x0, 60, i % 2 == 1 ? LeafDeep : (Color?)null, on ? Gold : LeafLineInk, on ? 1.6 : 1.0);
                LeafT(canvas, (x0 + x1) / 2, 150, pin[i].ToString(), 24, Gold, 1, false, on);
                // Calendar years are birthYear plus the ages; the open fourth period shows only
                // its start year.
                string years = i < 3 ? (birthYear + from[i]) + "–" + (birthYear + to[i]) : "с " + (birthYear + from[i]);
                LeafT(canvas, (x0 + x1) / 2, 170, years, 10, Dim);
                LeafRect(canvas, x0, 180, x1 - x0, 36, null, on ? Gold : LeafLineInk, 0.8, new double[] { 3, 2 });
                LeafT(canvas, (x0 + x1) / 2, 204, "вызов " + ch[i], 13, on ? Gold : Ink);
            }
            LeafT(canvas, 44, 154, "П", 13, Rose, 2); LeafT(canvas, 44, 204, "В", 13, Ink, 2);

            var tick = new List<double>();
            // Regular ticks stop 5 years short of to[0] so they do not crowd it; with to[0] = 33
            // they are 0, 9, 18 and 27. After the three boundaries, ticks resume nine years after
            // from[3] and stop 3 years before the end. For from[3] = 51 and end 85 they are 60, 69
            // and 78.
            for (int k = 0; k <= to[0] - 5; k += 9) tick.Add(k);
            tick.Add(to[0]); tick.Add(to[1]); tick.Add(to[2]);
            for (int k = from[3] + 9; k <= end - 3; k += 9) tick.Add(k);
            foreach (var v in tick) { LeafLine(canvas, X(v), 216, X(v), 222, LeafLineInk, 0.8); LeafT(canvas, X(v), 234, v.ToString(), 9.5, Dim); }

            // Each tag is (age, year text, personal-year text, highlight). Every tag built here
            // has highlight false, so each draws a hairline and a rose dot.
            var tag = new List<Tuple<double, string, string, bool>>();
            for (int i = 0; i < 3; i++) tag.Add(Tuple.Create((double)to[i], (birthYear + to[i]).ToString(), "лич. год " + passPy[i], false));
            // The now-marker is added before the tags, so a tag at the same age paints over it.
            if (tracking)
            {
                double x = X(ageNow);
                LeafLine(canvas, x, 106, x, 120, Gold, 1.6);
                LeafLine(canvas, x, 212, x, 238, Gold, 1.6);
                LeafCircle(canvas, x, 106, 3.5, Gold);
                LeafT(canvas, x, 250, "сейчас · " + yearNow, 10, Gold, 1, true, true);
            }
            // Sorting by age lets neighbouring tags alternate heights: even positions put their
            // text above y 96, odd ones above y 74.
            tag = tag.OrderBy(m => m.Item1).ToList();
            for (int i = 0; i < tag.Count; i++)
            {
                var m = tag[i]; double x = X(m.Item1); double bottom = i % 2 == 1 ? 74 : 96;
                LeafLine(canvas, x, bottom, x, 120, m.Item4 ? Gold : Hair, m.Item4 ? 1.4 : 0.8);
                LeafCircle(canvas, x, 120, m.Item4 ? 3.5 : 2.5, m.Item4 ? Gold : Rose);
                LeafT(canvas, x, bottom - 14, m.Item2, 9.5, m.Item4 ? Gold : Ink);
                LeafT(canvas, x, bottom - 3, m.Item3, 9, m.Item4 ? Gold : Dim, 1, true);
            }
            LeafT(canvas, 370, 286, "П — пиннакл (дар периода), В — вызов (его испытание); шкала — возраст", 11, Dim, 1, true);
            LeafT(canvas, 370, 306, "границы: 36 − " + pathR + " = " + to[0] + " лет, затем " + to[1] + " и " + to[2], 11, Ink, 1, true);
            return frame;
        }

        /// <summary>
        /// Near-opaque (alpha 230) background tone picked by IsLight. PinNode paints it first so
        /// anything under a node is hidden.
        /// </summary>
        static Color LeafHole => IsLight
            ? Color.FromArgb(230, 0xF6, 0xF0, 0xE1) : Color.FromArgb(230, 0x18, 0x20, 0x1B);
        /// <summary>
        /// Faint (alpha 34) and strong (alpha 192) tints of Ink, recomputed on every read so they
        /// follow the current Ink.
        /// </summary>
        static Color LeafDeep => Color.FromArgb(34, Ink.R, Ink.G, Ink.B);
        static Color LeafLineInk => Color.FromArgb(192, Ink.R, Ink.G, Ink.B);

        /// <summary>
        /// Draws a 3×3 square of digits 1–9 with captions and names the lines around it, gilding
        /// those whose value in lines is largest. count is indexed by digit, so it needs ten
        /// entries. lines is read at 0–7: 0–2 are rows on the right, 3–5 columns below, and 6 and 7
        /// the two diagonals.
        /// </summary>
        public static FrameworkElement PsqBlank(int[] count, int[] lines)
        {
            var frame = LeafFrame(40, 14, 600, 660, out var canvas);
            LeafTitle(canvas, 340, 36, "КВАДРАТ ПИФАГОРА", 18, Gold, false);
            // The outer dotted frame has thickness 5, so the dash array {1.2, 4.8} gives 6 px
            // marks and 24 px gaps.
            LeafRect(canvas, 128, 88, 434, 434, null, Hair, 5, new double[] { 1.2, 4.8 });
            LeafRect(canvas, 150, 110, 390, 390, LeafDeep, LeafLineInk, 1.6);
            // The first diagonal runs from cell 1 through 5 to 9, the second from cell 3 to 7.
            // These match the 1-5-9 and 3-5-7 labels placed at their ends.
            LeafLine(canvas, 150, 110, 540, 500, Hair, 0.8, new double[] { 5, 4 });
            LeafLine(canvas, 150, 500, 540, 110, Hair, 0.8, new double[] { 5, 4 });
            LeafLine(canvas, 280, 110, 280, 500, LeafLineInk, 1.2);
            LeafLine(canvas, 150, 240, 540, 240, LeafLineInk, 1.2);
            LeafLine(canvas, 410, 110, 410, 500, LeafLineInk, 1.2);
            LeafLine(canvas, 150, 370, 540, 370, LeafLineInk, 1.2);

            for (int r = 0; r < 3; r++)
                for (int col = 0; col < 3; col++)
                {
                    // Digits run down the columns: r 1, col 0 gives 2; r 0, col 1 gives 4; r 2,
                    // col 2 gives 9.
                    int d = 1 + r + 3 * col;
                    double x = 168 + 130 * col, y = 148 + 130 * r;
                    // A null count leaves every digit dim.
                    bool has = count != null && count[d] > 0;
                    LeafRect(canvas, x, y, 94, 50, Color.FromArgb(85, 0, 0, 0), null, 0);
                    LeafT(canvas, x + 47, y + 38, d.ToString(), 40, has ? Gold : Color.FromArgb(144, Dim.R, Dim.G, Dim.B));
                    LeafT(canvas, x + 47, y + 72, PsqCellCap[d], 12, Ink, 1, true);
                }

            // lines.Max throws on an empty array. top is false for all lines when lines is null or
            // the maximum is zero. Every line tied at the maximum lights up.
            int max = lines == null ? 0 : lines.Max();
            Func<int, bool> top = i => lines != null && max > 0 && lines[i] == max;
            for (int i = 0; i < 3; i++)
            {
                LeafT(canvas, 570, 175 + 130 * i, PsqLineName[i], 13, top(i) ? Gold : Ink, 0, false, top(i));
                LeafT(canvas, 570, 189 + 130 * i, PsqLineCells[i], 10, Dim, 0);
                LeafT(canvas, 215 + 130 * i, 546, PsqLineName[3 + i], 13, top(3 + i) ? Gold : Ink, 1, false, top(3 + i));
                LeafT(canvas, 215 + 130 * i, 560, PsqLineCells[3 + i], 10, Dim);
            }
            LeafT(canvas, 120, 540, "темперамент", 13, top(7) ? Gold : Color.FromArgb(176, Gold.R, Gold.G, Gold.B), 2, false, top(7));
            LeafT(canvas, 120, 554, "3-5-7", 10, Dim, 2);
            LeafT(canvas, 120, 76, "духовность", 13, top(6) ? Gold : Color.FromArgb(176, Gold.R, Gold.G, Gold.B), 2, false, top(6));
            LeafT(canvas, 120, 90, "1-5-9", 10, Dim, 2);
            LeafT(canvas, 340, 664, "клетки идут столбцами: 1-2-3, 4-5-6, 7-8-9; пунктир — две диагонали", 11, Dim, 1, true);
            return frame;
        }

        /// <summary>
        /// Shows how a birth date becomes working numbers: the eight date digits, four boxes with
        /// the arithmetic for w1–w4, the joined digits with zeros struck out, and per-digit counts.
        /// The numbers and counts arrive ready-made. The method itself derives only the first
        /// nonzero day digit and the before/after-2000 wording. count needs entries 1–9.
        /// </summary>
        public static FrameworkElement PsqFromDate(DateTime d, int w1, int w2, int w3, int w4, int[] count, int total)
        {
            var frame = LeafFrame(22, 12, 730, 300, out var canvas);
            LeafTitle(canvas, 380, 34, "ОТ ДАТЫ К КВАДРАТУ: " + d.ToString("dd.MM.yyyy"), 17, Gold, false);
            string s = d.ToString("ddMMyyyy");
            // Gaps between the day, month and year groups (48 px) are wider than gaps inside a
            // group (34 px).
            double[] xs = { 40, 74, 122, 156, 204, 238, 272, 306 };
            for (int i = 0; i < 8; i++)
            {
                // Zero digits are drawn dim and unfilled.
                bool empty = s[i] == '0';
                LeafRect(canvas, xs[i], 60, 30, 40, empty ? (Color?)null : LeafDeep, Hair, 1);
                LeafT(canvas, xs[i] + 15, 88, s[i].ToString(), 20,
                      empty ? Color.FromArgb(112, Dim.R, Dim.G, Dim.B) : Ink);
            }
            LeafT(canvas, 40, 118, "день · месяц · год", 11, Dim, 0, true);

            int firstDay = 0; var dd = d.ToString("dd");
            // Takes the first nonzero digit of the two-digit day: day 07 gives 7 and day 23 gives
            // 2. A valid day is never 00, so a digit is always found.
            for (int i = 0; i < dd.Length; i++) if (dd[i] != '0') { firstDay = dd[i] - '0'; break; }
            bool y2000 = d.Year >= 2000;
            PsqOpBox(canvas, 400, 60,  "1-е число", "Σ = " + w1);
            PsqOpBox(canvas, 590, 60,  "2-е число", PsqPlus(w1) + " = " + w2);
            // The box reads w1 + 19 for years from 2000 on and w1 − 2·firstDay before that. w3
            // itself is passed in, so the text only spells it out.
            PsqOpBox(canvas, 400, 150, "3-е число",
                y2000 ? w1 + " + 19 = " + w3 : w1 + " − 2·" + firstDay + " = " + w3);
            PsqOpBox(canvas, 590, 150, "4-е число", PsqPlus(Math.Abs(w3)) + " = " + w4);
            LeafArrow(canvas, 330, 80, 396, 84, Rose);
            LeafArrow(canvas, 550, 88, 586, 88, Rose);
            LeafArrow(canvas, 475, 116, 475, 146, Rose);
            LeafArrow(canvas, 550, 178, 586, 178, Rose);
            LeafT(canvas, 40, 140, y2000 ? "родился после 2000 года — к первому + 19"
                                         : "первая ненулевая цифра дня — " + firstDay, 11, Dim, 0, true);

            LeafT(canvas, 40, 236, "все цифры, нули вычёркнуты:", 12, Ink, 0);
            var seq = new List<int>();
            foreach (var ch in s) seq.Add(ch - '0');
            // The working numbers' digits follow the date digits. The absolute value of w3 is used
            // because a '-' character minus '0' would give a negative entry.
            foreach (int v in new[] { w1, w2, Math.Abs(w3), w4 })
                foreach (var ch in v.ToString()) seq.Add(ch - '0');
            // Spacing drops from 30 to 28 px above 15 digits. Eight date digits plus 2+2+2+1
            // working digits is exactly 15 and keeps 30.
            double st = seq.Count > 15 ? 28 : 30;
            for (int i = 0; i < seq.Count; i++)
            {
                double x = 230 + i * st;
                if (seq[i] == 0)
                {
                    LeafT(canvas, x, 238, "0", 20, Color.FromArgb(112, Dim.R, Dim.G, Dim.B));
                    LeafLine(canvas, x - 8, 222, x + 8, 242, LeafLineInk, 1.2);
                }
                else LeafT(canvas, x, 238, seq[i].ToString(), 20, Rose);
            }

            for (int i = 1; i <= 9; i++)
            {
                bool has = count[i] > 0;
                // Each entry repeats the digit count[i] times, capped at six: count[1] = 3 gives
                // "1: 111", and zero gives a dash.
                var line = i + ": " + (has
                    ? new string((char)('0' + i), Math.Min(count[i], 6))
                    : "—");
                LeafT(canvas, 40 + 68 * (i - 1), 288, line, 15, has ? Gold : Dim, 0);
            }
            LeafT(canvas, 662, 288, PsqDigits(total), 13, Ink, 0, true);
            return frame;
        }
    }
}
