/*
 * Unit tests for the core helpers: digit reduction and its trace text, date digits and word
 * splitting, the Markdown book parser with its prefix matching and group scoping, and Profile's
 * date validation. The book tests parse one in-memory sample with three top-level chapters, so
 * each assertion can be traced by hand through Book's heading and paragraph rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Numerograph.Core;
using Xunit;

namespace Numerograph.Tests
{
    public class NumTests
    {
        [Fact]
        public void ReduceKeepsMastersAndReduceSimpleDoesNot()
        {
            Assert.Equal(11, Num.Reduce(29));
            // 886 → 22 stops at a master number, while 48 → 12 → 3 passes through 12.
            Assert.Equal(22, Num.Reduce(886));
            Assert.Equal(3, Num.Reduce(48));
            Assert.Equal(2, Num.ReduceSimple(29));
            Assert.Equal(0, Num.ReduceSimple(0));
            Assert.Equal(20, Num.DigitSum(1856));
        }

        [Fact]
        public void TraceAndMasterSpellTheReduction()
        {
            // The default mode stops at 11, NoMasters goes on to 2, and a single digit yields just
            // itself.
            Assert.Equal("29 → 11", Num.Trace(29));
            Assert.Equal("29 → 11 → 2", Num.Trace(29, Num.NoMasters));
            Assert.Equal("7", Num.Trace(7));
            Assert.Equal("11/2", Num.Master(11));
            Assert.Equal("16/7", Num.Master(16));
            Assert.Equal("7", Num.Master(7));
        }

        [Fact]
        public void DateDigitsAndWords()
        {
            Assert.Equal(new[] { 1, 0, 0, 7, 1, 8, 5, 6 }, Num.DateDigits(new DateTime(1856, 7, 10)));
            Assert.Equal(new[] { "НИКОЛА", "ТЕСЛА" }, Num.Words("  Никола\tтесла "));
            // Letters drops the hyphen and the comma and collapses the double space to one.
            Assert.Equal("НИКОЛА ТЕСЛА", Num.Letters("Ни-кола  Тесла, "));
        }
    }

    public class BookTests
    {
        /// <summary>
        /// The sample mixes a multi-line entry split by a blank line, titles that share a numeric
        /// prefix (1 and 11), two «Вершина 1» headings under different level-2 groups, and a
        /// chapter whose text sits directly under its heading.
        /// </summary>
        private static readonly Book Sample = new Book(new StringReader(string.Join("\n",
            "# Двенадцать чисел",
            "## 11 — Мастер", "Мастер.",
            "## 1 — Лидер", "Лидер", "идёт первым.", "", "Второй абзац.",
            "## 5 (хе) — Окно", "Окно.",
            "# Пиннакл в каждой из четырёх позиций",
            "## Первый пиннакл", "### Вершина 1", "Первая вершина.",
            "## Второй пиннакл", "### Вершина 1", "Вторая вершина.",
            "### Путь 11/2", "Мастер-путь.",
            "# Вершины и личные годы", "Как читать годы.")));

        [Fact]
        public void TitlesMatchOnAWordBoundary()
        {
            Assert.Equal("1 — Лидер", Sample.Entry("Двенадцать чисел", "1").Key);
            Assert.Equal("11 — Мастер", Sample.Entry("Двенадцать чисел", "11").Key);
            Assert.Equal("5 (хе) — Окно", Sample.Entry("Двенадцать чисел", "5 (").Key);
            // «Путь 1» is a prefix of «Путь 11/2», but the next character continues the digit run,
            // so there is no match.
            Assert.Null(Sample.Entry("Пиннакл в каждой", "Путь 1"));
            Assert.Equal("Лидер идёт первым.\n\nВторой абзац.", Sample.Entry("Двенадцать чисел", "1 —").Text);
        }

        [Fact]
        public void GroupLimitsTheSearch()
        {
            Assert.Equal("Первая вершина.", Sample.Entry("Пиннакл в каждой", "Вершина 1").Text);
            // Without a group the first «Вершина 1» in book order wins; the group narrows the
            // search to the second pinnacle.
            Assert.Equal("Вторая вершина.", Sample.Entry("Пиннакл в каждой", "Вершина 1", "Второй пиннакл").Text);
            Assert.Null(Sample.Entry("Пиннакл в каждой", "Вершина 1", "Третий пиннакл"));
        }

        [Fact]
        public void SectionInAndFind()
        {
            Assert.Equal("Как читать годы.", Sample.Section("Вершины и личные годы"));
            Assert.Null(Sample.Section("Нет такого"));
            // In lists only nodes with text. The level-2 pinnacle headings have none and are
            // skipped.
            Assert.Equal(new[] { "Вершина 1", "Вершина 1", "Путь 11/2" }, Sample.In("Пиннакл в каждой").Select(e => e.Key));
            Assert.Equal("", Sample.Find("Двенадцать чисел", "4"));
            Assert.Equal("Мастер.", Sample.Find("Двенадцать чисел", "11"));
        }
    }

    public class ProfileTests
    {
        private static Profile Of(string date)
        {
            return new Profile(new Dictionary<string, string> { [Field.Date.Key] = date });
        }

        [Fact]
        public void MissingOrMalformedDateNeedsInput()
        {
            Assert.Throws<NeedInput>(() => Of("  ").NeedDate(Field.Date));
            // 31 February fails exact parsing, and the ISO form matches neither format, so both
            // become NeedInput.
            Assert.Throws<NeedInput>(() => Of("31.02.1990").NeedDate(Field.Date));
            Assert.Throws<NeedInput>(() => Of("1856-07-10").NeedDate(Field.Date));
            Assert.Equal(new DateTime(1856, 7, 10, 23, 30, 0), Of("10.07.1856 23:30").NeedDate(Field.Date));
            Assert.Throws<NeedInput>(() => Of("").NeedText(Field.Name));
        }
    }
}
