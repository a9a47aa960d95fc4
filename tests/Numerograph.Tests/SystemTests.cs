/*
 * Runs each system of the registry on one person, with the expected tiles worked out by hand. Each
 * test also checks that a card quotes its book entry word for word, and that a missing or unusable
 * input throws NeedInput.
 */
using System;
using System.Linq;
using Numerograph.Core;
using Xunit;

namespace Numerograph.Tests
{
    /// <summary>Each system on Nikola Tesla, 10.07.1856, with numbers worked out by hand.</summary>
    public class SystemTests
    {
        /// <summary>
        /// Shared inputs; Name is in Cyrillic, so systems that need a Latin or Hebrew spelling get
        /// it as an extra field.
        /// </summary>
        private static readonly (Field, string) Name = (Field.Name, "Никола Тесла"), Date = (Field.Date, "10.07.1856");

        [Fact]
        public void Pythagorean()
        {
            // НИКОЛА 6+1+3+7+4+1 = 22, ТЕСЛА 2+6+1+4+1 = 14; vowels 16, consonants 20; date 28 → 10 → 1.
            var r = Run.Compute(1, Name, Date);
            // Birthday 10 → 1 and maturity 1 agree with 1 + 9 = 10 → 1.
            Assert.Equal(new[] { "1", "9", "7", "2", "1", "1", "8" },
                new[] { "Путь", "Выражение", "Душа", "Личность", "День рождения", "Зрелость", "Отношение" }.Select(c => r.Tile(c).Value));
            // The note keeps the unreduced sum before the slash: 22 → 2 + 2 = 4.
            Assert.Contains(r.Blocks, b => b.Kind == BlockKind.Note && b.Text.Contains("НИКОЛА = 22/4"));
            Assert.Equal(Run.System(1).Book.Entry("Число жизненного пути", "Путь 1").Text, r.Card("Путь 1").Text);
            Assert.Throws<NeedInput>(() => Run.Compute(1, Name));
        }

        [Fact]
        public void Chaldean()
        {
            // NIKOLA 5+1+2+7+3+1 = 19, TESLA 4+5+3+3+1 = 16: 35 → 8 (Saturn); day 10 → 1 (Sun).
            var r = Run.Compute(2, Name, (Field.Latin, "Nikola Tesla"), Date);
            // The compound tile keeps 35 unreduced.
            Assert.Equal("35", r.Tile("Составное").Value);
            Assert.Equal("разлад", r.Tile("Лад").Value);
            Assert.Equal(Run.System(2).Book.Find("Число имени и число рождения", "Имя 8 ♄ · рождение 1 ☉"), r.Card("Имя 8 ♄ · рождение 1 ☉").Text);
            Assert.Throws<NeedInput>(() => Run.Compute(2, Date));
        }

        [Fact]
        public void PythagorasSquareBefore2000()
        {
            // 1+0+0+7+1+8+5+6 = 28; 2+8 = 10; 28 − 2·1 = 26; 2+6 = 8.
            var r = Run.Compute(3, Date);
            // Цифр counts non-zero digits: six from the date 1,7,1,8,5,6 and six from 28, 10, 26,
            // 8 (2,8,1,2,6,8), giving 12.
            Assert.Equal(new[] { "28", "10", "26", "8", "12" },
                new[] { "1-е число", "2-е число", "3-е число", "4-е число", "Цифр" }.Select(c => r.Tile(c).Value));
            // The three ones come from 10, 1856 and the working number 10; the title ends with the
            // cell's digits.
            Assert.Equal("111", r.Card("Клетка 1").Title.Split(' ').Last());
            // The middle key "3" is how many times the digit fills the cell.
            Assert.Equal(Run.System(3).Book.Entry("Клетки квадрата", "3", "Клетка 1").Text, r.Card("Клетка 1").Text);
            Assert.Equal("семья", r.Tile("Сильная линия").Value);
            Assert.Single(r.Cards(), c => c.Title.StartsWith("Линия 2-5-8"));
            // An empty date counts as missing input.
            Assert.Throws<NeedInput>(() => Run.Compute(3, (Field.Date, "")));
        }

        [Fact]
        public void PythagorasSquareFrom2000()
        {
            // 0+5+0+3+2+0+0+1 = 11; 1+1 = 2; 11 + 19 = 30; 3+0 = 3; cells 111 22 333 5.
            var r = Run.Compute(3, (Field.Date, "05.03.2001"));
            // Non-zero digits: 5,3,2,1 from the date and 1,1,2,3,3 from 11, 2, 30, 3, giving 9.
            Assert.Equal(new[] { "11", "2", "30", "3", "9" },
                new[] { "1-е число", "2-е число", "3-е число", "4-е число", "Цифр" }.Select(c => r.Tile(c).Value));
            // Cell 4 is empty here, so its entry sits under the key "0".
            Assert.Equal(Run.System(3).Book.Entry("Клетки квадрата", "0", "Клетка 4").Text, r.Card("Клетка 4").Text);
            Assert.Equal("самооценка", r.Tile("Сильная линия").Value);
        }

        [Fact]
        public void PersonalCycles()
        {
            // 1900 → 1; key 1+7 = 8; year 8+1 = 9; month 9+7 = 16 → 7; day 7+1 = 8.
            var r = Run.Compute(4, Name, Date, (Field.Target, "10.07.1900"));
            // The target is Tesla's 44th birthday.
            Assert.Equal(new[] { "1", "9", "7", "8" },
                new[] { "Универсальный год", "Личный год", "Личный месяц", "Личный день" }.Select(c => r.Tile(c).Value));
            Assert.Equal(Run.System(4).Book.Find("Девять личных лет", "Личный год 9"), r.Card("Личный год 9").Text);
            // Errors lists only notes that start with «ОШИБКА», so an empty result means every
            // lookup found its card.
            Assert.Empty(r.Errors());
            // A target date before the birth date throws.
            Assert.Throws<NeedInput>(() => Run.Compute(4, Date, (Field.Target, "01.01.1850")));
        }

        [Fact]
        public void Pinnacles()
        {
            // M 7, D 1, G 2: pinnacles 8, 3, 11, 9; challenges 6, 1, 5, 5; periods to 35, 44, 53.
            var r = Run.Compute(5, Date, (Field.Target, "10.07.1900"));
            // The master number 11 is shown as "11/2"; the other pinnacles stay single digits.
            Assert.Equal(new[] { "8", "3", "11/2", "9" },
                new[] { "I пиннакл", "II пиннакл", "III пиннакл", "IV пиннакл" }.Select(c => r.Tile(c).Value));
            // The target falls on the 44th birthday, so age 44 counts as the start of the III
            // period.
            Assert.Equal("III период", r.Tile("Сейчас").Value);
            // The dash after 11 keeps the prefix match from taking a card for a longer number.
            Assert.Equal(Run.System(5).Book.Entry("Двенадцать вершин", "Пиннакл 11").Text, r.Card("Пиннакл 11 —").Text);
            Assert.Empty(r.Errors());
            Assert.Throws<NeedInput>(() => Run.Compute(5, Date, (Field.Target, "01.01.1850")));
        }

        [Fact]
        public void Karma()
        {
            // Vowels 16 bring the debt 16/7 into the soul; 5, 8 and 9 are missing, 9 from the date too.
            var r = Run.Compute(6, Name, Date);
            Assert.Equal("16/7", r.Tile("Душа").Note);
            Assert.Equal("5, 8, 9", r.Tile("Уроки").Value);
            // Digit 1 comes four times in the name (И, А, С, А), more often than any other digit.
            Assert.Equal("1", r.Tile("Страсть").Value);
            // Six of the nine digits are present, matching the three lessons 5, 8, 9.
            Assert.Equal("6", r.Tile("Подсознание").Value);
            Assert.Equal(Run.System(6).Book.Entry("Четыре долга в пяти местах", "Долг 16/7 в числе души", "Долг 16/7").Text,
                r.Card("Долг 16/7 в числе души").Text);
            // A name made only of digits is rejected.
            Assert.Throws<NeedInput>(() => Run.Compute(6, (Field.Name, "123"), Date));
        }

        [Fact]
        public void Compatibility()
        {
            // Tesla: path 1, expression 9, soul 7. Twain (МАРК ТВЕН, 30.11.1835): path 3+11+8 = 22,
            // expression 35 → 8, soul 7. Paths and expressions dispute, souls mirror.
            var r = Run.Compute(7, Name, Date, (Field.Name2, "Марк Твен"), (Field.Date2, "30.11.1835"));
            // The second person's tile is captioned with their name and shows the path 22/4
            // unreduced.
            Assert.Equal("путь 22/4", r.Tile("Марк Твен").Value);
            Assert.Equal("4/15", r.Tile("Брак").Value);
            Assert.Equal("2/15", r.Tile("Дело").Value);
            Assert.Equal("5", r.Tile("Число пары").Value);
            // The pair key puts 22 before 1.
            Assert.Equal(Run.System(7).Book.Entry("Пары чисел пути", "22 и 1", "Путь 22").Text, r.Card("22 и 1").Text);
            // Leaving out the second date throws.
            Assert.Throws<NeedInput>(() => Run.Compute(7, Name, Date, (Field.Name2, "Марк Твен")));
        }

        [Fact]
        public void Gematria()
        {
            // נ50 י10 ק100 ו6 ל30 ה5 = 201, ט9 ס60 ל30 ה5 = 104: 305 → 8.
            var r = Run.Compute(8, Name, (Run.System(8).Fields[1], "ניקולה טסלה"), Date);
            Assert.Equal("305", r.Tile("Простое").Value);
            // 305 → 3 + 0 + 5 = 8.
            Assert.Equal("8", r.Tile("Малое").Value);
            // Ordinal places: נ14 י10 ק19 ו6 ל12 ה5 = 66, ט9 ס15 ל12 ה5 = 41, total 107.
            Assert.Equal("107", r.Tile("Порядковое").Value);
            Assert.Equal(Run.System(8).Book.Entry("Первая буква имени", "Имя на נ").Text, r.Card("Имя на נ").Text);
            // Giving only the date throws.
            Assert.Throws<NeedInput>(() => Run.Compute(8, Date));
        }

        [Fact]
        public void AnkaJyotish()
        {
            // Day 10 → 1, date 28 → 1, NIKOLA TESLA 35 → 8; 10.07.1856 was a Thursday.
            var r = Run.Compute(9, Name, (Field.Latin, "Nikola Tesla"), Date);
            Assert.Equal(new[] { "1", "1", "8" }, new[] { "Мулянк", "Бхагьянк", "Намянк" }.Select(c => r.Tile(c).Value));
            // The key joins the birth number 1 with the weekday.
            Assert.Equal(Run.System(9).Book.Entry("Число и день недели", "1 · четверг").Text, r.Card("1 · четверг").Text);
            // A name made only of Ъ throws NeedInput.
            Assert.Throws<NeedInput>(() => Run.Compute(9, (Field.Name, "ЪЪ"), Date));
        }

        [Fact]
        public void LoShu()
        {
            // 1856 for a man: 5+6 = 11 → 2, 11 − 2 = 9. Path 1: the one cell holds 1, 1 and the path.
            var r = Run.Compute(10, Date, (Field.Sex, "м"));
            Assert.Equal("9", r.Tile("Гуа").Value);
            // Gua depends on sex: the same year gives 6 for a woman.
            Assert.Equal("6", Run.Compute(10, Date, (Field.Sex, "ж")).Tile("Гуа").Value);
            Assert.Equal(Run.System(10).Book.Entry("Цифры и число повторов", "1 — три").Text, r.Card("1 — три").Text);
            Assert.Throws<NeedInput>(() => Run.Compute(10, (Field.Sex, "м")));
        }

        [Fact]
        public void Chinese()
        {
            // Family 10+12+9 = 31 (heaven), given 5+5+9 = 19 (earth), man 9+5 = 14: wood, fire, water.
            var r = Run.Compute(11, (Run.System(11).Fields[1], "5 5 9 · 10 12 9"), Date);
            // The whole is 31 + 19 = 50; each caption has two spaces after its character.
            Assert.Equal(new[] { "31", "14", "19", "36", "50" },
                new[] { "天  небо", "人  человек", "地  земля", "外  внешнее", "总  целое" }.Select(c => r.Tile(c).Value));
            // The key lists the elements of heaven, man and earth in that order.
            Assert.Equal(Run.System(11).Book.Entry("Три основы", "木火水").Text, r.Card("木火水").Text);
            Assert.Throws<NeedInput>(() => Run.Compute(11, Date));
        }
    }
}
