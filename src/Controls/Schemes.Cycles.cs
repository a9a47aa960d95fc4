using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Numerograph.Controls
{
    public static partial class Schemes
    {
        /// <summary>
        /// Adds a circle centred on (cx, cy) with radius r to the canvas and returns it so callers
        /// can attach an effect or keep a reference; a null fill leaves only the outline.
        /// </summary>
        internal static Ellipse PcCircle(Canvas c, double cx, double cy, double r, Brush fill,
                                         Color stroke, double thick, DoubleCollection dash = null)
        {
            var e = new Ellipse { Width = r*2, Height = r*2, Fill = fill, Stroke = B(stroke), StrokeThickness = thick };
            if (dash != null) e.StrokeDashArray = dash;
            // Canvas places an element by its top-left corner, so the bounding box is shifted by r
            // on both axes to centre it. For example, cx 300, cy 300, r 262 puts the corner at
            // (38, 38).
            Canvas.SetLeft(e, cx - r); Canvas.SetTop(e, cy - r);
            c.Children.Add(e); return e;
        }

        /// <summary>
        /// Adds a straight segment; round caps are only set when asked for, so the default ends are
        /// left as WPF draws them.
        /// </summary>
        internal static Line PcLine(Canvas c, double x1, double y1, double x2, double y2,
                                    Color col, double thick, DoubleCollection dash = null, bool round = false)
        {
            var l = new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = B(col), StrokeThickness = thick };
            if (dash != null) l.StrokeDashArray = dash;
            if (round) { l.StrokeStartLineCap = PenLineCap.Round; l.StrokeEndLineCap = PenLineCap.Round; }
            c.Children.Add(l); return l;
        }

        /// <summary>
        /// Geometry.Parse reads WPF path markup, so any numbers built into the string need a dot as
        /// the decimal separator; callers format coordinates through PcF for that reason.
        /// </summary>
        internal static Path PcPath(Canvas c, string data, Brush fill,
                                    Color stroke, double thick, DoubleCollection dash = null)
        {
            var p = new Path { Data = Geometry.Parse(data), Fill = fill, Stroke = B(stroke), StrokeThickness = thick };
            if (dash != null) p.StrokeDashArray = dash;
            c.Children.Add(p); return p;
        }

        /// <summary>
        /// Converts degrees to a point on a circle. Screen y grows downward, so growing angles turn
        /// clockwise on screen and -90 is straight up. For example, PcPolar(300, 300, 262, -90)
        /// gives (300, 38).
        /// </summary>
        internal static Point PcPolar(double cx, double cy, double r, double deg)
        {
            double a = deg * Math.PI / 180;
            return new Point(cx + r*Math.Cos(a), cy + r*Math.Sin(a));
        }

        /// <summary>Кольцевой сектор от a0 до a1 (углы, градусы).</summary>
        internal static Path PcSector(Canvas c, double cx, double cy, double r0, double r1,
                                      double a0, double a1, Brush fill, Color stroke, double thick)
        {
            // IsLargeArc must be set for spans over 180 degrees, or WPF takes the shorter arc
            // between the same endpoints. The 40-degree sectors drawn here leave it false. The
            // code expects a1 > a0.
            bool big = a1 - a0 > 180;
            // The outline runs along the outer arc clockwise from a0 to a1, then inward along the
            // radius at a1. It returns along the inner arc counterclockwise to a0, and closing the
            // figure adds the radius back to the start.
            var fig = new PathFigure { StartPoint = PcPolar(cx, cy, r1, a0), IsClosed = true, IsFilled = true };
            fig.Segments.Add(new ArcSegment(PcPolar(cx, cy, r1, a1), new Size(r1, r1), 0, big, SweepDirection.Clockwise, true));
            fig.Segments.Add(new LineSegment(PcPolar(cx, cy, r0, a1), true));
            fig.Segments.Add(new ArcSegment(PcPolar(cx, cy, r0, a0), new Size(r0, r0), 0, big, SweepDirection.Counterclockwise, true));
            var geo = new PathGeometry(); geo.Figures.Add(fig);
            var p = new Path { Data = geo, Fill = fill, Stroke = B(stroke), StrokeThickness = thick };
            c.Children.Add(p); return p;
        }

        /// <summary>
        /// Draws an open, unfilled arc of radius r from a0 to a1 clockwise, using the same
        /// large-arc rule as PcSector. Only the stroke is set, so the arc shows as a line.
        /// </summary>
        internal static Path PcArc(Canvas c, double cx, double cy, double r,
                                   double a0, double a1, Color stroke, double thick)
        {
            var fig = new PathFigure { StartPoint = PcPolar(cx, cy, r, a0), IsClosed = false, IsFilled = false };
            fig.Segments.Add(new ArcSegment(PcPolar(cx, cy, r, a1), new Size(r, r), 0, a1 - a0 > 180, SweepDirection.Clockwise, true));
            var geo = new PathGeometry(); geo.Figures.Add(fig);
            var p = new Path { Data = geo, Stroke = B(stroke), StrokeThickness = thick };
            c.Children.Add(p); return p;
        }

        /// <summary>
        /// Draws a double border inset 4 and 10 pixels. Callers pass a height smaller than the
        /// canvas, so the caption strip below stays outside the frame.
        /// </summary>
        internal static void PcFrame(Canvas c, double w, double h)
        {
            PcRect(c, 4, 4, w - 8, h - 8, null, PcA(112, Ink), 1.2);
            PcRect(c, 10, 10, w - 20, h - 20, null, Hair, 0.6);
        }

        internal static void PcCaption(Canvas c, double w, double y, string s)
        {
            // The width is w - 40 and the left edge is 20, which keeps 20-pixel margins on both
            // sides for wrapped, centred text. Hit testing is off, so the caption never takes
            // mouse input.
            var t = new TextBlock { Text = s, FontSize = 11.5, FontFamily = PcSerif, FontStyle = FontStyles.Italic,
                                    Foreground = B(Dim), TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, Width = w - 40, IsHitTestVisible = false };
            Canvas.SetLeft(t, 20); Canvas.SetTop(t, y);
            c.Children.Add(t);
        }

        /// <summary>
        /// Builds a two-value dash pattern: a dash length a and a gap length b. WPF measures both
        /// in multiples of the stroke thickness.
        /// </summary>
        internal static DoubleCollection PcDash(double a, double b)
        { var d = new DoubleCollection(); d.Add(a); d.Add(b); return d; }

        /// <summary>Кольцо: внешний круг минус внутренний (заливка даёт полый круг).</summary>
        internal static Path PcRing(Canvas c, double cx, double cy, double r0, double r1, Brush fill)
        {
            // Under the EvenOdd rule, points inside both circles are crossed twice and stay
            // unfilled. Only the band between r0 and r1 is painted, and no stroke is set.
            var g = new GeometryGroup { FillRule = FillRule.EvenOdd };
            g.Children.Add(new EllipseGeometry(new Point(cx, cy), r1, r1));
            g.Children.Add(new EllipseGeometry(new Point(cx, cy), r0, r0));
            var p = new Path { Data = g, Fill = fill };
            c.Children.Add(p); return p;
        }

        /// <summary>Девятилетний круг: узор личных годов вкруг текущего.</summary>
        public static FrameworkElement CyNineCircle(int py, int pathR, int age)
        {
            // The canvas is 34 pixels taller than the 600-pixel frame, which leaves room for the
            // caption at y 608.
            var cv = New(600, 634);
            PcFrame(cv, 600, 600);
            PcRing(cv, 300, 300, 262, 274, PcDeep);
            PcCircle(cv, 300, 300, 274, null, PcA(144, Ink), 0.6);
            PcCircle(cv, 300, 300, 268, null, Gold, 0.6);
            PcCircle(cv, 300, 300, 262, null, Ink, 1.6);
            // This is the age at which personal year 1 of the current round fell. For example, age
            // 30 in personal year 4 gives a start of 27.
            int start = age - (py - 1);
            for (int k = 1; k <= 9; k++)
            {
                // Each of the nine sectors spans 40 degrees around its midpoint, so the nine
                // together close the circle. Sector 1 is centred straight up, and the rest follow
                // clockwise.
                double mid = -90 + 40 * (k - 1);
                double a0 = mid - 20, a1 = mid + 20;
                bool hot = k == py;
                // The outer band (185–262) and inner band (110–185) alternate fills in opposite
                // parity, so odd sectors are plain outside and filled inside, giving a
                // checkerboard. Only the sector equal to py is highlighted; a py outside 1..9
                // highlights none.
                var seg = PcSector(cv, 300, 300, 185, 262, a0, a1, hot ? PcHotFill : (k % 2 == 1 ? null : PcDeep), hot ? Gold : Ink, hot ? 1.4 : 0.8);
                if (hot) seg.Effect = PcGlow(Gold, 18, 0.7);
                PcSector(cv, 300, 300, 110, 185, a0, a1, hot ? A(38, Gold) : (k % 2 == 1 ? PcDeep : null), hot ? Gold : Ink, hot ? 1.2 : 0.8);
            }
            for (int k = 1; k <= 9; k++)
            {
                double mid = -90 + 40 * (k - 1);
                bool hot = k == py;
                var num = PcPolar(300, 300, 226, mid);
                PcText(cv, num.X, num.Y, k.ToString(), 30, hot ? Gold : Rose, 1, false, null, hot);
                PcText(cv, num.X, num.Y + 18, CyField[k], 11, hot ? Gold : Dim, 1, true);
                var es = PcPolar(300, 300, 150, mid);
                PcText(cv, es.X, es.Y, CyEssence[k], 15, hot ? Gold : Ink);
                // Starts one round before the current one at personal year k, then adds 9 until
                // the age is non-negative. For example, start 27 and k 4 give 21, so the ages
                // shown are 21 · 30 · 39 · 48. Age 3 in year 4 gives start 0, and k 1 climbs from
                // -9 to 0.
                int y = start - 9 + (k - 1); for (; y < 0; y += 9) ;
                var runs = new List<Tuple<string, Color>>();
                for (int i = 0; i < 4; i++)
                {
                    int yy = y + 9 * i;
                    if (i > 0) runs.Add(PcR(" · ", Dim));
                    // The one age that equals the current age is coloured gold, which marks the
                    // present year within the four listed.
                    runs.Add(PcR(yy.ToString(), yy == age ? Gold : Dim));
                }
                PcRuns(cv, es.X, es.Y + 16, 9, 1, false, null, runs.ToArray());
            }
            // -70 + 40k is the boundary between sectors k+1 and k+2 (mid + 20). Short 8-degree
            // rose arcs on radius 266 mark all nine sector borders inside the outer ring.
            for (int k = 0; k < 9; k++)
            {
                double ang = -70 + 40 * k;
                PcArc(cv, 300, 300, 266, ang - 4, ang + 4, Rose, 1.4);
            }
            // The central disc has the same radius as the inner edge of the sector bands, so the
            // hub sits flush against them.
            PcCircle(cv, 300, 300, 110, A(16, Ink), Ink, 1.2);
            PcCircle(cv, 300, 300, 102, null, Gold, 0.6);
            PcText(cv, 300, 270, PcSpaced("ДЕВЯТИЛЕТНИЙ", false), 15, Rose);
            PcText(cv, 300, 290, PcSpaced("КРУГ", false), 15, Rose);
            PcText(cv, 300, 316, "личный год", 12, Ink, 1, true);
            PcText(cv, 300, 332, "идёт по солнцу", 12, Ink, 1, true);
            PcText(cv, 300, 356, "возраст для пути " + pathR, 9, Dim);
            PcText(cv, 300, 368, "(внутреннее кольцо)", 9, Dim);
            PcText(cv, 300, 386, "сейчас " + age + " · год " + py, 9.5, Gold);
            foreach (var fp in new Point[] { new Point(40,40), new Point(560,40), new Point(40,572), new Point(560,572) })
                PcText(cv, fp.X, fp.Y, "✦", 16, Gold, 1, false, PcSym);
            PcCaption(cv, 600, 608, "Девятилетний круг: числа лет, работы поля, суть года и возрасты для пути " + pathR + ".");
            return cv;
        }

        public static FrameworkElement CyWheelInWheel(int[] years, int[] yearNums, int curYearIdx, int[] monthNums, int month, int[] dayNums, int day)
        {
            var cv = New(720, 360);
            PcFrame(cv, 720, 330);
            // yearNums runs parallel to years, while monthNums and dayNums are read by 1-based
            // month and day, so their index 0 is never drawn.
            int curYear = yearNums[curYearIdx];
            int curMonth = monthNums[month];
            PcText(cv, 360, 38, "Колесо в колесе: личный год " + curYear + ", его месяцы и дни " + CyMonGen[month], 15, Rose);
            // The year strip spans x 40 to 680 and is split evenly among the years. For example,
            // nine years give cells of about 71.1 pixels.
            double yearW = 640.0 / years.Length;
            for (int k = 0; k < years.Length; k++)
            {
                double x = 40 + k * yearW;
                bool hot = k == curYearIdx;
                var rect = PcRect(cv, x, 62, yearW, 34, hot ? PcHotFill : (k % 2 == 0 ? null : PcDeep), hot ? Gold : Ink, hot ? 1.4 : 0.8);
                if (hot) rect.Effect = PcGlow(Gold, 14, 0.8);
                PcText(cv, x + yearW / 2, 85, yearNums[k].ToString(), 16, Ink, 1, false, null, hot);
                PcText(cv, x + 4, 72, years[k].ToString(), 7.5, hot ? Gold : PcA(160, Dim), 0);
            }
            PcTextUp(cv, 31, 85, "годы", 11, Dim);
            double yx = 40 + curYearIdx * yearW, yx2 = yx + yearW;
            // Two dashed gold lines fan out from the bottom corners of the current year cell (y
            // 96) to the full width of the month strip at y 132, so the month row reads as an
            // enlargement of that year. PcF keeps the coordinates parseable.
            PcPath(cv, "M" + PcF(yx) + ",96 L40,132 M" + PcF(yx2) + ",96 L680,132", null, Gold, 0.8, PcDash(3, 3));
            double monthW = 640.0 / 12;
            for (int k = 1; k <= 12; k++)
            {
                double x = 40 + (k - 1) * monthW;
                bool hot = k == month;
                var rect = PcRect(cv, x, 132, monthW, 44, hot ? PcHotFill : (k % 2 == 1 ? null : PcDeep), hot ? Gold : Ink, hot ? 1.4 : 0.8);
                if (hot) rect.Effect = PcGlow(Gold, 14, 0.8);
                PcText(cv, x + monthW / 2, 148, CyMonShort[k], 10, hot ? Ink : Dim);
                PcText(cv, x + monthW / 2, 168, monthNums[k].ToString(), 16, Ink, 1, false, null, hot);
            }
            // This is the same fan, running from the chosen month cell down to the day strip at y
            // 222.
            double mx = 40 + (month - 1) * monthW, mx2 = mx + monthW;
            PcPath(cv, "M" + PcF(mx) + ",176 L40,222 M" + PcF(mx2) + ",176 L680,222", null, Gold, 0.8, PcDash(3, 3));
            // Index 0 of dayNums is unused, so the day count is one less than the array length.
            // For example, a length of 32 gives 31 cells of about 20.6 pixels.
            int days = dayNums.Length - 1;
            double dayW = 640.0 / days;
            for (int k = 1; k <= days; k++)
            {
                double x = 40 + (k - 1) * dayW;
                bool hot = k == day;
                // Day cells use the reverse parity of the month cells, so odd days are the filled
                // ones.
                var rect = PcRect(cv, x, 222, dayW, 44, hot ? PcHotFill : (k % 2 == 1 ? PcDeep : null), hot ? Gold : Ink, hot ? 1.3 : 0.6);
                if (hot) rect.Effect = PcGlow(Gold, 12, 0.8);
                PcText(cv, x + dayW / 2, 237, k.ToString(), 8, hot ? Ink : Dim);
                // Day numbers equal to 9 are drawn in rose unless that day is the highlighted one.
                PcText(cv, x + dayW / 2, 257, dayNums[k].ToString(), 13, hot ? Gold : (dayNums[k] == 9 ? Rose : Ink), 1, false, null, hot);
            }
            PcText(cv, 360, 292, "личный месяц = личный год + месяц;  личный день = личный месяц + число", 12, Ink, 1, true);
            PcText(cv, 360, 310, CyMonIn[month] + " года " + curYear + " личный месяц " + curMonth
                + ", и дни его начинаются с " + dayNums[1] + ";  " + day + "-го — личный день " + dayNums[day], 11, Dim, 1, true);
            PcCaption(cv, 720, 336, "Колесо в колесе: год " + curYear + ", его двенадцать месяцев и " + days + " " + CyDays(days) + " " + CyMonGen[month] + ".");
            return cv;
        }

        /// <summary>
        /// Among month lengths, only 31 ends in 1 without being 11, so only 31 takes the singular
        /// noun. The values 28 to 30 take the plural form.
        /// </summary>
        private static string CyDays(int n) { return n == 31 ? "день" : "дней"; }

        /// <summary>Число для Geometry.Parse: инвариантный формат, десятичный разделитель — точка.</summary>
        internal static string PcF(double v) { return v.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture); }

        public static FrameworkElement CyThreeCycles(int[] cycleNums, int end1, int end2, int pathR, int age, int cycle)
        {
            var cv = New(720, 330);
            PcFrame(cv, 720, 300);
            PcText(cv, 360, 38, "Три больших цикла жизни", 16, Rose);
            string[] titles = { "", "ПЕРВЫЙ · ФОРМИРУЮЩИЙ", "ВТОРОЙ · ПРОДУКТИВНЫЙ", "ТРЕТИЙ · ЖАТВЫ" };
            string[] nums = { "", "число месяца рождения", "число дня рождения", "число года рождения" };
            string[] tasks = { "", "посев и рост", "труд и плод", "урожай и мудрость" };
            // The timeline maps ages 0..90 onto x 40..680, or 640/90 ≈ 7.11 pixels per year. For
            // example, end1 = 27 puts the first boundary at x ≈ 232. Slot 0 pads the array so that
            // cycle k spans bounds[k] to bounds[k+1]. The third cycle always ends at 680.
            double[] bounds = { 0, 40, 40 + end1 * 7.111111111111111, 40 + end2 * 7.111111111111111, 680 };
            for (int k = 1; k <= 3; k++)
            {
                double x1 = bounds[k], x2 = bounds[k + 1];
                bool hot = k == cycle;
                var rect = PcRect(cv, x1, 90, x2 - x1, 70, hot ? A(48, Gold) : (k == 2 ? PcDeep : null), hot ? Gold : Ink, hot ? 1.5 : 1);
                if (hot) rect.Effect = PcGlow(Gold, 16, 0.7);
                var titleText = PcText(cv, x1 + (x2 - x1) / 2, 112, PcSpaced(titles[k], false), 12, hot ? Gold : Rose);
                // If the letter-spaced title is wider than its box less 8 pixels, it is removed
                // and redrawn unspaced. The font is scaled by the box-to-text ratio but never
                // below 0.75 of size 11. The null check skips this when no text element is
                // returned.
                if (titleText != null && titleText.DesiredSize.Width > (x2 - x1 - 8))
                {
                    cv.Children.Remove(titleText);
                    PcText(cv, x1 + (x2 - x1) / 2, 112, titles[k], 11 * Math.Max(0.75, (x2 - x1 - 8) / titleText.DesiredSize.Width), hot ? Gold : Rose);
                }
                // Values above 9 are shown as the full number, a slash, and its reduction from
                // Num.ReduceSimple; single digits are shown as they are.
                string num = cycleNums[k] > 9 ? cycleNums[k] + "/" + Numerograph.Core.Num.ReduceSimple(cycleNums[k]) : cycleNums[k].ToString();
                var numberText = PcRuns(cv, x1 + (x2 - x1) / 2, 132, 12, 1, false, null, PcR(nums[k] + "  ", Ink), PcR(num, Gold));
                // This is the same fit check with a 6-pixel margin, but here the font shrinks in
                // proportion with no lower bound.
                if (numberText != null && numberText.DesiredSize.Width > (x2 - x1 - 6))
                {
                    cv.Children.Remove(numberText);
                    PcRuns(cv, x1 + (x2 - x1) / 2, 132, 12 * (x2 - x1 - 6) / numberText.DesiredSize.Width, 1, false, null, PcR(nums[k] + "  ", Ink), PcR(num, Gold));
                }
                PcText(cv, x1 + (x2 - x1) / 2, 150, tasks[k], 11, Dim, 1, true);
            }
            // Tick marks fall every nine years from 0 to 90, eleven in all, on the same 7.11
            // pixels-per-year scale.
            for (int k = 0; k <= 90; k += 9)
            {
                double x = 40 + k * 7.111111111111111;
                PcLine(cv, x, 160, x, 168, Ink, 0.8);
                PcText(cv, x, 182, k.ToString(), 10, Dim);
            }
            // The age marker is drawn only for ages 0..90. The triangle above the bands points
            // down at the current age.
            if (age >= 0 && age <= 90)
            {
                double mx = 40 + age * 7.111111111111111;
                PcLine(cv, mx, 158, mx, 172, Gold, 2.4);
                var tri = new Polygon { Points = new PointCollection { new Point(mx - 5, 76), new Point(mx + 5, 76), new Point(mx, 84) }, Fill = B(Gold) };
                tri.Effect = PcGlow(Gold, 10, 0.8);
                cv.Children.Add(tri);
                // The label's anchoring changes near the edges so it stays inside the frame: 0
                // when x < 90 (under about age 7), 2 when x > 630 (over about age 83), and centred
                // otherwise.
                PcText(cv, mx, 70, "сейчас · " + age + " " + CyYears(age), 11, Gold, mx < 90 ? 0 : mx > 630 ? 2 : 1);
            }
            PcText(cv, 360, 200, "возраст в годах; метки — через девять лет · у пути " + pathR + " циклы сменяются в " + end1 + " и " + end2, 10, Dim, 1, true);
            PcText(cv, 40, 228, "Число пути:", 11, Ink, 0);
            PcText(cv, 40, 248, "Конец 1-го:", 11, Ink, 0);
            PcText(cv, 40, 268, "Конец 2-го:", 11, Ink, 0);
            // This is a fixed lookup by path number, with slot 0 unused. The second-cycle end in
            // each column is printed as this value plus 27. The table does not read end1 or end2;
            // it only highlights the pathR column.
            int[] firstCycleEnd = { 0, 27, 26, 25, 24, 23, 31, 30, 29, 28 };
            for (int k = 1; k <= 9; k++)
            {
                // The nine columns are 60 pixels apart, starting at x 150.
                double x = 150 + (k - 1) * 60;
                bool hot = k == pathR;
                if (hot)
                {
                    var ov = new Rectangle { Width = 44, Height = 64, RadiusX = 6, RadiusY = 6, Fill = A(38, Gold), Stroke = B(Gold), StrokeThickness = 1.2, Effect = PcGlow(Gold, 12, 0.6) };
                    Canvas.SetLeft(ov, x - 22); Canvas.SetTop(ov, 213); cv.Children.Add(ov);
                }
                PcText(cv, x, 228, k.ToString(), 12, hot ? Gold : Rose, 1, false, null, hot);
                PcText(cv, x, 248, firstCycleEnd[k].ToString(), 11, hot ? Gold : Ink, 1, false, null, hot);
                PcText(cv, x, 268, (firstCycleEnd[k] + 27).ToString(), 11, hot ? Gold : Ink, 1, false, null, hot);
            }
            PcCaption(cv, 720, 306, "Три больших цикла жизни и их границы по числу пути; у этого человека — путь " + pathR + ".");
            return cv;
        }

        private static string CyYears(int n)
        {
            // Russian agreement for years: ending in 1 but not 11 gives one form (21), ending in
            // 2–4 outside 12–14 gives a second (23), and everything else gives the third (12, 25).
            int last = n % 10, lastTwo = n % 100;
            if (last == 1 && lastTwo != 11) return "год";
            if (last >= 2 && last <= 4 && (lastTwo < 12 || lastTwo > 14)) return "года";
            return "лет";
        }

        public static FrameworkElement CyLifeTape(int birthYear, int pathR, int age, int currentYear, int[] cycleNums, int end1, int end2, IDictionary<int, string> marks)
        {
            // The first row begins pathR - 1 years before birth, so the birth year lands in column
            // pathR. For example, pathR 5 puts birth in the fifth cell of row 0.
            int start = birthYear - (pathR - 1);
            // The tape always reaches age 89 and extends to the current age, up to a cap of 98.
            int lastAge = Math.Max(89, Math.Min(age, 98));
            // Rows needed to reach the last age once the first row is shifted left by pathR-1
            // cells. Example: lastAge 89, pathR 5 gives (89+4)/9+1 = 11 rows.
            int rows = (lastAge + pathR - 1) / 9 + 1;
            // Rows start at y 92 and are 44 pixels tall, with 68 pixels below for the cycle
            // summary. The canvas adds 30 more for the caption.
            double h = 92 + rows * 44 + 68;
            var cv = New(740, h + 30);
            PcFrame(cv, 740, h);
            PcText(cv, 370, 38, "Лента жизни, сложенная девятилетиями", 16, Rose);
            PcText(cv, 370, 56, "строка — один девятилетний круг; столбец — личный год; красным — вехи, золотом — нынешний год", 11, Dim, 1, true);
            PcText(cv, 40, 82, "возраст", 10, Dim, 0);
            for (int k = 1; k <= 9; k++) PcText(cv, 130 + (k - 1) * 60, 82, k.ToString(), 14, Rose);
            for (int r = 0; r < rows; r++)
            {
                double y = 92 + r * 44;
                // These are the age bounds of row r after the shift. For example, pathR 5 gives
                // row 0 ages 0–4 (the negative low end clamped to 0) and row 1 ages 5–13.
                int ageLo = Math.Max(0, 9 * r - (pathR - 1)), ageHi = 9 * r + 8 - (pathR - 1);
                PcText(cv, 92, y + 27, ageLo == ageHi ? ageLo.ToString() : ageLo + "–" + ageHi, 10, Dim, 2);
                for (int k = 0; k < 9; k++)
                {
                    int year = start + 9 * r + k;
                    double x = 100 + k * 60;
                    int cellAge = year - birthYear;
                    // Cells before birth or past lastAge keep their grid slot as an empty hairline
                    // box without a year.
                    if (cellAge < 0 || cellAge > lastAge) { PcRect(cv, x, y, 60, 44, null, Hair, 0.6); continue; }
                    bool band = (r + k) % 2 == 1;
                    PcRect(cv, x, y, 60, 44, band ? PcDeep : null, PcA(176, Ink), 0.6);
                    string label = null; bool hasMark = marks != null && marks.TryGetValue(year, out label);
                    bool cur = year == currentYear;
                    if (cur || hasMark)
                    {
                        Color c = cur ? Gold : Rose;
                        var rect = PcRect(cv, x + 2, y + 2, 56, 40, cur ? A(48, Gold) : null, c, 1.4);
                        if (cur) rect.Effect = PcGlow(Gold, 14, 0.8);
                        PcText(cv, x + 30, y + 19, year.ToString(), 13, c, 1, false, null, cur);
                        PcText(cv, x + 30, y + 34, cur ? (label != null ? "сейчас · " + label : "сейчас") : label, 9.5, c, 1, true);
                    }
                    else PcText(cv, x + 30, y + 27, year.ToString(), 12, Ink);
                }
            }
            // Row index for an age a is (a + pathR - 1) / 9, the same shift used for the cells.
            // For example, end1 27 and pathR 5 give row 3, so the first cycle covers rows 0–2. The
            // brackets snap to whole rows, so a boundary in the middle of a row is drawn at that
            // row's start.
            int b1 = (end1 + pathR - 1) / 9, b2 = (end2 + pathR - 1) / 9;
            int[][] ranges = { new[] { 0, b1 - 1 }, new[] { b1, b2 - 1 }, new[] { b2, rows - 1 } };
            string[] desc = { "формирующий", "продуктивный", "жатвы" };
            for (int k = 0; k < 3; k++)
            {
                // A range is clamped to the last row and skipped if it ends up empty, which
                // happens when a boundary lies beyond the drawn tape.
                int r0 = ranges[k][0], r1 = Math.Min(ranges[k][1], rows - 1);
                if (r1 < r0) continue;
                double yTop = 92 + r0 * 44 + 3, yBot = 92 + (r1 + 1) * 44 - 3;
                double ymid = (yTop + yBot) / 2;
                int start2 = k == 0 ? 0 : (k == 1 ? end1 : end2);
                // A cycle is active from its start age until the next boundary. The third cycle
                // has no upper end.
                bool active = age >= start2 && (k == 2 || age < (k == 0 ? end1 : end2));
                // The bracket is drawn as a right-side hook spanning the cycle's rows, 3 pixels
                // inside the row edges. It is thicker and fully gold when the cycle is active.
                PcPath(cv, "M650," + PcF(yTop) + " L658," + PcF(yTop) + " L658," + PcF(yBot) + " L650," + PcF(yBot), null, active ? Gold : PcA(192, Gold), active ? 2 : 1.4);
                PcText(cv, 684, ymid, cycleNums[k + 1].ToString(), 22, active ? Gold : Rose, 1, false, null, active);
                PcText(cv, 684, ymid + 16, desc[k], 9, active ? Gold : Dim, 1, true);
            }
            PcText(cv, 370, 92 + rows * 44 + 42, "большие циклы: " + cycleNums[1] + " (до " + (birthYear + end1) + "), " + cycleNums[2] + " (" + (birthYear + end1) + "–" + (birthYear + end2) + "), " + cycleNums[3] + " (с " + (birthYear + end2) + ")", 11, Ink, 1, true);
            PcCaption(cv, 740, h + 6, "Жизнь по девятилетиям: каждая строка — круг от личного года 1 до 9, справа — три больших цикла.");
            return cv;
        }

        public static FrameworkElement CyMilestoneWheel(int pathR, string date, int py, IList<Tuple<string, int, string, bool>> marks)
        {
            var cv = New(560, 590);
            PcFrame(cv, 560, 560);
            PcText(cv, 280, 36, "Вехи на девятилетнем круге", 15, Rose);
            PcRing(cv, 280, 290, 150, 210, PcDeep);
            PcCircle(cv, 280, 290, 210, null, Ink, 1.4);
            PcCircle(cv, 280, 290, 150, null, Ink, 0.8);
            // py selects the same 40-degree slot used in the nine-year circle, with year 1
            // straight up.
            double ang = -90 + 40 * (py - 1);
            var hot = PcSector(cv, 280, 290, 60, 150, ang - 20, ang + 20, A(48, Gold), Gold, 1.2);
            hot.Effect = PcGlow(Gold, 16, 0.7);
            PcSector(cv, 280, 290, 150, 210, ang - 20, ang + 20, A(24, Gold), Gold, 0.8);
            PcCircle(cv, 280, 290, 60, PcDeep, Ink, 0.8);
            for (int k = 1; k <= 9; k++)
            {
                double b = -90 + 40 * (k - 1);
                // The spokes follow each sector's leading edge (b - 20) from the hub at radius 60
                // out to the rim at 210.
                Point b1 = PcPolar(280, 290, 60, b - 20), b2 = PcPolar(280, 290, 210, b - 20);
                PcLine(cv, b1.X, b1.Y, b2.X, b2.Y, Ink, 0.6);
                var num = PcPolar(280, 290, 105, b);
                bool cur = k == py;
                PcText(cv, num.X, num.Y + 9, k.ToString(), 26, cur ? Gold : Rose, 1, false, null, cur);
                // Marks are grouped by Item2, the personal-year number. A mark whose Item2 lies
                // outside 1..9 is never drawn.
                var hits = marks.Where(m => m.Item2 == k).ToList();
                if (hits.Count == 0) continue;
                var cen = PcPolar(280, 290, 180, b);
                if (hits.Count >= 3)
                {
                    double yy = cen.Y + 4 - 6.5 * (hits.Count - 1);
                    foreach (var mk in hits)
                    {
                        PcRuns(cv, cen.X, yy, 9.5, 1, false, null, PcR(mk.Item1 + "  ", mk.Item4 ? Gold : Ink), PcR(mk.Item3, mk.Item4 ? Gold : Dim));
                        yy += 13;
                    }
                }
                else
                {
                    // With one or two marks, each takes two lines and entries are 26 pixels apart.
                    // One mark starts at cen.Y - 1; two start at cen.Y - 14 and cen.Y + 12.
                    double yy = cen.Y - 1 - 13 * (hits.Count - 1);
                    foreach (var mk in hits)
                    {
                        Color c1 = mk.Item4 ? Gold : Ink, c2 = mk.Item4 ? Gold : Dim;
                        PcText(cv, cen.X, yy, mk.Item1, 11, c1, 1, false, null, mk.Item4);
                        PcText(cv, cen.X, yy + 12, mk.Item3, 9, c2, 1, true);
                        yy += 26;
                    }
                }
            }
            PcText(cv, 280, 286, "путь " + pathR, 13, Rose);
            PcText(cv, 280, 304, date, 10, Ink);
            PcCaption(cv, 560, 566, "Вехи жизни, разнесённые по числам личного года: рождение, смена больших циклов и годы нынешнего круга.");
            return cv;
        }

        public static FrameworkElement PinDiamondScheme(int cur)
        {
            // LeafFrame hands back both an outer element and, through the out argument, the canvas
            // to draw on. Drawing goes to the canvas, but the outer element is what gets returned.
            Canvas cv; var fe = LeafFrame(30, 16, 560, 592, out cv);
            LeafTitle(cv, 310, 40, "Ромб пиннаклов и вызовов", 16, Gold); PinDiamond(cv,
                new[] { "М", "Д", "Г" }, 15, new[] { "М+Д", "Д+Г", "I+II", "М+Г" }, 15,
                new[] { "М−Д", "Д−Г", "1−2", "М−Г" }, 13, cur);
            return fe;
        }
    }
}
