using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Numerograph.Controls
{
    /// <summary>
    /// Schemes drawn on a <see cref="Canvas"/>: the comparison sheets of a pair
    /// («Cmp*») and the shared drawing primitives.
    ///
    /// Palette: accent #F4C95D (gold), green #5EE0B5, red #F7A38E, ink
    /// #F5EFDD/#A9B8A8 (inscriptions/muted); the theme's colours take precedence
    /// when a theme is set.
    /// </summary>
    public static partial class Schemes
    {
        // ============ comparison of a pair ============

        /// <summary>
        /// The circle of friendship of the numbers 1–9: three families (1·5·7, 2·4·8, 3·6·9)
        /// as triangles, dashed links between different families, and the pair's two
        /// numbers highlighted and joined.
        /// </summary>
        public static FrameworkElement CmpCircle(int pa, int pb, char rel)
        {
            var sheet = LeafFrame(34, 34, 532, 598, out var ink);
            LeafCircle(ink, 300, 300, 254, null, LeafDeep, 8);
            LeafCircle(ink, 300, 300, 258, null, LeafLineInk, 1.6);
            LeafCircle(ink, 300, 300, 250, null, Hair, 0.6);

            var pt = new Point[10];
            // The array is indexed by the number itself, so slot 0 stays unused. With a start of
            // −90° and 40° per step, 1 sits straight above the centre at (300, 90) and the rest
            // follow clockwise; 4 lands at about (482, 405).
            for (int n = 1; n <= 9; n++) pt[n] = OnCircle(300, 300, 210, n - 1, 9);

            // friendships between different families
            int[][] links =
            {
                new[] { 1, 2 }, new[] { 1, 3 }, new[] { 2, 6 }, new[] { 2, 9 },
                new[] { 3, 5 }, new[] { 4, 6 }, new[] { 4, 7 }, new[] { 6, 8 },
            };
            foreach (var k in links)
                LeafLine(ink, pt[k[0]].X, pt[k[0]].Y, pt[k[1]].X, pt[k[1]].Y, Hair, 0.9, new double[] { 5, 4 });

            // Triangles go over the dashed cross-family links already drawn, but under the pair's
            // gold link drawn next.
            CmpTriangle(ink, pt[1], pt[5], pt[7], Rose);
            CmpTriangle(ink, pt[2], pt[4], pt[8], LeafLineInk);
            CmpTriangle(ink, pt[3], pt[6], pt[9], Gold);

            // the pair's link: solid for kinship/friendship, dashed otherwise
            if (pa >= 1 && pa <= 9 && pb >= 1 && pb <= 9 && pa != pb)
            {
                // The keys are the Cyrillic letters Р and Д used in the relation legend. A Latin
                // look-alike would never match, and the link would be dashed.
                bool solid = rel == 'Р' || rel == 'Д';
                LeafLine(ink, pt[pa].X, pt[pa].Y, pt[pb].X, pt[pb].Y, Gold, 2.6,
                    solid ? null : new double[] { 6, 4 });
            }

            // Nodes come last so their discs cover the ends of the links and triangle edges that
            // meet at each number.
            for (int n = 1; n <= 9; n++)
            {
                bool hot = n == pa || n == pb;
                // An opaque hole disc under every node keeps lines from showing through the
                // translucent gold fill of a highlighted node.
                LeafCircle(ink, pt[n].X, pt[n].Y, 24, LeafHole, null, 0);
                var node = LeafCircle(ink, pt[n].X, pt[n].Y, 24,
                    hot ? GemA(48, Gold) : null, hot ? Gold : LeafLineInk, hot ? 2 : 1.3);
                if (hot) node.Effect = LeafGlow(Gold);
                LeafT(ink, pt[n].X, pt[n].Y + 8, n.ToString(), 22, hot ? Gold : Rose, 1, false, false, 0);
            }

            LeafCircle(ink, 300, 300, 46, LeafDeep, LeafLineInk, 0.8);
            LeafTitle(ink, 300, 296, "КРУГ", 12, Gold, false);
            LeafTitle(ink, 300, 312, "ДРУЖБЫ", 12, Gold, false);

            // legend
            LeafLine(ink, 40, 596, 70, 596, Rose, 2, null);
            LeafT(ink, 76, 600, "1 · 5 · 7 — ум и воля", 11, Ink, 0, false, false, 0);
            LeafLine(ink, 232, 596, 262, 596, LeafLineInk, 2, null);
            LeafT(ink, 268, 600, "2 · 4 · 8 — дело", 11, Ink, 0, false, false, 0);
            LeafLine(ink, 392, 596, 422, 596, Gold, 2, null);
            LeafT(ink, 428, 600, "3 · 6 · 9 — сердце", 11, Ink, 0, false, false, 0);
            LeafLine(ink, 200, 618, 230, 618, Hair, 0.9, new double[] { 5, 4 });
            LeafT(ink, 236, 622, "дружба между разными семьями", 11, Ink, 0, false, false, 0);
            return sheet;
        }

        /// <summary>An outlined triangle of one family of numbers.</summary>
        private static void CmpTriangle(Canvas c, Point a, Point b, Point d, Color col)
        {
            c.Children.Add(new Polygon
            {
                Points = new PointCollection { a, b, d },
                Stroke = B(col), StrokeThickness = 2, IsHitTestVisible = false,
            });
        }

        /// <summary>
        /// The 9×9 table of number friendship (row — the first person, column — the second);
        /// the pair's cells for path, expression and soul are framed in gold.
        /// </summary>
        public static FrameworkElement CmpTable(char[,] tab, string nameA, string nameB,
            int pa, int pb, int ea, int eb, int sa, int sb)
        {
            var sheet = LeafFrame(40, 16, 480, 530, out var ink);
            LeafTitle(ink, 280, 38, "Таблица дружбы чисел", 16, Gold, false);

            // marks of the pair's cells, key = row·10 + column
            var tags = new Dictionary<int, List<string>>();
            void Tag(int row, int col, string s)
            {
                // Numbers outside 1–9, such as 0, 11 or 22, have no cell and get no mark.
                if (row < 1 || row > 9 || col < 1 || col > 9) return;
                // Columns run 1–9, so row·10 + column is unique and the frame loop splits it back
                // with /10 and %10. For example, row 3, column 7 gives 37.
                int key = row * 10 + col;
                if (!tags.ContainsKey(key)) tags[key] = new List<string>();
                // Several levels may land on one cell. Their labels then pile up in call order,
                // e.g. "путь·душа", and are drawn in the smaller 7-point size.
                tags[key].Add(s);
            }
            Tag(pa, pb, "путь");
            Tag(ea, eb, "выр.");
            Tag(sa, sb, "душа");

            // The grid spans x 88–502 and y 70–484, which leaves room for the legend at y 498.
            const double cell = 46, left = 88, top = 70;
            for (int col = 1; col <= 9; col++)
                LeafT(ink, left + cell / 2 + cell * (col - 1), 62, col.ToString(), 15,
                    col == pb ? Gold : Rose, 1, false, col == pb, 0);

            for (int row = 1; row <= 9; row++)
            {
                double y = top + cell * (row - 1);
                LeafT(ink, 74, y + 28, row.ToString(), 15, row == pa ? Gold : Rose, 2, false, row == pa, 0);
                for (int col = 1; col <= 9; col++)
                {
                    double x = left + cell * (col - 1);
                    // The table is read zero-based and must be at least 9×9.
                    char ch = tab[row - 1, col - 1];
                    LeafRect(ink, x, y, cell, cell, CmpFill(ch), Hair, 0.8, null);
                    LeafT(ink, x + 23, y + 28, ch.ToString(), 14, CmpInk(ch), 1, false, false, 0);
                }
            }

            // Frames are drawn after the whole grid so no cell covers them. At 44 wide with a 1
            // offset, they sit inside the 46 cell.
            foreach (var kv in tags)
            {
                int row = kv.Key / 10, col = kv.Key % 10;
                double x = left + cell * (col - 1);
                double y = top + cell * (row - 1);
                // Only the path cell gets the thicker frame and the glow; expression and soul
                // cells get a plain 1.5 frame.
                bool path = kv.Value.Contains("путь");
                var frame = LeafRect(ink, x + 1, y + 1, 44, 44, null, Gold, path ? 2.4 : 1.5, null);
                if (path) frame.Effect = LeafGlow(Gold);
                LeafT(ink, x + 23, y + 11, string.Join("·", kv.Value),
                    kv.Value.Count > 1 ? 7 : 8.5, Gold, 1, false, false, 0);
            }

            // legend of the relations
            char[] keys = { 'Р', 'Д', 'Н', 'С', 'З' };
            string[] labels = { "Р — родство", "Д — дружба", "Н — ровные", "С — спор", "З — зеркало" };
            // keys and labels are parallel, so labels must be at least as long as keys. At 92
            // apart, the fifth swatch starts at x 428.
            for (int v = 0; v < keys.Length; v++)
            {
                LeafRect(ink, 60 + 92 * v, 498, 16, 16, CmpFill(keys[v]), LeafLineInk, 0.6, null);
                LeafT(ink, 82 + 92 * v, 511, labels[v], 11, Ink, 0, false, false, 0);
            }
            LeafT(ink, 280, 536, "строка — " + CmpShort(nameA) + ", столбец — " + CmpShort(nameB)
                + "; золотом — клетки пары", 10.5, Dim, 1, true, false, 0);
            return sheet;
        }

        /// <summary>
        /// Three levels of comparison (soul, expression, path): the numbers of both
        /// people on one line and the verdict of every level beneath it.
        /// </summary>
        public static FrameworkElement CmpLevels(string nameA, string nameB, int[] a, int[] b,
            string[] rel, char[] relKey)
        {
            var sheet = LeafFrame(50, 16, 600, 300, out var ink);
            LeafTitle(ink, 350, 38, "Три уровня сравнения", 16, Gold, false);

            string[] levels = { "ДУША", "ВЫРАЖЕНИЕ", "ПУТЬ" };
            string[] about = { "чего хотят сердца", "как действуют и говорят", "куда ведёт судьба" };
            string[] source = { "гласные имени", "все буквы имени", "дата рождения" };
            string shortA = CmpShort(nameA), shortB = CmpShort(nameB);

            // a, b, rel and relKey are read at indices 0–2 in the order soul, expression, path, so
            // each needs at least three entries.
            for (int j = 0; j < 3; j++)
            {
                // Rows are 80 apart and start at y 62, 142 and 222. The verdict at y + 64 lands at
                // 126, 206 and 286, above the footer at 308.
                double y = 62 + 80 * j;
                LeafRect(ink, 60, y, 130, 50, null, LeafLineInk, 1, null);
                LeafT(ink, 125, y + 24, shortA, 12, Ink, 1, true, false, 0);
                LeafT(ink, 125, y + 42, source[j], 10, Dim, 1, false, false, 0);
                LeafRect(ink, 510, y, 130, 50, null, LeafLineInk, 1, null);
                LeafT(ink, 575, y + 24, shortB, 12, Ink, 1, true, false, 0);
                LeafT(ink, 575, y + 42, source[j], 10, Dim, 1, false, false, 0);

                LeafLine(ink, 190, y + 25, 510, y + 25, Hair, 1.2, null);
                LeafRect(ink, 270, y + 2, 160, 46, LeafDeep, LeafLineInk, 1, null);
                LeafTitle(ink, 350, y + 22, levels[j], 13, Rose, false);
                LeafT(ink, 350, y + 40, about[j], 10.5, Ink, 1, true, false, 0);

                // An x below 300 picks the left circle, which shows the first person's number.
                foreach (double x in new[] { 230.0, 470.0 })
                {
                    LeafCircle(ink, x, y + 25, 16, LeafHole, Gold, 1.1);
                    LeafT(ink, x, y + 30.5, (x < 300 ? a[j] : b[j]).ToString(), 15, Gold, 1, false, false, 0);
                }

                char key = relKey[j];
                // С is drawn red, Н muted and З in ink. Every other key, including Р and Д, is
                // drawn in gold.
                Color tone = key == 'С' ? Rose : key == 'Н' ? Dim : key == 'З' ? Ink : Gold;
                LeafT(ink, 350, y + 64, rel[j], 11.5, tone, 1, true, false, 0);
            }
            LeafT(ink, 350, 308, "число пары = путь одного + путь другого, сведённое (11 и 22 сохраняются)",
                11, Dim, 1, true, false, 0);
            return sheet;
        }

        /// <summary>
        /// The pair card: the first person's circle below, the second's above, and on the
        /// ray between them the verdicts of the three levels and the pair number.
        /// </summary>
        public static FrameworkElement CmpPair(string nameA, string dateA, string numsA,
            string nameB, string dateB, string numsB, string rels, int pair, string pairCalc)
        {
            var sheet = LeafFrame(100, 16, 500, 440, out var ink);
            LeafTitle(ink, 350, 38, CmpShort(nameA) + " и " + CmpShort(nameB), 16, Gold, false);
            LeafT(ink, 350, 56, "путь · выражение · душа; на луче — оценки трёх уровней и число пары",
                10.5, Dim, 1, true, false, 0);

            // the ray and the pair number on it
            LeafLine(ink, 350, 273, 350, 185, Gold, 1.4, null);
            // The disc sits halfway along the ray from y 185 to 273. The ray runs between the
            // bottom of the second person's circle (130 + 58 = 188) and the top of the first's
            // (345 − 70 = 275).
            LeafCircle(ink, 350, 229, 19, GemA(224, Rose), LeafLineInk, 0.8).Effect = LeafGlow(Rose);
            // This is a fixed dark colour, not Ink, because the disc underneath is a nearly opaque
            // rose (alpha 224) in every theme.
            LeafT(ink, 350, 236, pair.ToString(), 18, Color.FromRgb(30, 22, 18), 1, false, false, 0);

            // the second person
            LeafCircle(ink, 350, 130, 58, LeafHole, LeafLineInk, 1.3);
            LeafCircle(ink, 350, 130, 53, null, Hair, 0.5);
            LeafT(ink, 350, 112, CmpShort(nameB), 14, Rose, 1, false, false, 0);
            LeafT(ink, 350, 132, numsB, 13, Ink, 1, false, false, 0);
            LeafT(ink, 350, 148, dateB, 10, Dim, 1, false, false, 0);
            LeafT(ink, 350, 206, rels, 11, Dim, 1, true, false, 0);

            // the first person
            LeafCircle(ink, 350, 345, 70, LeafHole, null, 0);
            LeafCircle(ink, 350, 345, 70, LeafDeep, LeafLineInk, 1.5);
            LeafCircle(ink, 350, 345, 64, null, Hair, 0.6);
            LeafT(ink, 350, 327, CmpShort(nameA), 16, Gold, 1, false, false, 0);
            LeafT(ink, 350, 349, numsA, 15, Ink, 1, false, false, 0);
            LeafT(ink, 350, 367, dateA, 10, Dim, 1, false, false, 0);

            LeafT(ink, 350, 444, "красный круг на луче — число пары по пути: " + pairCalc,
                11, Dim, 1, true, false, 0);
            return sheet;
        }

        // ---- palette of the schemes ----
        /// <summary>The golden ink of the schemes (the theme's accent).</summary>
        public static Color Gold => Pick(t => t.Accent, Color.FromRgb(0xF4, 0xC9, 0x5D));
        /// <summary>Green ink (the theme's second accent).</summary>
        public static Color Emerald => Pick(t => t.Accent2, Color.FromRgb(0x5E, 0xE0, 0xB5));
        /// <summary>Red ink, darker on a light theme.</summary>
        public static Color Rose => IsLight ? Color.FromRgb(0xB0, 0x40, 0x30)
                                            : Color.FromRgb(0xF7, 0xA3, 0x8E);
        /// <summary>The ink of the inscriptions (the theme's text colour).</summary>
        public static Color Ink => Pick(t => t.Text, Color.FromRgb(0xF5, 0xEF, 0xDD));
        /// <summary>The muted ink of auxiliary inscriptions.</summary>
        public static Color Dim => Pick(t => t.TextDim, Color.FromRgb(0xA9, 0xB8, 0xA8));
        /// <summary>The scheme divider line is the half-tone of the gold.</summary>
        public static Color Hair
        {
            // Alpha 0x66 is 102/255, about 40 % of the gold. It is recomputed on each read, so it
            // follows a theme change.
            get { var d = Gold; return Color.FromArgb(0x66, d.R, d.G, d.B); }
        }

        /// <summary>
        /// Is the current theme light — its ink is dark (luminance of the <see cref="Ink"/>
        /// below half).
        /// </summary>
        public static bool IsLight
        {
            // This is the weighted luminance of the ink on the 0–255 scale, with alpha ignored;
            // dark ink means a light theme. The fallback ink F5EFDD gives 0.2126·245 + 0.7152·239
            // + 0.0722·221 ≈ 239, so it is not light. Rose reads this property, so Ink must never
            // depend on Rose or IsLight.
            get { var x = Ink; return 0.2126 * x.R + 0.7152 * x.G + 0.0722 * x.B < 128; }
        }

        // The current theme's colour; without a theme — the fallback palette.
        private static Color Pick(Func<ThemeLibrary.Theme, Color> get, Color fallback) =>
            ThemeLibrary.ThemeManager.Current is ThemeLibrary.Theme t ? get(t) : fallback;

        // ---- drawing helpers ----
        static SolidColorBrush B(Color c) => new SolidColorBrush(c);
        /// <summary>
        /// The colour's own alpha is discarded and replaced by a.
        /// </summary>
        static SolidColorBrush A(byte a, Color c) => new SolidColorBrush(Color.FromArgb(a, c.R, c.G, c.B));

        /// <summary>An empty clipped scene <see cref="Canvas"/> of the given size.</summary>
        public static Canvas New(double w, double h) => new Canvas { Width = w, Height = h, ClipToBounds = true };

        /// <summary>The title of the scheme (gold, centred, semibold).</summary>
        public static void Title(Canvas c, double cx, double y, string s)
            => T(c, cx, y, s, 16, Gold, center: true, bold: true);

        /// <summary>
        /// Inscription on «Canvas» (a measured «TextBlock» — for centring by real width):
        /// by default «Cambria», with «bold» — «Segoe UI Semibold».
        /// </summary>
        public static void T(Canvas c, double x, double y, string s,
            double size, Color col, bool center = false, bool bold = false)
        {
            // Null or empty text adds nothing to the canvas.
            if (string.IsNullOrEmpty(s)) return;
            var tb = new TextBlock
            {
                Text = s, FontSize = size, Foreground = B(col),
                FontFamily = new FontFamily(bold ? "Segoe UI Semibold" : "Cambria"),
                FontStyle = FontStyles.Normal,
                IsHitTestVisible = false,
                TextAlignment = center ? TextAlignment.Center : TextAlignment.Left,
            };
            // Measuring with unlimited space gives the natural width needed for centring; without
            // it, DesiredSize would be zero. Here y is the top edge, not the baseline as in
            // GemText.
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, center ? x - tb.DesiredSize.Width / 2 : x);
            Canvas.SetTop(tb, y);
            c.Children.Add(tb);
        }

        /// <summary>A dashed or solid unfilled circle.</summary>
        public static void Ring(Canvas c, double cx, double cy, double r, Color col, double thick = 1.2,
            DoubleCollection dash = null)
        {
            var el = new Ellipse
            {
                Width = r * 2, Height = r * 2, Stroke = B(col), StrokeThickness = thick,
                Fill = Brushes.Transparent,
            };
            if (dash != null) el.StrokeDashArray = dash;
            Canvas.SetLeft(el, cx - r); Canvas.SetTop(el, cy - r);
            c.Children.Add(el);
        }

        /// <summary>
        /// The «jewel» of the scheme: a translucent fill with the radial gradient of the tone
        /// and a stroke of the tone; «hot» — with a glow of <paramref name="tone"/>.
        /// </summary>
        public static void Disk(Canvas c, double cx, double cy, double r, Color tone, bool hot)
        {
            var el = new Ellipse { Width = r * 2, Height = r * 2 };
            // The non-hot stroke uses alpha 0x90 whatever alpha the tone has.
            el.Stroke = B(hot ? tone : Color.FromArgb(0x90, tone.R, tone.G, tone.B));
            el.StrokeThickness = hot ? 2.0 : 1.1;
            // The origin is shifted up and left for an off-centre highlight: white at the focus,
            // the tone at 55 %, and a near-transparent dark edge.
            el.Fill = new RadialGradientBrush
            {
                GradientOrigin = new Point(0.35, 0.28),
                GradientStops =
                {
                    new GradientStop(Color.FromArgb(hot ? (byte)0x66 : (byte)0x33, 0xFF, 0xFF, 0xFF), 0),
                    new GradientStop(Color.FromArgb(hot ? (byte)0x40 : (byte)0x18, tone.R, tone.G, tone.B), 0.55),
                    new GradientStop(Color.FromArgb(0x10, 0x00, 0x14, 0x0C), 1),
                }
            };
            el.Effect = hot ? new DropShadowEffect
            {
                BlurRadius = 16, ShadowDepth = 0, Color = tone, Opacity = 0.75
            } : null;
            Canvas.SetLeft(el, cx - r); Canvas.SetTop(el, cy - r);
            c.Children.Add(el);
        }

        /// <summary>
        /// A thin line of the scheme; «dash» — dashed 3/4.
        /// </summary>
        public static void Line(Canvas c, double x1, double y1, double x2, double y2, Color col,
            double thick = 1.0, bool dash = false)
        {
            var l = new System.Windows.Shapes.Line
            {
                X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = B(col), StrokeThickness = thick
            };
            // WPF dash lengths are multiples of the stroke thickness. At thickness 1 this gives
            // 3-pixel dashes and 4-pixel gaps, and both scale up with a thicker line.
            if (dash) l.StrokeDashArray = new DoubleCollection { 3, 4 };
            c.Children.Add(l);
        }

        /// <summary>
        /// A card: a rounded rectangle with a soft fill and a thin frame;
        /// «hot» — gold frame, a stronger fill and a glow of the fill colour.
        /// </summary>
        public static void Box(Canvas c, double x, double y, double w, double h, Color fill,
            Color stroke, bool hot = false)
        {
            var r = new Rectangle
            {
                Width = w, Height = h, RadiusX = 6, RadiusY = 6,
                Fill = A(hot ? (byte)0x55 : (byte)0x18, fill),
                Stroke = B(hot ? Gold : stroke),
                StrokeThickness = hot ? 1.6 : 0.9,
            };
            // The glow takes the fill colour, not the gold of the frame.
            if (hot) r.Effect = new DropShadowEffect
            {
                BlurRadius = 12, ShadowDepth = 0, Color = fill, Opacity = 0.6
            };
            Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
            c.Children.Add(r);
        }

        /// <summary>
        /// Point of the circle of radius <paramref name="r"/> by the sector index:
        /// angle «start+360·i/n», x right, y down (screen coordinates).
        /// </summary>
        public static Point OnCircle(double cx, double cy, double r, int i, int n,
            double startDeg = -90)
        {
            // The angle is converted from degrees to radians. Because y grows downward, −90° is
            // straight up and increasing i runs clockwise; with n = 9, i = 1 lies at −50°.
            double a = (startDeg + 360.0 * i / n) * Math.PI / 180.0;
            return new Point(cx + r * Math.Cos(a), cy + r * Math.Sin(a));
        }

        // ============ «GEM» layer ==========

        internal static Color GemPaper => IsLight
            ? Color.FromArgb(0xEE, 0xF6, 0xF0, 0xE1)   // warm light paper
            : Color.FromArgb(0xEE, 0x1D, 0x25, 0x21);  // warm dark paper
        internal static Color GemPlate => IsLight
            ? Color.FromArgb(0xEE, 0xEC, 0xE2, 0xC9)   // plate bezel
            : Color.FromArgb(0xEE, 0x2F, 0x37, 0x31);  // plate bezel
        internal static Color GemHot => IsLight
            ? Color.FromArgb(0xF2, 0xF2, 0xDC, 0xA0)   // warm gold focus
            : Color.FromArgb(0xF2, 0x4F, 0x44, 0x26);  // warm gold focus

        // Frozen brushes/effects: cheaper to render and thread-safe.
        internal static SolidColorBrush GemBrush(Color c)
        { var b = new SolidColorBrush(c); b.Freeze(); return b; }
        /// <summary>
        /// This is the same alpha swap as A, but it returns the colour rather than a brush.
        /// GemA(48, Gold) is gold at about 19 % opacity.
        /// </summary>
        internal static Color GemA(byte a, Color c) => Color.FromArgb(a, c.R, c.G, c.B);

        /// <summary>A sheet of size <paramref name="w"/>×<paramref name="h"/> holding the drawing layer
        /// <paramref name="ink"/>, shifted by (-<paramref name="x0"/>, -<paramref name="y0"/>).</summary>
        internal static Canvas GemSheet(double x0, double y0, double w, double h, out Canvas ink)
        {
            var c = New(w, h);
            ink = new Canvas();
            // The negative shift maps the ink point (x0, y0) onto the sheet's top-left corner.
            // With the sheet's ClipToBounds, only ink from x0 to x0 + w and y0 to y0 + h shows.
            Canvas.SetLeft(ink, -x0); Canvas.SetTop(ink, -y0);
            c.Children.Add(ink);
            return c;
        }

        /// <summary>
        /// A glyph of the scheme, anchor = «svg text-anchor»: 0 middle, -1 start, 1 end;
        /// «(x,y)» — the point of the baseline. By default the font «GemSerif».
        /// Returns the created «TextBlock».
        /// </summary>
        internal static TextBlock GemText(Canvas c, double x, double y, string s, double size,
            Color col, int anchor = 0, FontFamily ff = null, bool italic = false)
        {
            // The method returns null for null or empty text, so a caller that sets Effect on the
            // result must check for null.
            if (string.IsNullOrEmpty(s)) return null;
            ff = ff ?? GemSerif;
            var fs = italic ? FontStyles.Italic : FontStyles.Normal;
            var tb = new TextBlock
            {
                Text = s, FontFamily = ff, FontSize = size, FontStyle = fs,
                Foreground = GemBrush(col), IsHitTestVisible = false,
            };
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double w = tb.DesiredSize.Width;
            // FormattedText is used only to read Baseline. Its font, style, weight and size must
            // match the TextBlock so that Top = y − Baseline puts the baseline exactly on y. The
            // brush passed here is never drawn.
            var ft = new FormattedText(s, System.Globalization.CultureInfo.GetCultureInfo("ru-RU"),
                FlowDirection.LeftToRight, new Typeface(ff, fs, FontWeights.Normal, FontStretches.Normal),
                size, Brushes.Black, 1.0);
            // Any positive anchor aligns the end to x and any negative one aligns the start, not
            // just 1 and −1.
            Canvas.SetLeft(tb, anchor == 0 ? x - w / 2 : anchor > 0 ? x - w : x);
            Canvas.SetTop(tb, y - ft.Baseline);
            c.Children.Add(tb);
            return tb;
        }

        /// <summary>
        /// Spaced capitals: upper case and a thin space before
        /// every character after the first.
        /// </summary>
        internal static string GemCaps(string s)
        {
            var sb = new StringBuilder();
            string u = (s ?? "").ToUpper(System.Globalization.CultureInfo.GetCultureInfo("ru-RU"));
            // The thin space U+2009 goes only between characters, so n letters give 2n − 1
            // characters. Null or empty input gives an empty string.
            for (int i = 0; i < u.Length; i++) { if (sb.Length > 0) sb.Append('\u2009'); sb.Append(u[i]); }
            return sb.ToString();
        }

        /// <summary>A circle with a solid fill (none when transparent) and a stroke.</summary>
        internal static Ellipse GemCircle(Canvas c, double cx, double cy, double r,
            Color fill, Color stroke, double thick = 0, DoubleCollection dash = null)
        {
            var el = new Ellipse {
                Width = r * 2, Height = r * 2,
                Fill = fill.A == 0 ? null : GemBrush(fill),
                Stroke = GemBrush(stroke), StrokeThickness = thick,
            };
            if (dash != null) el.StrokeDashArray = dash;
            Canvas.SetLeft(el, cx - r); Canvas.SetTop(el, cy - r);
            c.Children.Add(el);
            return el;
        }

        /// <summary>Line (SVG <c>stroke + dash "a b"</c>).</summary>
        internal static void GemLine(Canvas c, double x1, double y1, double x2, double y2,
            Color col, double thick, DoubleCollection dash = null)
        {
            var l = new System.Windows.Shapes.Line {
                X1 = x1, Y1 = y1, X2 = x2, Y2 = y2,
                Stroke = GemBrush(col), StrokeThickness = thick,
            };
            if (dash != null) l.StrokeDashArray = dash;
            c.Children.Add(l);
        }

        /// <summary>Rectangle (SVG <c>rect x y w h rx</c>).</summary>
        internal static Rectangle GemRect(Canvas c, double x, double y,
            double w, double h, Color fill, Color stroke, double thick,
            DoubleCollection dash = null, double radius = 0)
        {
            var r = new Rectangle {
                Width = w, Height = h, RadiusX = radius, RadiusY = radius,
                Fill = fill.A == 0 ? null : GemBrush(fill),
                Stroke = stroke.A == 0 ? null : GemBrush(stroke),
                StrokeThickness = thick,
            };
            if (dash != null) r.StrokeDashArray = dash;
            Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
            c.Children.Add(r);
            return r;
        }

        /// <summary>Path from SVG-style path data (<c>&lt;path d=".."&gt;</c>).</summary>
        internal static Path GemPath(Canvas c, string data, Color stroke, double thick,
            DoubleCollection dash = null, Color? fill = null)
        {
            var p = new Path {
                Data = Geometry.Parse(data), Stroke = GemBrush(stroke), StrokeThickness = thick,
                Fill = fill.HasValue ? GemBrush(fill.Value) : null,
                StrokeLineJoin = PenLineJoin.Round,
            };
            if (dash != null) p.StrokeDashArray = dash;
            c.Children.Add(p);
            return p;
        }

        /// <summary>The glow effect (SVG <c>filter:drop-shadow(0 0 blur color)</c>).</summary>
        internal static DropShadowEffect GemGlow(Color c, double blur = 14, double opacity = 0.85)
        {
            var e = new DropShadowEffect { BlurRadius = blur, ShadowDepth = 0, Color = c, Opacity = opacity };
            // Once frozen, the effect can no longer be changed by callers but may be shared
            // between elements.
            e.Freeze();
            return e;
        }

        /// <summary>Number in the invariant culture with at most one decimal:
        /// «80/15 = 5.333…→5.3», «1680/450 = 3.733…→3.7».</summary>
        static string GemF(double v) => v.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Final letters (ך ם ן ף ץ) → their ordinary forms in <see cref="GemAlefbet"/>.
        /// </summary>
        static char GemPlain(char c)
        {
            // Final forms map to their ordinary letters so that GemIndex finds them; every other
            // character passes through unchanged.
            switch (c)
            {
                case 'ך': return 'כ'; case 'ם': return 'מ'; case 'ן': return 'נ';
                case 'ף': return 'פ'; case 'ץ': return 'צ'; default: return c;
            }
        }

        /// <summary>
        /// A character still absent from GemAlefbet after mapping yields -1.
        /// </summary>
        static int GemIndex(char c) => GemAlefbet.IndexOf(GemPlain(c));
    }
}
