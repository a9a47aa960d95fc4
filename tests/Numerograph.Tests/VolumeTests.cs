using System;
using System.Collections.Generic;
using System.Linq;
using Numerograph.Core;
using Xunit;

namespace Numerograph.Tests
{
    /// <summary>
    /// Each system over a spread of inputs wide enough to reach every key of its volume: a lookup
    /// that the code always makes must find its entry (a card, never an «ОШИБКА» note).
    /// </summary>
    public class VolumeTests
    {
        private static readonly Field Hebrew = Run.System(8).Fields[1];
        private static readonly Field Strokes = Run.System(11).Fields[1];

        private static IEnumerable<DateTime> Days(int fromYear, int toYear, int step = 1)
        {
            for (var d = new DateTime(fromYear, 1, 1); d.Year <= toYear; d = d.AddDays(step)) yield return d;
        }

        private static string D(DateTime d) { return d.ToString("dd.MM.yyyy"); }

        private static readonly int[] Twelve = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 22, 33 };

        // Every date of a year for each root of the year's digit sum (1..9, 11, 22).
        private static readonly DateTime[] AllYears = Enumerable.Range(1800, 300)
            .GroupBy(y => Num.Reduce(Num.DigitSum(y))).SelectMany(g => Days(g.First(), g.First())).ToArray();

        // One word for each vowel sum and consonant sum: А counts 1, С counts 1 by the Pythagorean table.
        private static readonly string[] Names =
            Twelve.SelectMany(v => Twelve.Select(c => new string('А', v) + new string('С', c))).ToArray();

        // The cards between a heading and the next one.
        private static List<Block> Section(Reading r, string head)
        {
            return r.Blocks.SkipWhile(b => !(b.Kind == BlockKind.Head && b.Title.StartsWith(head))).Skip(1)
                .TakeWhile(b => b.Kind != BlockKind.Head).Where(b => b.Kind == BlockKind.Card).ToList();
        }

        [Fact]
        public void Volume1Pythagorean()
        {
            // A date for each of the twelve paths, a name for each expression, soul and personality.
            var dates = Days(1950, 1950).GroupBy(d => Num.Reduce(Num.DateDigits(d).Sum())).Select(g => g.First())
                .Concat(Days(1999, 1999));
            // Names without vowels or without consonants give a soul or personality of 0.
            var zero = Twelve.SelectMany(n => new[] { new string('А', n), new string('С', n) });
            foreach (var d in dates)
                foreach (var name in d.Year == 1950 ? Names.Concat(zero) : Names.Take(1))
                {
                    var r = Run.Compute(1, (Field.Name, name), (Field.Date, D(d)));
                    int hidden = r.Cards().Count(c => c.Title.StartsWith("Скрытое"));
                    Assert.Equal(9 + hidden, r.Cards().Count);
                    Assert.DoesNotContain(r.Cards(), c => c.Text.EndsWith("\n\n"));
                    Assert.All(r.Blocks.First().Tiles.Where(t => t.Value != "0"), t => Assert.NotNull(t.Note));
                }
        }

        [Fact]
        public void Volume2Chaldean()
        {
            // Names of every compound 1..52 (А counts 1) on the days 1..31.
            foreach (var d in Days(2000, 2000).Take(31))
                for (int n = 1; n <= 52; n++)
                {
                    var r = Run.Compute(2, (Field.Name, new string('А', n)), (Field.Date, D(d)));
                    Assert.Equal(3 + (n >= 10 ? 1 : 0) + (d.Day >= 10 ? 1 : 0), r.Cards().Count);
                    if (n >= 10) Assert.NotNull(r.Tile("Составное").Note);
                }
        }

        [Fact]
        public void Volume3PythagorasSquare()
        {
            // Years of repeated digits fill a cell four times and more.
            foreach (var d in new[] { 1911, 1933, 1955, 1966, 1977, 1988, 2000, 2022 }.SelectMany(y => Days(y, y)))
            {
                var r = Run.Compute(3, (Field.Date, D(d)));
                int best = r.Tile("Сильная линия").Value.Split(',').Length;
                Assert.Equal(9 + best, r.Cards().Count);
            }
        }

        [Fact]
        public void Volume4PersonalCycles()
        {
            // Every birth key in every year and month of nine years; the cycles over AllYears.
            var births = Days(1950, 1950).Take(31).SelectMany(d => Enumerable.Range(2019, 9)
                .SelectMany(y => Enumerable.Range(1, 12).Select(m => (d, new DateTime(y, m, 15)))));
            foreach (var (d, target) in births.Concat(AllYears.Select(d => (d, new DateTime(2025, 6, 15)))))
            {
                var r = Run.Compute(4, (Field.Name, "Никола Тесла"), (Field.Date, D(d)), (Field.Target, D(target)));
                Assert.Empty(r.Errors());
                Assert.NotNull(r.Tile("Личный год").Note);
            }
        }

        [Fact]
        public void Volume5Pinnacles()
        {
            foreach (var d in AllYears)
            {
                var r = Run.Compute(5, (Field.Date, D(d)), (Field.Target, D(d.AddYears(20 + d.Day))));
                Assert.Empty(r.Errors());
            }
        }

        [Fact]
        public void Volume6Karma()
        {
            // Digit d is the letter of the d-th place (А Б В … З): each digit at each strength, names
            // of one to nine digits (one to nine lessons fewer), and names whose sums are the debts.
            const string digits = "АБВГДЕЁЖЗ";
            var names = Enumerable.Range(0, 4).Select(m => string.Concat(digits.Select((ch, i) => new string(ch, new[] { 0, 1, 3, 5 }[(m + i) % 4]))))
                .Concat(Enumerable.Range(1, 9).Select(k => digits.Substring(0, k)))
                .Concat(new[] { 13, 14, 16, 19 }.SelectMany(n => new[] { new string('А', n), new string('С', n) })).ToArray();
            foreach (var d in Days(1950, 1950, 3).Concat(Days(2002, 2002, 3)))
                foreach (var name in names)
                {
                    var r = Run.Compute(6, (Field.Name, name), (Field.Date, D(d)));
                    string lessons = r.Tile("Уроки").Value, passion = r.Tile("Страсть").Value;
                    int expected = (lessons == "нет" ? 0 : lessons.Split(',').Length) + 9
                        + (passion == "—" ? 0 : passion.Split(',').Length) + 1;
                    Assert.Equal(expected, Section(r, "Уроки и сила цифр").Count);
                    // The tiles name the first debt of each place; a debt day is its own debt.
                    foreach (var (tile, place) in new[] { ("Путь", "пути"), ("Выражение", "выражения"), ("Душа", "души"), ("Личность", "личности") })
                        if (r.Tile(tile).Note != "без долга")
                            Assert.Contains(r.Cards(), c => c.Title.StartsWith("Долг " + r.Tile(tile).Note + " в числе " + place));
                    if (new[] { 13, 14, 16, 19 }.Contains(d.Day))
                        Assert.Contains(r.Cards(), c => c.Title.StartsWith("Долг") && c.Title.Contains("в числе дня рождения"));
                }
        }

        [Fact]
        public void Volume7Compatibility()
        {
            // A date for each of the twelve paths by parts, an expression for each, and a name
            // without letters (expression 0).
            var dates = Days(1900, 1999).GroupBy(d => Num.Reduce(Num.Reduce(d.Day) + Num.Reduce(d.Month)
                + Num.Reduce(Num.DigitSum(d.Year)))).Select(g => g.First()).ToArray();
            for (int i = 0; i <= 12; i++)
                for (int j = 0; j <= 12; j++)
                {
                    var r = Run.Compute(7, (Field.Name, i < 12 ? Names[i] : "1"), (Field.Date, D(dates[i % 12])),
                        (Field.Name2, j < 12 ? Names[12 * j] : "1"), (Field.Date2, D(dates[j % 12])));
                    Assert.Equal(4, r.Cards().Count);
                }
        }

        [Fact]
        public void Volume8Gematria()
        {
            const string letters = "אבגדהוזחטיכלמנסעפצקרשת";
            foreach (char a in letters)
                foreach (char b in letters)
                {
                    var r = Run.Compute(8, (Hebrew, a.ToString() + b));
                    Assert.Single(r.Cards(), c => c.Title.StartsWith("Имя на " + a));
                    Assert.Single(r.Cards(), c => c.Title.StartsWith(r.Tile("Малое").Value + " ("));
                }
        }

        [Fact]
        public void Volume9AnkaJyotish()
        {
            foreach (var d in Days(1950, 1950))
                for (int n = 1; n <= 9; n++)
                    Assert.Equal(3, Run.Compute(9, (Field.Name, new string('А', n)), (Field.Date, D(d))).Cards().Count);
        }

        [Fact]
        public void Volume10LoShu()
        {
            var arrows = new HashSet<string>();
            foreach (var d in Days(1850, 2000, 5))
                foreach (var sex in new[] { "м", "ж" })
                {
                    var r = Run.Compute(10, (Field.Date, D(d)), (Field.Sex, sex));
                    Assert.Equal(9, Section(r, "Клетки").Count);
                    Assert.Equal(9, Section(r, "Гуа и стороны").Count);
                    arrows.UnionWith(Section(r, "Стрелы").Select(c => c.Title));
                }
            Assert.Equal(16, arrows.Count);
        }

        [Fact]
        public void Volume11Chinese()
        {
            // Every element of heaven, man and earth; one sign of 1..81 strokes (heaven 0).
            var strokes = Enumerable.Range(1, 25).SelectMany(a => Enumerable.Range(1, 25).SelectMany(b =>
                Enumerable.Range(1, 9).Select(c => a + " · " + b + " " + c))).Concat(Enumerable.Range(1, 81).Select(n => n.ToString()));
            foreach (var s in strokes)
            {
                var r = Run.Compute(11, (Strokes, s), (Field.Date, "10.07.1856"));
                Assert.Equal(2 + 8, r.Cards().Count(x => x.Tone == Tone.Gold));
                Assert.Single(r.Cards(), x => x.Tone == Tone.Rose);
                Assert.Contains(r.Cards(), x => x.Tone == Tone.Emerald);
            }
        }
    }
}
