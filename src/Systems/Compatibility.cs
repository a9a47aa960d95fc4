/*
 * Compares two people by life path, expression and soul numbers and turns the result into marriage
 * and business scores, a pair number and book entries. Of builds each person from a name and birth
 * date, and Rel looks every pair of numbers up in the friendship table. Score converts the
 * relation letters into points, which Compute weighs twice for two levels and once for the third.
 * PathPair, PairKey and PairNumber build lookup keys and the pair number, and Grade turns a score
 * into a verdict. Tab, Score and Word must share one letter set, because Score and Word are
 * indexed with letters taken from Tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Numerograph.Core;

namespace Numerograph.Systems
{
    /// <summary>
    /// Совместимость — две анкеты, три уровня сравнения (путь, выражение, душа)
    /// по таблице дружбы чисел. Брак вдвое весит путь и душу, дело — путь и выражение.
    /// </summary>
    public sealed class Compatibility : NumSystem
    {
        public override int    BookNo => 7;
        public override string Name   => "Совместимость";
        public override string Icon   => "\uEB51";

        public override Field[] Fields => new[] { Field.Name, Field.Latin, Field.Date,
                                                  Field.Name2, Field.Latin2, Field.Date2 };

        /// <summary>
        /// Row is the first number and column the second, both 1-9; the table is symmetric, so
        /// swapping the two people never changes a relation, and every diagonal cell is З.
        /// </summary>
        static readonly string[,] Tab =
        {//       1    2    3    4    5    6    7    8    9
/*1*/ { "З", "Д", "Д", "С", "Р", "Н", "Р", "С", "Н" },
/*2*/ { "Д", "З", "Н", "Р", "С", "Д", "С", "Р", "Д" },
/*3*/ { "Д", "Н", "З", "С", "Д", "Р", "С", "Н", "Р" },
/*4*/ { "С", "Р", "С", "З", "С", "Д", "Д", "Р", "Н" },
/*5*/ { "Р", "С", "Д", "С", "З", "С", "Р", "Н", "Н" },
/*6*/ { "Н", "Д", "Р", "Д", "С", "З", "Н", "Д", "Р" },
/*7*/ { "Р", "С", "С", "Д", "Р", "Н", "З", "С", "Н" },
/*8*/ { "С", "Р", "Н", "Р", "Н", "Д", "С", "З", "С" },
/*9*/ { "Н", "Д", "Р", "Н", "Н", "Р", "Н", "С", "З" }
        };

        /// <summary>
        /// The top score is 3, so the 2+2+1 weighting reaches at most 15, the denominator shown on
        /// the tiles.
        /// </summary>
        static readonly Dictionary<char, int> Score = new Dictionary<char, int>
        {
            { 'Р', 3 }, { 'Д', 2 }, { 'З', 2 }, { 'Н', 1 }, { 'С', 0 }
        };

        static readonly Dictionary<char, string> Word = new Dictionary<char, string>
        {
            { 'Р', "родство" }, { 'Д', "дружба" }, { 'З', "зеркало" }, { 'Н', "ровные" }, { 'С', "спор" }
        };

        const string Mark = "ЗДРСН";

        sealed class Person { public string Title; public int Path, Expr, Soul; public string Trace; }

        static Person Of(string cyr, string lat, DateTime d)
        {
            // The Latin spelling is counted whenever it is given; the Cyrillic name is used only
            // when the Latin field is empty.
            string name = lat.Length > 0 ? lat : cyr;
            if (name.Length == 0) throw new NeedInput("Укажите имя каждого из двоих.");
            var c = Pythagorean.CountName(name);
            var p = new Person { Title = name };
            // Day, month and the year's digit sum are each reduced, added and reduced again; the
            // trace below repeats this expression, and both must change together.
            p.Path = Num.Reduce(Num.Reduce(d.Day) + Num.Reduce(d.Month) + Num.Reduce(Num.DigitSum(d.Year)));
            p.Expr = c.Expression; p.Soul = c.Soul;
            p.Trace = $"{name}  ({d:dd.MM.yyyy})\nпуть:       {Num.Trace(Num.Reduce(d.Day) + Num.Reduce(d.Month) + Num.Reduce(Num.DigitSum(d.Year)))}   (по частям)\nвыражение:  {Num.Trace(c.All)}\nдуша:       {Num.Trace(c.Vowels)}";
            return p;
        }

        /// Связь двух чисел в таблице; мастер-числа приводятся к простым.
        static char Rel(int a, int b)
        {
            a = Num.ReduceSimple(a); b = Num.ReduceSimple(b);
            // A value outside 1-9 after reduction falls back to the neutral letter instead of
            // indexing outside the table.
            if (a < 1 || a > 9 || b < 1 || b > 9) return 'Н';
            return Tab[a - 1, b - 1][0];
        }

        static string PairKey(int a, int b)
        {
            // Ordering makes "7 и 3" and "3 и 7" one key.
            int lo = Math.Min(a, b), hi = Math.Max(a, b);
            return lo + " и " + hi;
        }

        /// Мастер-числа: 11, 22 и 33.
        static bool IsMaster(int n) => n == 11 || n == 22 || n == 33;

        /// Пара путей: «11 и 7» — в словаре записано полностью; «7 и 11»
        /// должно находиться так же, иначе порядок имён решает, есть ли ответ.
        /// Если для мастер-числа записи нет, берётся пара простых чисел.
        static BookEntry PathPair(Book book, int a, int b)
        {
            string key, group;
            // Two different master numbers use their own group; two equal master numbers are not
            // caught here and fall through to the last branch as a simple pair.
            if (IsMaster(a) && IsMaster(b) && a != b)
            {
                key = PairKey(a, b); group = "Два мастер-числа";
            }
            else if (IsMaster(a) && !IsMaster(b))
            {
                // With one master number the key starts with it, so (7, 11) and (11, 7) both look
                // up "11 и 7" in group "Путь 11".
                key = a + " и " + b; group = "Путь " + a;
            }
            else if (IsMaster(b) && !IsMaster(a))
            {
                key = b + " и " + a; group = "Путь " + b;
            }
            else
            {
                int x = Num.ReduceSimple(a), y = Num.ReduceSimple(b);
                key = PairKey(x, y);
                group = "Путь " + Math.Min(x, y);
            }
            // Tries inside the group, then the whole section, then for a master pair the reduced
            // simple pair; the result can still be null.
            var entry = book.Entry("Пары чисел пути", key, group) ?? book.Entry("Пары чисел пути", key);
            if (entry == null && (IsMaster(a) || IsMaster(b)))
            {
                int x = Num.ReduceSimple(a), y = Num.ReduceSimple(b);
                entry = book.Entry("Пары чисел пути", PairKey(x, y), "Путь " + Math.Min(x, y));
            }
            return entry;
        }

        /// Число пары для 11 и 22 — 6.
        static int PairNumber(int a, int b)
        {
            // 11 with 22 is fixed at 6 in either order; every other pair is the reduced sum.
            if ((a == 11 && b == 22) || (a == 22 && b == 11)) return 6;
            return Num.Reduce(a + b);
        }

        public override Reading Compute(Profile p)
        {
            DateTime d1 = p.NeedDate(Field.Date), d2 = p.NeedDate(Field.Date2);
            var a = Of(p.Text(Field.Name.Key), p.Text(Field.Latin.Key), d1);
            var b = Of(p.Text(Field.Name2.Key), p.Text(Field.Latin2.Key), d2);

            char rp = Rel(a.Path, b.Path), re = Rel(a.Expr, b.Expr), rs = Rel(a.Soul, b.Soul);
            // Marriage doubles path and soul, business doubles path and expression: with path Р,
            // expression С and soul Д, marriage is 2×3+2×2+0=10 and business 2×3+2×0+2=8, both
            // graded "добрый союз".
            int mar = 2 * Score[rp] + 2 * Score[rs] + Score[re];
            int job = 2 * Score[rp] + 2 * Score[re] + Score[rs];
            int pair = PairNumber(a.Path, b.Path);

            var book = Book;
            var r = new Reading();

            // Only the first letter of each cell is copied, giving a char grid for the table
            // drawing.
            char[,] tab = new char[9, 9];
            for (int i = 0; i < 9; i++) for (int j = 0; j < 9; j++) tab[i, j] = Tab[i, j][0];

            r.Tiles(new Tile(a.Title, "путь " + Num.Master(a.Path), "выраж. " + Num.Master(a.Expr) + " · душа " + Num.Master(a.Soul)),
                    new Tile(b.Title, "путь " + Num.Master(b.Path), "выраж. " + Num.Master(b.Expr) + " · душа " + Num.Master(b.Soul)),
                    new Tile("Пути", Word[rp], Num.Master(a.Path) + " и " + Num.Master(b.Path)),
                    new Tile("Выражения", Word[re], Num.Master(a.Expr) + " и " + Num.Master(b.Expr)),
                    new Tile("Души", Word[rs], Num.Master(a.Soul) + " и " + Num.Master(b.Soul)),
                    new Tile("Брак", mar + "/15", Grade(mar)),
                    new Tile("Дело", job + "/15", Grade(job)),
                    new Tile("Число пары", Num.Master(pair)));

            // Drawings get reduced 1-9 values, while tiles and text show the numbers as computed.
            int pa = Num.ReduceSimple(a.Path), pb = Num.ReduceSimple(b.Path);
            r.Portrait("Таблица дружбы", () =>
                Controls.Schemes.CmpTable(tab, a.Title, b.Title,
                                          pa, pb,
                                          Num.ReduceSimple(a.Expr), Num.ReduceSimple(b.Expr),
                                          Num.ReduceSimple(a.Soul), Num.ReduceSimple(b.Soul)));

            r.Visual("Рисунок 1. Круг дружбы чисел",
                () => Controls.Schemes.CmpCircle(pa, pb, rp));

            r.Visual("Рисунок 3. Три уровня сравнения", () =>
                Controls.Schemes.CmpLevels(a.Title, b.Title,
                    new[] { a.Soul, a.Expr, a.Path },
                    new[] { b.Soul, b.Expr, b.Path },
                    new[] { Word[rs] + " (" + Score[rs] + ")", Word[re] + " (" + Score[re] + ")", Word[rp] + " (" + Score[rp] + ")" },
                    new[] { rs, re, rp }));

            // The 11 and 22 case gets an arrow because 6 is not their reduced sum; other pairs
            // show the full reduction trace.
            string pairCalc = (a.Path == 11 && b.Path == 22) || (a.Path == 22 && b.Path == 11)
                ? a.Path + " + " + b.Path + " → " + pair
                : a.Path + " + " + b.Path + " = " + Num.Trace(a.Path + b.Path);
            r.Visual("Рисунок 4. Двое и число пары", () =>
                Controls.Schemes.CmpPair(a.Title, d1.ToString("dd.MM.yyyy"), a.Path + " · " + a.Expr + " · " + a.Soul,
                                         b.Title, d2.ToString("dd.MM.yyyy"), b.Path + " · " + b.Expr + " · " + b.Soul,
                                         Word[rp] + " · " + Word[re] + " · " + Word[rs],
                                         pair, pairCalc));

            r.Calc("Счёт", a.Trace + "\n\n" + b.Trace
                   + "\n\nпуть " + Word[rp] + " (" + Score[rp] + ")  выражение " + Word[re] + " (" + Score[re] + ")  душа " + Word[rs] + " (" + Score[rs] + ")"
                   + "\nбрак:  2×" + Score[rp] + " + 2×" + Score[rs] + " + " + Score[re] + " = " + mar
                   + "\nдело:  2×" + Score[rp] + " + 2×" + Score[re] + " + " + Score[rs] + " = " + job
                   + "\nчисло пары: " + pairCalc);

            r.Head("Союз");
            r.Card(PathPair(book, a.Path, b.Path), Tone.Gold);
            r.Card(book.Entry("Пары чисел выражения", PairKey(Num.ReduceSimple(a.Expr), Num.ReduceSimple(b.Expr))), Tone.Gold);
            r.Card(book.Entry("Число пары", "Число пары " + pair), Tone.Emerald);
            // The business card uses reduced, ordered path numbers, unlike the path card above,
            // which keeps master-number keys.
            r.Card(book.Entry("Пары путей в деле", PairKey(Num.ReduceSimple(a.Path), Num.ReduceSimple(b.Path))), Tone.Rose);

            r.Visual("Оценки", () => Controls.Vis.Table(
                new[] { "", a.Title, b.Title, "Союз" },
                new List<string[]>
                {
                    new[] { "Путь", Num.Master(a.Path), Num.Master(b.Path), Word[rp] },
                    new[] { "Выражение", Num.Master(a.Expr), Num.Master(b.Expr), Word[re] },
                    new[] { "Душа", Num.Master(a.Soul), Num.Master(b.Soul), Word[rs] }
                }));
            return r;
        }

        static string PathGroup(int a, int b)
        {
            int lo = a <= 9 ? a : (b <= 9 ? a : Math.Min(a, b));
            return "Путь " + lo;
        }

        static string Grade(int n)
        {
            // Splits the 0-15 range into four bands: 12-15, 8-11, 4-7 and below 4.
            if (n >= 12) return "редкое согласие";
            if (n >= 8)  return "добрый союз";
            if (n >= 4)  return "требует труда";
            return "тяжёлый союз";
        }
    }
}
