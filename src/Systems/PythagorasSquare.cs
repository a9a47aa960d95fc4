/*
 * Computes the Pythagoras square from one birth date. The eight date digits and the digits of four
 * derived working numbers are counted per digit 1–9, and each of the eight lines sums the counts
 * of its three cells. The result is a Reading of summary tiles, three figures drawn lazily by
 * Schemes, a plain-text calculation, one book card per cell and one per strongest line. All book
 * text comes from volume 3 through the inherited Book property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Numerograph.Core;
using Numerograph.Controls;

namespace Numerograph.Systems
{
    /// <summary>Квадрат Пифагора (психоматрица): цифры даты и четырёх рабочих чисел в девяти
    /// клетках, восемь линий квадрата. Свод: «Клетки квадрата» и «Линии квадрата».</summary>
    public sealed class PythagorasSquare : NumSystem
    {
        public override int BookNo => 3;
        public override string Name => "Квадрат Пифагора";
        public override string Icon => "\uE80A";
        public override Field[] Fields => new[] { Field.Date };

        // Rows, columns and diagonals, in the order the figures label them (Schemes.PsqLineCells).
        static readonly int[][] Lines = { new[] { 1, 4, 7 }, new[] { 2, 5, 8 }, new[] { 3, 6, 9 },
                                          new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7, 8, 9 },
                                          new[] { 1, 5, 9 }, new[] { 3, 5, 7 } };

        public override Reading Compute(Profile p)
        {
            var b = Book;
            DateTime d = p.NeedDate(Field.Date);

            int[] dd = Num.DateDigits(d);
            // w1 is the sum of the eight date digits, and w2 is a single digit-sum pass over w1,
            // so w1 = 38 gives w2 = 11 with no further reduction.
            int w1 = dd.Sum(), w2 = Num.DigitSum(w1);
            // The first non-zero digit of the day: day 07 gives 7, day 23 gives 2.
            int firstDay = d.Day >= 10 ? d.Day / 10 : d.Day;
            // Before 2000, w3 subtracts twice the first day digit, so w1 = 30 with day 23 gives 30
            // − 4 = 26. From 2000 on it adds 19. Before 2000 w3 can drop below zero, hence the
            // Math.Abs calls that follow.
            int w3 = d.Year >= 2000 ? w1 + 19 : w1 - 2 * firstDay;
            int w4 = Num.DigitSum(Math.Abs(w3));

            var row = dd.ToList();
            // Digits of w3 are taken from its absolute value, so a minus sign never reaches the
            // character-to-digit conversion.
            foreach (int w in new[] { w1, w2, Math.Abs(w3), w4 })
                row.AddRange(w.ToString().Select(c => c - '0'));
            // Zeros take no cell; count[0] stays unused.
            var count = new int[10];
            foreach (int x in row) if (x > 0) count[x]++;
            int total = count.Sum();
            // lines[i] is the total count in the three cells of Lines[i]. For example, two 1s, one
            // 4 and no 7s give 3 for the first line.
            int[] lines = Lines.Select(l => l.Sum(c => count[c])).ToArray();
            int max = lines.Max();
            // Every line that ties the maximum is kept, so the tile and the cards may name several
            // lines.
            var best = Enumerable.Range(0, Lines.Length).Where(i => lines[i] == max).ToList();

            var r = new Reading();
            r.Tiles(new Tile("1-е число", w1.ToString(), "сумма цифр даты"),
                    new Tile("2-е число", w2.ToString(), "сумма цифр первого"),
                    new Tile("3-е число", w3.ToString(), d.Year >= 2000 ? "первое + 19" : "первое − 2·" + firstDay),
                    new Tile("4-е число", w4.ToString(), "сумма цифр третьего"),
                    new Tile("Цифр", total.ToString(), "в девяти клетках"),
                    new Tile("Сильная линия", string.Join(", ", best.Select(i => Schemes.PsqLineName[i])),
                        string.Join(", ", best.Select(i => Schemes.PsqLineCells[i])) + " · " + max));

            string date = d.ToString("dd.MM.yyyy");
            string sub = "рабочие числа " + w1 + " · " + w2 + " · " + w3 + " · " + w4 + ";  цифр " + total;
            // The lambdas capture the computed values, and Schemes builds each figure only when
            // the window calls it.
            r.Portrait("Квадрат " + date, () => Schemes.PsqPerson("Квадрат Пифагора " + date, sub, count, lines));
            r.Visual("Рисунок 1. От даты к квадрату", () => Schemes.PsqFromDate(d, w1, w2, w3, w4, count, total));
            r.Visual("Рисунок 2. Клетки и линии", () => Schemes.PsqBlank(count, lines));

            var calc = new StringBuilder();
            calc.AppendLine(date);
            calc.AppendLine("1-е число:  " + Num.Join(dd, "+") + " = " + w1);
            calc.AppendLine("2-е число:  " + Num.Join(w1.ToString().Select(c => c - '0').ToArray(), "+") + " = " + w2);
            calc.AppendLine("3-е число:  " + (d.Year >= 2000 ? w1 + " + 19 = " + w3 : w1 + " − 2·" + firstDay + " = " + w3));
            calc.AppendLine("4-е число:  " + Num.Join(Math.Abs(w3).ToString().Select(c => c - '0').ToArray(), "+") + " = " + w4);
            calc.AppendLine("Ряд цифр:   " + string.Join(" ", row) + "   (нули без клетки, всего " + total + ")");
            for (int c = 1; c <= 9; c++)
                calc.AppendLine("  " + c + ": " + (count[c] == 0 ? "—" : new string((char)('0' + c), count[c])));
            calc.Append("Линии:      " + string.Join(";  ", Enumerable.Range(0, Lines.Length).Select(i => Schemes.PsqLineName[i] + " " + lines[i])));
            r.Calc("Расчёт", calc.ToString());

            r.Head("Клетки", "каждая цифра и сколько раз она стоит в квадрате");
            // Counts above 4 are looked up as entry 4, so each «Клетка c» group is searched for
            // keys 0 to 4. A missing entry adds no card, but the heading still shows.
            for (int c = 1; c <= 9; c++)
                r.Card(b.Entry("Клетки квадрата", Math.Min(count[c], 4).ToString(), "Клетка " + c), Tone.Gold,
                    "Клетка " + c + " (" + Schemes.PsqCellCap[c] + "): " + (count[c] == 0 ? "пусто" : new string((char)('0' + c), count[c])));

            r.Head("Сильная линия", "линия с наибольшей суммой");
            foreach (int i in best)
                r.Card(b.Entry("Линии квадрата", "Линия " + Schemes.PsqLineCells[i]), Tone.Emerald);
            return r;
        }
    }
}
