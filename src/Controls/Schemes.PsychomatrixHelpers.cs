/*
 * Draws a person's psychomatrix (a 3×3 digit square with line totals around it) and a table of
 * letters under the numbers 1–9, plus the shared drawing helpers used to build them. Each helper
 * takes a target Canvas, creates one WPF shape or TextBlock in local coordinates, adds it as a
 * child and mostly returns it for further styling. Text is placed by measuring the TextBlock at
 * unbounded size, then shifting its left edge by the anchor and its top by the font's baseline
 * offset, so the y passed in is always the baseline. The private Leaf helpers take colours and
 * mark what they draw as not hit-testable; the public Pyn helpers take brushes and replace a
 * missing fill with Transparent. Dash lengths are given in absolute units and divided by the
 * stroke thickness, because WPF measures dash arrays in multiples of the thickness.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Numerograph.Controls
{
    /// <summary>
    /// Scheme leaves drawn from plain data in local coordinates. The caller places them in a parent canvas.
    /// Colours come from the theme. Empty places are filled with the hole colour.
    /// </summary>
    public static partial class Schemes
    {
        // ------------------------------------------------------------ psychomatrix leaf

        private static void PsqOpBox(Canvas c, double x, double y, string label, string value)
        {
            // Draws a 150×56 outlined box with a small label near its top left and the value
            // centred 75 units in, on a baseline 42 below the box top.
            LeafRect(c, x, y, 150, 56, null, LeafLineInk, 1.2);
            LeafT(c, x + 8, y + 16, label, 11, Dim);
            LeafT(c, x + 75, y + 42, value, 18, Gold, 1);
        }

        private static string PsqPlus(int n)
        {
            // Two or more digits are spelled out as a sum of their digits, e.g. 28 gives "2+8" and
            // 123 gives "1+2+3"; values below 10 come back unchanged.
            if (n >= 10) return string.Join("+", n.ToString().Select(ch => ch.ToString()));
            return n.ToString();
        }

        private static string PsqDigits(int n)
        {
            // Picks the Russian noun form from the last one and two digits: 1, 21 or 101 take the
            // singular; 2–4, 22 or 34 take the "few" form; 11–14, 5–20 and 0 take the "many" form.
            // For example, 13 has last 3 but lastTwo 13, so it falls through to "цифр".
            int last = n % 10, lastTwo = n % 100;
            string word = last == 1 && lastTwo != 11 ? "цифра"
                : last >= 2 && last <= 4 && (lastTwo < 12 || lastTwo > 14) ? "цифры" : "цифр";
            return n.ToString() + " " + word;
        }

        /// <summary>The 3×3 square of a person: count[1..9] — how often each digit occurs, lines[0..7] — line totals.</summary>
        public static FrameworkElement PsqPerson(string title, string sub, int[] count, int[] lines)
        {
            Canvas c;
            var frame = LeafFrame(40, 12, 562, 540, out c);
            LeafTitle(c, 320, 34, title, 17, Gold);
            LeafT(c, 320, 54, sub, 12, Dim, 1, true);
            LeafRect(c, 130, 100, 360, 360, null, LeafLineInk, 1.6);
            for (int row = 0; row < 3; row++)
                for (int col = 0; col < 3; col++)
                {
                    // Digits run down the columns, not across rows: column 0 holds 1, 2, 3 from
                    // top to bottom, column 1 holds 4, 5, 6 and column 2 holds 7, 8, 9. For
                    // example, row 1, column 2 gives 1 + 1 + 6 = 8. The count array must therefore
                    // have at least 10 entries.
                    int digit = 1 + row + 3 * col;
                    double x = 130 + 120 * col, y = 100 + 120 * row;
                    int n = count[digit];
                    // An empty cell is filled inset by one unit on each side, so the 118×118 fill
                    // leaves the surrounding grid strokes visible.
                    if (n == 0) LeafRect(c, x + 1, y + 1, 118, 118, LeafDeep, null, 0);
                    LeafT(c, x + 7, y + 16, digit.ToString(), 11, Gold);
                    LeafT(c, x + 114, y + 112, PsqCellCap[digit], 9, Dim, 2, true);
                    // A digit that occurs n times is written n times, capped at seven copies so
                    // the string still fits in a 120-wide cell.
                    string digits = n == 0 ? "—" : new string((char)('0' + digit), Math.Min(n, 7));
                    // The font shrinks as the string grows: one to three copies use 30, four or
                    // five use 24, and six or more use 19.
                    double size = n >= 6 ? 19 : n >= 4 ? 24 : 30;
                    // An empty cell shows a dash in the Dim colour at half alpha. Spacing 1 turns
                    // on the hair spaces between the repeated digits.
                    LeafT(c, x + 60, y + 70, digits, size, n == 0 ? Color.FromArgb(128, Dim.R, Dim.G, Dim.B) : Gold,
                        1, false, false, 1);
                }
            // These four lines split the 360-unit square into 120-unit cells at x 250 and 370 and
            // y 220 and 340. They are drawn after the cells so they lie on top of the empty-cell
            // fills.
            LeafLine(c, 250, 100, 250, 460, LeafLineInk, 1.2);
            LeafLine(c, 130, 220, 490, 220, LeafLineInk, 1.2);
            LeafLine(c, 370, 100, 370, 460, LeafLineInk, 1.2);
            LeafLine(c, 130, 340, 490, 340, LeafLineInk, 1.2);
            // The maximum is taken over all eight totals, so every total equal to it is
            // highlighted, including ties. The lines array must hold at least eight values, and
            // Max throws on an empty array.
            int max = lines.Max();
            for (int i = 0; i < 3; i++)
            {
                // Totals 0–2 sit to the right of the three rows, at the row centres y 160, 280 and
                // 400. Totals 3–5 sit below the three columns, at the column centres x 190, 310
                // and 430.
                PsqLineDisk(c, 524, 160 + 120 * i, lines[i], max);
                LeafT(c, 548, 164 + 120 * i, PsqLineName[i], 11, Dim);
                PsqLineDisk(c, 190 + 120 * i, 494, lines[3 + i], max);
                LeafT(c, 190 + 120 * i, 528, PsqLineName[3 + i], 11, Dim, 1);
            }
            // Dashed diagonals lead from the square's top-left and bottom-left corners out to the
            // disks for totals 6 and 7.
            LeafLine(c, 100, 70, 130, 100, Hair, 0.8, new double[] { 4, 3 });
            PsqLineDisk(c, 86, 56, lines[6], max);
            LeafT(c, 86, 30, "духовность", 11, Dim, 1);
            LeafLine(c, 100, 490, 130, 460, Hair, 0.8, new double[] { 4, 3 });
            PsqLineDisk(c, 86, 504, lines[7], max);
            LeafT(c, 86, 540, "темперамент", 11, Dim, 1);
            return frame;
        }

        private static void PsqLineDisk(Canvas c, double x, double y, int n, int max)
        {
            // A disk is highlighted only when it reaches the maximum and that maximum is positive,
            // so all-zero totals highlight nothing.
            bool best = n == max && max > 0;
            var disk = LeafCircle(c, x, y, 17, best ? Color.FromArgb(48, Gold.R, Gold.G, Gold.B) : LeafHole,
                best ? Gold : Hair, best ? 1.6 : 1);
            if (best) disk.Effect = LeafGlow(Gold);
            LeafT(c, x, y + 6, n.ToString(), 16, best ? Gold : Ink, 1);
        }

        // ------------------------------------------------------------ leaf helpers

        /// <summary>A w×h page whose inner canvas is shifted by (-x0, -y0).</summary>
        private static Canvas LeafFrame(double x0, double y0, double w, double h, out Canvas inner)
        {
            // Shifting the inner canvas by (-x0, -y0) lets callers draw in their own coordinates.
            // In PsqPerson, the local point (40, 12) lands at the frame's top left.
            var outer = New(w, h);
            inner = new Canvas();
            Canvas.SetLeft(inner, -x0);
            Canvas.SetTop(inner, -y0);
            outer.Children.Add(inner);
            return outer;
        }

        /// <summary>Anchored text. anchor: 0 start, 1 middle, 2 end; y is the baseline.</summary>
        private static TextBlock LeafT(Canvas c, double x, double y, string s, double size, Color col,
            int anchor = 0, bool italic = false, bool glow = false, double spacing = 0)
        {
            // Empty or null text adds nothing and returns null, so a caller that styles the result
            // must check for null first.
            if (string.IsNullOrEmpty(s)) return null;
            var style = italic ? FontStyles.Italic : FontStyles.Normal;
            // Any positive spacing inserts a single hair space (U+200A) between characters; the
            // size of the spacing value has no effect beyond turning this on.
            var tb = new TextBlock
            {
                Text = spacing > 0 ? string.Join("\u200A", s.Select(ch => ch.ToString())) : s,
                FontFamily = LeafFont, FontSize = size, FontStyle = style, Foreground = B(col),
                IsHitTestVisible = false,
            };
            // Measuring at unbounded size gives the natural one-line width that the anchor needs;
            // the element is not yet in a layout pass at this point.
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double w = tb.DesiredSize.Width;
            Canvas.SetLeft(tb, anchor == 2 ? x - w : anchor == 1 ? x - w / 2.0 : x);
            // The top is lifted by the font's baseline distance at this size and style, so y ends
            // up on the baseline whatever the font.
            Canvas.SetTop(tb, y - LeafBaseline(size, style));
            if (glow) tb.Effect = new DropShadowEffect { BlurRadius = 6, ShadowDepth = 0, Color = col, Opacity = 0.55 };
            c.Children.Add(tb);
            return tb;
        }

        private static double LeafBaseline(double size, FontStyle st)
        {
            // The baseline is a metric of the typeface and size, not of the sample text, so any
            // short sample gives the same value.
            var ft = new FormattedText("Ag", CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(LeafFont, st, FontWeights.Normal, FontStretches.Normal), size, Brushes.White, 1);
            return ft.Baseline;
        }

        /// <summary>Title in capitals; lower-case letters of the source become smaller capitals.</summary>
        private static void LeafTitle(Canvas c, double cx, double y, string s, double size, Color col, bool fromLeft = false)
        {
            var blocks = new List<TextBlock>();
            double total = 0;
            foreach (char ch in s)
            {
                // Each character gets its own TextBlock, so lower-case letters can be drawn as
                // capitals at 80% of the size while upper-case ones keep the full size.
                bool lower = char.IsLower(ch);
                var tb = new TextBlock
                {
                    Text = char.ToUpper(ch).ToString(), FontFamily = LeafFont,
                    FontSize = lower ? size * 0.8 : size, Foreground = B(col), IsHitTestVisible = false,
                };
                tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                blocks.Add(tb);
                // Each glyph advances by its measured width plus a 2-unit gap; a space advances by
                // 0.3 × size instead of its measured width.
                total += (ch == ' ' ? size * 0.3 : tb.DesiredSize.Width) + 2;
            }
            // The trailing 2-unit gap is removed before centring. For example, glyph widths 10, 8
            // and 8 give total 32, so the text starts 15 units left of cx.
            double x = fromLeft ? cx : cx - (total - 2) / 2.0;
            for (int i = 0; i < blocks.Count; i++)
            {
                var tb = blocks[i];
                Canvas.SetLeft(tb, x);
                // Each block uses the baseline for its own font size, so the smaller capitals sit
                // on the same line as the full-size ones.
                Canvas.SetTop(tb, y - LeafBaseline(tb.FontSize, FontStyles.Normal));
                c.Children.Add(tb);
                x += (s[i] == ' ' ? size * 0.3 : tb.DesiredSize.Width) + 2;
            }
        }

        private static Rectangle LeafRect(Canvas c, double x, double y, double w, double h, Color? fill, Color? stroke,
            double thick, double[] dash = null)
        {
            var r = new Rectangle
            {
                Width = w, Height = h,
                Fill = fill.HasValue ? B(fill.Value) : null,
                Stroke = stroke.HasValue ? B(stroke.Value) : null,
                StrokeThickness = thick, IsHitTestVisible = false,
            };
            // Dashes are skipped when thick is zero, which also avoids dividing by zero. For
            // example, dash {4, 3} at thickness 2 becomes {2, 1.5} thicknesses, which is still 4
            // and 3 units long.
            if (dash != null && thick > 0) r.StrokeDashArray = new DoubleCollection(dash.Select(v => v / thick));
            Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
            c.Children.Add(r); return r;
        }

        private static Ellipse LeafCircle(Canvas c, double cx, double cy, double r, Color? fill, Color? stroke = null, double thick = 0)
        {
            var e = new Ellipse
            {
                Width = r * 2, Height = r * 2,
                Fill = fill.HasValue ? B(fill.Value) : null,
                Stroke = stroke.HasValue ? B(stroke.Value) : null,
                StrokeThickness = thick, IsHitTestVisible = false,
            };
            // The circle is positioned by its centre: the bounding box is offset by the radius on
            // both axes.
            Canvas.SetLeft(e, cx - r); Canvas.SetTop(e, cy - r);
            c.Children.Add(e); return e;
        }

        private static void LeafLine(Canvas c, double x1, double y1, double x2, double y2, Color col, double thick,
            double[] dash = null)
        {
            var l = new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = B(col), StrokeThickness = thick, IsHitTestVisible = false };
            // This dash array is also converted from absolute units to multiples of the thickness.
            if (dash != null) l.StrokeDashArray = new DoubleCollection(dash.Select(v => v / thick));
            c.Children.Add(l);
        }

        private static void LeafArrow(Canvas c, double x1, double y1, double x2, double y2, Color col)
        {
            LeafLine(c, x1, y1, x2, y2, col, 1.2);
            // The arrowhead is built from the unit direction and its perpendicular: a triangle
            // with its tip at the end point, 8 units long and 4 units to each side. The shaft runs
            // all the way to the tip beneath the head.
            var dir = new Vector(x2 - x1, y2 - y1);
            dir.Normalize();
            var side = new Vector(-dir.Y, dir.X);
            var tip = new Point(x2, y2);
            var head = new Polygon
            {
                Points = new PointCollection { tip, tip - dir * 8 + side * 4, tip - dir * 8 - side * 4 },
                Fill = B(col), IsHitTestVisible = false,
            };
            c.Children.Add(head);
        }

        private static DropShadowEffect LeafGlow(Color col)
        {
            // The glow is an undirected drop shadow (depth 0) in the given colour.
            return new DropShadowEffect { BlurRadius = 14, ShadowDepth = 0, Color = col, Opacity = 0.85 };
        }

        // ------------------------------------------------------------ Pyth leaves

        public static Color PynInkLine { get { var ink = Ink; return Color.FromArgb(176, ink.R, ink.G, ink.B); } }
        /// <summary>
        /// These getters rebuild their value on every read from the current Ink and Gold.
        /// </summary>
        public static Brush PynPaper { get { return A(12, Ink); } }
        public static Brush PynDeep { get { return A(34, Ink); } }
        public static Brush PynHot { get { return A(64, Gold); } }

        /// <summary>Anchored text. anchor: 's'tart, 'm'iddle, 'e'nd; y is the baseline.</summary>
        public static TextBlock PynText(Canvas c, double x, double y, string s, double size, Color col,
            char anchor = 'm', bool italic = false, bool bold = false, double spacing = 0.0, string font = null)
        {
            if (string.IsNullOrEmpty(s)) return null;
            // As in LeafT, positive spacing puts a hair space between every pair of characters
            // before the width is measured.
            if (spacing > 0) s = string.Join("\u200A", s.Select(ch => ch.ToString()));
            // No Padding: it would skew the measured width and break every anchor.
            var tb = PynBlock(size, italic, bold, font);
            tb.Text = s;
            tb.Foreground = B(col);
            PynPlace(c, tb, x, y, anchor);
            return tb;
        }

        /// <summary>Several coloured runs — a day header or a heavenly body is written in pieces.</summary>
        public static TextBlock PynRich(Canvas c, double x, double y, IList<Tuple<string, Color>> parts, double size,
            char anchor = 'm', bool italic = false, bool bold = false)
        {
            // Runs with empty text are dropped. The block is still placed even if no run remains.
            var tb = PynBlock(size, italic, bold, null);
            foreach (var pt in parts)
                if (!string.IsNullOrEmpty(pt.Item1))
                    tb.Inlines.Add(new Run(pt.Item1) { Foreground = B(pt.Item2) });
            PynPlace(c, tb, x, y, anchor);
            return tb;
        }

        /// <summary>Text whose integers from 'marks' are drawn in a second colour (the matrix ring under the date).</summary>
        public static TextBlock PynMarked(Canvas c, double x, double y, string s, double size,
            Color col, Color mark, ISet<int> marks, char anchor = 's', bool italic = false)
        {
            var parts = new List<Tuple<string, Color>>();
            int at = 0;
            // Only whole runs of digits are compared with marks, so with marks {11} the text "3 11
            // 21" marks just "11", not the 1s inside 21. A digit run too long for int fails
            // TryParse and stays unmarked.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(s ?? "", @"\d+"))
                if (int.TryParse(m.Value, out int v) && marks != null && marks.Contains(v))
                {
                    // The plain text since the previous mark is added before the marked number. It
                    // may be empty, and PynRich then drops it.
                    parts.Add(Tuple.Create(s.Substring(at, m.Index - at), col));
                    parts.Add(Tuple.Create(m.Value, mark));
                    at = m.Index + m.Length;
                }
            // The rest of the text after the last mark is added in the base colour; null text ends
            // up as one empty run.
            parts.Add(Tuple.Create(s == null ? "" : s.Substring(at), col));
            return PynRich(c, x, y, parts, size, anchor, italic);
        }

        /// <summary>Text turned by <paramref name="angle"/>° clockwise around the middle of its baseline.</summary>
        public static TextBlock PynTextRot(Canvas c, double x, double y, string s, double size, Color col, double angle)
        {
            var tb = PynText(c, x, y, s, size, col, 'm');
            if (tb == null) return null;
            double bl = PynBaseline(tb);
            // The pivot is the middle of the measured width on the baseline, which is also the
            // anchor point PynText used, so the text turns in place. RenderTransform does not
            // affect layout, and -90 reads from bottom to top.
            tb.RenderTransform = new RotateTransform(angle, tb.DesiredSize.Width / 2.0, bl);
            return tb;
        }

        private static TextBlock PynBlock(double size, bool italic, bool bold, string font)
        {
            // NoWrap keeps measurement to a single line, which PynPlace and PynWidth rely on.
            return new TextBlock
            {
                FontSize = size, FontFamily = new FontFamily(font ?? PynFont),
                FontStyle = italic ? FontStyles.Italic : FontStyles.Normal,
                FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
                IsHitTestVisible = false, TextWrapping = TextWrapping.NoWrap,
            };
        }

        /// <summary>How far the alphabetic baseline sits below the element's top, at the element's own size.</summary>
        private static double PynBaseline(TextBlock tb)
        {
            var tf = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, FontStretches.Normal);
            // The baseline is taken from the block's own family, style, weight and size, so bold
            // or italic text lines up on the same y as regular text.
            var ft = new FormattedText("Hg", CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, tf, tb.FontSize, Brushes.Black);
            return ft.Baseline;
        }

        /// <summary>Anchors x horizontally (middle/end at x) and the measured baseline at y.</summary>
        private static void PynPlace(Canvas c, TextBlock tb, double x, double y, char anchor)
        {
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double w = tb.DesiredSize.Width;
            // Any anchor other than 'm' or 'e' is treated as start.
            Canvas.SetLeft(tb, anchor == 'm' ? x - w / 2.0 : anchor == 'e' ? x - w : x);
            Canvas.SetTop(tb, y - PynBaseline(tb));
            c.Children.Add(tb);
        }

        // Width in local units of one line — the table divides its columns into equal shares.
        public static double PynWidth(string s, double size, bool italic = false, bool bold = false)
        {
            var tb = PynBlock(size, italic, bold, null);
            tb.Text = s ?? "";
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // This uses the same block settings as PynText without spacing, so the width agrees
            // with what PynText would draw for the same string.
            return tb.DesiredSize.Width;
        }

        public static DoubleCollection PynDash(double thick, params double[] svg)
        {
            var d = new DoubleCollection();
            // Thickness is clamped to at least 0.1 before dividing, so a zero thickness still
            // gives finite dash values.
            foreach (double v in svg) d.Add(v / Math.Max(0.1, thick));
            return d;
        }

        public static Rectangle PynRect(Canvas c, double x, double y, double w, double h, Brush fill, Color? stroke,
            double thick = 1, DoubleCollection dash = null)
        {
            // A missing fill becomes Transparent instead of null. In WPF this makes the interior
            // hit-testable, and these Pyn shapes leave hit testing on.
            var r = new Rectangle { Width = w, Height = h, Fill = fill ?? Brushes.Transparent };
            if (stroke.HasValue) { r.Stroke = B(stroke.Value); r.StrokeThickness = thick; }
            if (dash != null) r.StrokeDashArray = dash;
            Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
            c.Children.Add(r); return r;
        }

        public static Ellipse PynCircle(Canvas c, double cx, double cy, double r, Brush fill, Color? stroke,
            double thick = 1, DoubleCollection dash = null)
        {
            var e = new Ellipse { Width = r * 2, Height = r * 2, Fill = fill ?? Brushes.Transparent };
            if (stroke.HasValue) { e.Stroke = B(stroke.Value); e.StrokeThickness = thick; }
            if (dash != null) e.StrokeDashArray = dash;
            Canvas.SetLeft(e, cx - r); Canvas.SetTop(e, cy - r);
            c.Children.Add(e); return e;
        }

        public static Line PynLine(Canvas c, double x1, double y1, double x2, double y2, Color col, double thick = 1,
            DoubleCollection dash = null)
        {
            var l = new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = B(col), StrokeThickness = thick };
            if (dash != null) l.StrokeDashArray = dash;
            c.Children.Add(l); return l;
        }

        public static Shape PynPoly(Canvas c, IEnumerable<Point> pts, Brush fill, Color? stroke, double thick = 1,
            bool closed = true)
        {
            Shape s;
            // A closed shape is a Polygon, which joins the last point back to the first; otherwise
            // it is a Polyline left open.
            if (closed) s = new Polygon { Points = new PointCollection(pts), Fill = fill ?? Brushes.Transparent };
            else s = new Polyline { Points = new PointCollection(pts), Fill = fill ?? Brushes.Transparent };
            if (stroke.HasValue) { s.Stroke = B(stroke.Value); s.StrokeThickness = thick; }
            // Round joins stop sharp corners from spiking out past the points at thick strokes.
            s.StrokeLineJoin = PenLineJoin.Round;
            c.Children.Add(s); return s;
        }

        public static Path PynPath(Canvas c, Geometry g, Brush fill, Color? stroke, double thick = 1)
        {
            var p = new Path { Data = g, Fill = fill ?? Brushes.Transparent };
            if (stroke.HasValue) { p.Stroke = B(stroke.Value); p.StrokeThickness = thick; }
            c.Children.Add(p); return p;
        }

        // T is constrained to class, not UIElement: a WPF type in a constraint is loaded with the class,
        // and the Systems call Schemes (PynCap, the data rows) where WPF may not load.
        public static T PynGlow<T>(T e, Color col, double blur = 14, double opacity = 0.75) where T : class
        {
            // A value that is not a UIElement is returned unchanged, without an effect.
            if (e is UIElement u) u.Effect = new DropShadowEffect { BlurRadius = blur, ShadowDepth = 0, Color = col, Opacity = opacity };
            return e;
        }

        /// <summary>
        /// Adds a child canvas of the parent's size, clipped so that nothing drawn into it shows inside the given
        /// circles (centre, radius).
        /// </summary>
        public static Canvas PynUnder(Canvas parent, IEnumerable<Tuple<Point, double>> holes)
        {
            var under = new Canvas { Width = parent.Width, Height = parent.Height };
            // With Nonzero, overlapping circles merge into one union, so an area covered by two
            // holes stays excluded instead of being included again as it would be under EvenOdd.
            var g = new GeometryGroup { FillRule = FillRule.Nonzero };
            foreach (var h in holes) g.Children.Add(new EllipseGeometry(h.Item1, h.Item2, h.Item2));
            // The clip is the parent's full rectangle minus the circles, so anything drawn into
            // the child shows everywhere except inside the holes.
            under.Clip = new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(new Rect(0, 0, parent.Width, parent.Height)), g);
            parent.Children.Add(under);
            return under;
        }

        public static void PynArrow(Canvas c, double x1, double y1, double x2, double y2, Color col, double thick = 1.2)
        {
            double dx = x2 - x1, dy = y2 - y1, len = Math.Sqrt(dx * dx + dy * dy);
            // Arrows shorter than one unit are skipped, which also avoids dividing by a near-zero
            // length.
            if (len < 1) return;
            // The head scales with thickness. At the default 1.2 it is 8.4 long and 4.2 wide to
            // each side.
            double ux = dx / len, uy = dy / len, hl = 7 * thick, hw = 3.5 * thick;
            // The shaft stops 0.8 head-lengths before the tip (6.72 units at thickness 1.2), so
            // the line's end stays hidden under the head and does not poke through the point.
            PynLine(c, x1, y1, x2 - ux * hl * 0.8, y2 - uy * hl * 0.8, col, thick);
            var head = new[] { new Point(x2, y2), new Point(x2 - ux * hl - uy * hw, y2 - uy * hl + ux * hw),
                new Point(x2 - ux * hl + uy * hw, y2 - uy * hl - ux * hw) };
            PynPoly(c, head, B(col), null);
        }

        public static string PynCap(string word)
        {
            // Null or empty input is returned as given; otherwise the first letter is upper-cased
            // and the rest lower-cased, e.g. "mARS" gives "Mars".
            return string.IsNullOrEmpty(word) ? word : char.ToUpperInvariant(word[0]) + word.Substring(1).ToLowerInvariant();
        }

        // ------------------------------------------------------------ letter table
        // Latin and Cyrillic letters under the nine columns of the numbers 1–9.
        /// <summary>hot: letters that carry ink — top letters of name lines plus Y.</summary>
        public static FrameworkElement PynLetterTable(ISet<char> hot)
        {
            // The nine 70-wide columns start at x 45 and end at 675 inside the 720-wide page. The
            // header row spans y 58–94, the Latin rows 94–202, the Cyrillic rows 216–360, and the
            // footnote baseline is at 384.
            const double w = 720, h = 400;
            var page = New(w, h);
            PynRect(page, 6, 6, w - 12, h - 12, null, Hair);
            PynText(page, w / 2, 34, "ЛАТИНИЦА И КИРИЛЛИЦА ПОД ДЕВЯТЬЮ СТОЛБЦАМИ", 17, Gold);
            for (int col = 0; col < 9; col++)
            {
                double x = 45 + 70 * col;
                PynRect(page, x, 58, 70, 36, PynDeep, PynInkLine);
                PynText(page, x + 35, 83, (col + 1).ToString(), 20, Rose, 'm', false, true);
            }
            // Each string is one row of the table, and its n-th letter belongs to column n + 1.
            var lat = new[] { "ABCDEFGHI", "JKLMNOPQR", "STUVWXYZ" };
            var rus = new[] { "АБВГДЕЁЖЗ", "ИЙКЛМНОПР", "СТУФХЦЧШЩ", "ЪЫЬЭЮЯ" };
            PynLetterRows(page, lat, 94, hot);
            PynLetterRows(page, rus, 216, hot);
            // The rotated labels are centred on their blocks: y 148 is the middle of 94–202 and y
            // 288 the middle of 216–360.
            PynTextRot(page, 30, 148, "латиница", 11, Dim, -90);
            PynTextRot(page, 30, 288, "кириллица", 11, Dim, -90);
            PynText(page, w / 2, h - 16, "Число буквы — номер её столбца. Гласные: A E I O U (Y — по звучанию); А Е Ё И О У Ы Э Ю Я. Й — согласная.",
                11, Dim, 'm', true);
            return page;
        }

        private static void PynLetterRows(Canvas c, string[] rows, double top, ISet<char> hot)
        {
            for (int r = 0; r < rows.Length; r++)
                for (int col = 0; col < 9; col++)
                {
                    double x = 45 + 70 * col, y = top + 36 * r;
                    // Rows shorter than nine letters are padded with blanks. Blank cells still get
                    // a frame but no text, e.g. the last cell of "STUVWXYZ" and the last three of
                    // "ЪЫЬЭЮЯ".
                    char ch = col < rows[r].Length ? rows[r][col] : ' ';
                    // The lookup compares chars exactly, and every table letter is upper case, so
                    // hot must hold upper-case letters to highlight anything.
                    bool isHot = ch != ' ' && hot != null && hot.Contains(ch);
                    PynRect(c, x, y, 70, 36, isHot ? PynHot : null,
                        isHot ? Gold : Color.FromArgb(176, Gold.R, Gold.G, Gold.B), isHot ? 1.4 : 0.8);
                    if (ch != ' ')
                    {
                        PynText(c, x + 35, y + 25, ch.ToString(), 19, isHot ? Gold : Ink, 'm', false, isHot);
                        // The column number is drawn small and end-anchored at the cell's top
                        // right corner, in gold on hot cells.
                        PynText(c, x + 66, y + 11, (col + 1).ToString(), 9, isHot ? Gold : Dim, 'e');
                    }
                }
        }
    }
}
