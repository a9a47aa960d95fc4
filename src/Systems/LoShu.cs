/*
 * Computes a Lo Shu reading from a birth date and sex. It sums the date's digits into a path
 * number, derives a Gua number from the birth year counted from Lichun, and counts digits into a
 * 3×3 grid. From these it builds a Reading of tiles, calculation text, figures and book entries.
 * LichunYear and GuaOf are static helpers that Compute calls. The static tables are lookups
 * matched to each other by index. The grid counts are built first, and every later section reads
 * them.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text;
using System.Windows; using System.Windows.Controls; using System.Windows.Media;
using Numerograph.Core; using Numerograph.Controls;
namespace Numerograph.Systems {
    public sealed class LoShu : NumSystem {
        /// <summary>
        /// Grid cells in row order; every row, column and diagonal sums to 15, for example 4+9+2
        /// and 4+5+6.
        /// </summary>
        internal static readonly int[] Layout = { 4,9,2, 3,5,7, 8,1,6 };
        /// <summary>
        /// The three rows, three columns and two diagonals of Layout, in the same order as
        /// ArrowName.
        /// </summary>
        internal static readonly int[][] Arrows = { new[]{4,9,2}, new[]{3,5,7}, new[]{8,1,6},
                                           new[]{4,3,8}, new[]{9,5,1}, new[]{2,7,6}, new[]{4,5,6}, new[]{2,5,8} };
        static readonly string[] ArrowName = { "Плоскость разума 4-9-2","Плоскость чувства 3-5-7","Плоскость практики 8-1-6",
                                               "Плоскость мысли 4-3-8","Плоскость воли 9-5-1","Плоскость действия 2-7-6",
                                               "Золотая стрела 4-5-6","Серебряная стрела 2-5-8" };
        /// <summary>
        /// Index k here pairs with element k of each GuaDir row.
        /// </summary>
        static readonly string[] DirName = { "生气", "天医", "延年", "伏位", "祸害", "五鬼", "六煞", "绝命" };
        static readonly string[] DirRu = { "юго-восток", "восток", "юг", "север", "запад", "северо-восток", "северо-запад", "юго-запад" };
        /// <summary>
        /// There is no key 5 because GuaOf never returns 5.
        /// </summary>
        static readonly Dictionary<int, string[]> GuaDir = new Dictionary<int, string[]> {
            {1, new[]{"юго-восток","восток","юг","север","запад","северо-восток","северо-запад","юго-запад"}},
            {2, new[]{"северо-восток","запад","северо-запад","юго-запад","восток","юго-восток","юг","север"}},
            {3, new[]{"юг","север","юго-восток","восток","юго-запад","северо-запад","северо-восток","запад"}},
            {4, new[]{"север","юг","восток","юго-восток","северо-запад","юго-запад","запад","северо-восток"}},
            {6, new[]{"запад","северо-восток","юго-запад","северо-запад","юго-восток","восток","север","юг"}},
            {7, new[]{"северо-запад","юго-запад","северо-восток","запад","север","юг","юго-восток","восток"}},
            {8, new[]{"юго-запад","северо-запад","запад","северо-восток","юг","север","восток","юго-восток"}},
            {9, new[]{"восток","юго-восток","север","юг","северо-восток","запад","юго-запад","северо-запад"}},
        };
        public override int BookNo => 10;
        public override string Name => "Ло Шу";
        public override string Icon => "\uE707";
        public override Field[] Fields { get { return new[] { Field.Date, Field.Sex }; } }
        /// <summary>
        /// Dates before 4 February belong to the previous year, so 2 Feb 1990 gives 1989.
        /// </summary>
        static int LichunYear(DateTime d) { return (d.Month == 1 || (d.Month == 2 && d.Day < 4)) ? d.Year - 1 : d.Year; }
        public static int GuaOf(DateTime d, bool male) {
            int ly = LichunYear(d);
            // Sums the last two digits of the year before reducing, so 1985 gives 8+5 = 13 into
            // ReduceSimple; century years are forced to 0 on the next line.
            int red = Num.ReduceSimple(ly % 100 / 10 + ly % 10);
            if (ly % 100 == 0) red = 0;
            int g;
            // Outside 1800–2099 all four year digits are summed instead of the last two. The other
            // branches use a male and a female formula per century. For 2000–2099 and 1900–1999, a
            // red of 0 gives a fixed male value of 9 or 1.
            if (ly >= 2100 || ly < 1800) { int em = Num.ReduceSimple(ly / 1000 + ly / 100 % 10 + ly / 10 % 10 + ly % 10); g = male ? Num.ReduceSimple(11 - em) : Num.ReduceSimple(4 + em); }
            else if (ly >= 2000) g = male ? (red == 0 ? 9 : 9 - red) : Num.ReduceSimple(red + 6);
            else if (ly >= 1900) g = male ? (red == 0 ? 1 : 10 - red) : Num.ReduceSimple(red + 5);
            else g = male ? Num.ReduceSimple(11 - red) : Num.ReduceSimple(red + 4);
            // A result of 0 becomes 9, and 5 becomes 2 for men and 8 for women, so g always names
            // a GuaDir key.
            if (g == 0) g = 9; if (g == 5) g = male ? 2 : 8;
            return g;
        }
        /// <summary>
        /// All counts of four or more share one key.
        /// </summary>
        static string RepeatKey(int n) { return n == 0 ? "нет ни одной" : n == 1 ? "одна" : n == 2 ? "две" : n == 3 ? "три" : "четыре и больше"; }
        public override Reading Compute(Profile p) {
            DateTime b = p.NeedDate(Field.Date); bool male = p.Male;
            int path = Num.ReduceSimple(Num.DateDigits(b).Sum()), gua = GuaOf(b, male);
            int[] cnt = new int[10];
            foreach (int x in Num.DateDigits(b)) if (x > 0) cnt[x]++;
            // Path and Gua each add one mark to the grid. dateCnt below stays date-only for the
            // portrait.
            cnt[path]++; cnt[gua]++;
            var book = Book;
            Reading r = new Reading();
            r.Tiles(new Tile("Путь", path.ToString(), null),
                    new Tile("Гуа", "" + gua, (gua == 1 || gua == 3 || gua == 4 || gua == 9) ? "восточная группа" : "западная группа"),
                    new Tile("Год Гуа", "" + LichunYear(b), LichunYear(b) == b.Year ? "после Личуня" : "до Личуня — предыдущий год"));
            int[] dateCnt = new int[10];
            foreach (int x in Num.DateDigits(b)) if (x > 0) dateCnt[x]++;
            int[] dateDigits = Num.DateDigits(b).Where(x => x > 0).ToArray();
            int dateSum = Num.DateDigits(b).Sum();
            string dateText = b.ToString("dd.MM.yyyy");
            int guaYear = LichunYear(b);
            r.Portrait("Рисунок 3. Лошу-сетка", () => Schemes.LsPersonGrid(dateText, dateCnt, dateDigits, dateSum, path, gua, male, guaYear));
            var s = new StringBuilder();
            s.AppendLine(b.ToString("dd.MM.yyyy") + (male ? ", мужчина" : ", женщина"));
            s.AppendLine("Цифры без нулей:  " + string.Join(", ", Num.DateDigits(b).Where(x => x > 0)));
            s.AppendLine("Путь:  " + Num.Join(Num.DateDigits(b), "+") + " = " + Num.Trace(Num.DateDigits(b).Sum(), Num.NoMasters));
            // Recomputes the two-digit sum for display only, without the century-year override
            // used in GuaOf.
            int ly = LichunYear(b), red = Num.ReduceSimple(ly % 100 / 10 + ly % 10);
            s.AppendLine("Гуа:  год " + ly + "  r = " + red + "  →  " + gua);
            s.AppendLine("В сетке: дата + путь " + path + " + Гуа " + gua);
            r.Calc("Расчёт", s.ToString());
            r.Visual("Рисунок 1. Квадрат Ло Шу", () => Schemes.LsSquare(cnt, gua));
            // Клетка = ключ с ответами
            r.Head("Клетки", null);
            // Each digit 1–9 gets one card, keyed by the digit and its repeat count from cnt.
            for (int c = 1; c <= 9; c++) r.Card(book.Entry("Цифры и число повторов", c + " — " + RepeatKey(cnt[c])), Tone.Gold);
            // Восемь стрел
            r.Head("Стрелы", null);
            r.Visual("Рисунок 2. Восемь стрел", () => Schemes.LsArrows(cnt));
            for (int a = 0; a < Arrows.Length; a++) {
                // Counts how many of the arrow's three digits appear at least once; repeats do not
                // matter.
                int have = Arrows[a].Count(c => cnt[c] > 0);
                bool full = have == 3, none = have == 0;
                string k = full ? "полная" : none ? "пустая" : "неполная";
                // Only full or empty arrows produce a card, and partial arrows are skipped.
                if (full || none) r.Card(book.Entry("Восемь стрел", ArrowName[a] + " " + k), Tone.Gold);
            }
            // Восемь сторон
            r.Head("Гуа и стороны", null);
            // The row is ordered to match DirName, so dirs[k] is the side for DirName[k].
            string[] dirs = GuaDir[gua];
            r.Visual("Рисунок 4. Восемь направлений", () => Schemes.LsCompass(gua, dirs, DirName));
            r.Card(book.Entry("Девять Гуа", "Гуа " + gua), Tone.Gold);
            // Adds one card per direction name for this Gua, eight in all.
            for (int k = 0; k < DirName.Length; k++) r.Card(book.Entry("Восемь направлений для каждого Гуа", "Гуа " + gua + " · " + DirName[k]), Tone.Gold);
            return r;
        }
    }
}
