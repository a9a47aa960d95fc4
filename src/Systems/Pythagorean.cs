/*
 * Works out a Pythagorean numerology reading from a birth date, a name and an optional Latin
 * spelling. Value and Vowel score single letters, and CountName sums them word by word into vowel,
 * consonant and total counts with a printable trace. Compute reduces the date and those counts to
 * seven position numbers, then fills a Reading with tiles, diagrams, a worked calculation and
 * interpretation cards taken from the system's Book. Registry holds one instance of each
 * numerology system and sorts them into display groups by BookNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Numerograph.Core;
using Numerograph.Controls;

namespace Numerograph.Systems
{
    /// <summary>
    /// Holds no mutable state: letter scoring is static, so CountName and NameRow can be called any
    /// number of times and in any order.
    /// </summary>
    public sealed class Pythagorean : NumSystem
    {
        /// <summary>
        /// Letter scores come from a letter's index in these strings, so the order of letters here
        /// defines every score.
        /// </summary>
        private const string Ru = "АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ";
        private const string Lat = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string RuVowels = "АЕЁИОУЫЭЮЯ";
        private const string LatVowels = "AEIOU";

        public override int BookNo { get { return 1; } }
        public override string Name { get { return "Пифагорейская"; } }
        public override string Icon { get { return "\uE8EF"; } }
        /// <summary>
        /// A new array is built on each read, so callers never share one instance.
        /// </summary>
        public override Field[] Fields { get { return new Field[] { Field.Name, Field.Latin, Field.Date }; } }

        /// <summary>
        /// Scores a letter by its alphabet index wrapped onto 1–9: Latin 'K' has index 10 and
        /// scores 10 % 9 + 1 = 2, Cyrillic 'Ё' has index 6 and scores 7. A character found in
        /// neither string scores 0, and every caller takes that 0 as "skip this character"; the
        /// match is an exact char match, so only the characters written in these strings score.
        /// </summary>
        public static int Value(char c)
        {
            int i = Ru.IndexOf(c);
            if (i >= 0) return i % 9 + 1;
            i = Lat.IndexOf(c);
            return i >= 0 ? i % 9 + 1 : 0;
        }

        /// <summary>
        /// Takes a position rather than a char because the Y rule must look at the next letter; i
        /// must be a valid index into word.
        /// </summary>
        public static bool Vowel(string word, int i)
        {
            char c = word[i];
            // With the Y rule below, "MARY" ends in Y, so that Y is a vowel, while in "YURI" the Y
            // comes before U and counts as a consonant.
            if (RuVowels.IndexOf(c) >= 0 || LatVowels.IndexOf(c) >= 0) return true;
            // Y — согласная, если за ней гласная; иначе — гласная
            return c == 'Y' && (i + 1 >= word.Length || LatVowels.IndexOf(word[i + 1]) < 0);
        }

        /// <summary>
        /// Raw sums cover all words; the three derived numbers are reduced only when read.
        /// </summary>
        public sealed class NameCount
        {
            public int All, Vowels, Consonants;
            public string Trace;
            public List<string> MasterWords = new List<string>();

            public int Expression { get { return Num.Reduce(All); } }
            public int Soul { get { return Num.Reduce(Vowels); } }
            public int Personality { get { return Num.Reduce(Consonants); } }
        }

        /// <summary>
        /// Every letter with a nonzero value goes to exactly one of the vowel or consonant sums, so
        /// Vowels + Consonants always equals All.
        /// </summary>
        public static NameCount CountName(string name)
        {
            NameCount r = new NameCount();
            StringBuilder sb = new StringBuilder();
            foreach (string w in Num.Words(name))
            {
                int all = 0, v = 0, c = 0;
                StringBuilder letters = new StringBuilder();
                StringBuilder vals = new StringBuilder();
                for (int i = 0; i < w.Length; i++)
                {
                    int p = Value(w[i]);
                    // Characters outside both alphabets add nothing and get no column in the
                    // trace.
                    if (p == 0) continue;
                    all += p;
                    if (Vowel(w, i)) v += p; else c += p;
                    letters.Append(w[i]).Append("  ");
                    vals.Append(p).Append("  ");
                }
                // A word with no scoring letters adds no lines to the trace and cannot be reported
                // as a master word.
                if (all == 0) continue;
                r.All += all; r.Vowels += v; r.Consonants += c;
                sb.AppendLine(letters.ToString().TrimEnd());
                sb.AppendLine(vals.ToString().TrimEnd() + " = " + all + "   (гласные " + v + ", согласные " + c + ")");
                sb.AppendLine();

                // мастер-числа наружу — каждое отдельным словом с расчётом
                int m = Num.Reduce(all);
                if (m == 11 || m == 22 || m == 33)
                    r.MasterWords.Add(w + " = " + Num.Master(m));
            }
            // TrimEnd drops the blank line left after the last word.
            r.Trace = sb.ToString().TrimEnd();
            return r;
        }

        public override Reading Compute(Profile p)
        {
            // Both required inputs are fetched first, before any result is built.
            DateTime d = p.NeedDate(Field.Date);
            string name = p.NeedText(Field.Name);
            string lat = p.Text(Field.Latin.Key);
            Book book = Book;

            int[] dd = Num.DateDigits(d);
            int path = Num.Reduce(dd.Sum());
            // Each part is reduced before the parts are added: day, month, and the year's digit
            // sum.
            int raw = Num.Reduce(d.Day) + Num.Reduce(d.Month) + Num.Reduce(Num.DigitSum(d.Year));
            int hiddenMaster = Num.Reduce(raw);
            // A hidden master is reported only when the part-wise route ends on 11, 22 or 33 and
            // the one-line digit sum does not end on that same number.
            bool hidden = hiddenMaster != path && (hiddenMaster == 11 || hiddenMaster == 22 || hiddenMaster == 33);
            int day = Num.Reduce(d.Day);
            int rel = Num.Reduce(d.Day + d.Month);

            NameCount nc = CountName(name);
            // Thrown before anything is added to the reading, so a name with no scoring letters
            // yields no partial output.
            if (nc.All == 0) throw new NeedInput("В имени не нашлось ни одной буквы из таблицы.");
            int exp = nc.Expression, soul = nc.Soul, pers = nc.Personality;
            int ripe = Num.Reduce(path + exp);

            Reading r = new Reading();

            // ---- разбор ----
            r.Tiles(new[]
            {
                new Tile("Путь", Num.Master(path), Title(path) + (hidden ? " · скрытое " + Num.Master(hiddenMaster) : "")),
                new Tile("Выражение", Num.Master(exp), Title(exp)),
                new Tile("Душа", Num.Master(soul), Title(soul)),
                new Tile("Личность", Num.Master(pers), Title(pers)),
                new Tile("День рождения", Num.Master(day), Title(day)),
                new Tile("Зрелость", Num.Master(ripe), Title(ripe)),
                new Tile("Отношение", Num.Master(rel), Title(rel)),
            });

            // Simple reductions go into a set, so a number held by several positions is listed
            // only once for the diagrams.
            var hot = new HashSet<int> { Num.ReduceSimple(path), Num.ReduceSimple(exp), Num.ReduceSimple(soul),
                Num.ReduceSimple(pers), Num.ReduceSimple(day), Num.ReduceSimple(ripe), Num.ReduceSimple(rel) };
            // Only positions whose value is exactly 11, 22 or 33 are marked as masters on the
            // circle.
            var masters = new HashSet<int>(
                new[] { path, exp, soul, pers, day, ripe, rel }.Where(x => x == 11 || x == 22 || x == 33));

            string person = "золотом — числа человека: путь " + Num.Master(path)
                + " · выражение " + Num.Master(exp) + " · душа " + Num.Master(soul)
                + " · личность " + Num.Master(pers) + " · день " + Num.Master(day)
                + " · зрелость " + Num.Master(ripe) + " · отношение " + Num.Master(rel);

            // The diagram is passed as a lambda, so it is drawn from values captured here rather
            // than at this point.
            r.Portrait("Рисунок 2. Круг девяти чисел", () => Schemes.PynCircle9(
                hot, Num.ReduceSimple(path), masters, person));

            // ---- буквы имени в таблице ----
            HashSet<char> used = new HashSet<char>();
            // Collects every character of both spellings, including characters that score 0.
            foreach (string w in Num.Words(name + " " + lat))
                for (int i = 0; i < w.Length; i++) used.Add(w[i]);
            r.Visual("Рисунок 1. Таблица букв", () => Schemes.PynLetterTable(used));

            // ---- тетрактис и пентаграмма ----
            r.Visual("Рисунок 3. Тетрактис и пентаграмма", () => Schemes.PynDecade(hot));

            // ---- рисунок имени ----
            var rows = new List<Schemes.PynNameRow>();
            string[] nameWords = Num.Words(name);
            // With three or more words, a row built from only the first and last words is placed
            // ahead of the full-name row.
            if (nameWords.Length >= 3) rows.Add(NameRow(new[] { nameWords[0], nameWords[nameWords.Length - 1] }));
            rows.Add(NameRow(nameWords));
            string[] latWords = Num.Words(lat);
            // A Latin row is added only when at least one Latin character has a score.
            if (latWords.Length > 0 && latWords.Any(w => w.Any(ch => Value(ch) > 0))) rows.Add(NameRow(latWords));

            // строка даты считается здесь же — её суммы берутся из ответа, а не повторяются
            string[] pathSteps = Num.Trace(dd.Sum()).Split(new[] { " → " }, StringSplitOptions.None);
            string dateLine = d.ToString("dd.MM.yyyy") + "  →  " + Num.Join(dd, "+") +
                (pathSteps.Length > 1 ? " = " + string.Join("  →  ", pathSteps.Take(pathSteps.Length - 1)) + "  →" : " =");
            string dayLine = "день рождения " + Num.Trace(d.Day) + "  ·  отношение " + d.Day + " + " + d.Month + " = " + Num.Trace(d.Day + d.Month);
            string title = (nameWords.Length >= 3 ? nameWords[0] + " " + nameWords[nameWords.Length - 1] : string.Join(" ", nameWords)) + ": ИМЯ → ЧИСЛА";
            r.Visual("Рисунок 4. Имя → числа", () => Schemes.PynNameNumbers(title, dateLine, path.ToString(), dayLine, rows));

            // ---- подсчёт ----
            StringBuilder calc = new StringBuilder();
            calc.AppendLine(d.ToString("dd.MM.yyyy"));
            calc.AppendLine("Путь (одной строкой):  " + Num.Join(dd, "+") + " = " + Num.Trace(dd.Sum()));
            calc.AppendLine("Проверка по частям:    день " + Num.Trace(d.Day) + ";  месяц " + Num.Trace(d.Month) + ";  год " + Num.Trace(d.Year) +
                ";  " + Num.Reduce(d.Day) + "+" + Num.Reduce(d.Month) + "+" + Num.Reduce(Num.DigitSum(d.Year)) + " = " + Num.Trace(raw));
            calc.AppendLine(hidden ? "                       скрытое мастер-число " + Num.Master(hiddenMaster) : "                       скрытого мастер-числа нет");
            calc.AppendLine("День рождения:         " + Num.Trace(d.Day));
            calc.AppendLine("Отношение:             " + d.Day + " + " + d.Month + " = " + Num.Trace(d.Day + d.Month));
            calc.AppendLine();
            calc.AppendLine(nc.Trace);
            calc.AppendLine();
            calc.AppendLine("Выражение:  " + Num.Trace(nc.All));
            calc.AppendLine("Душа:       " + Num.Trace(nc.Vowels));
            // Prints the Vowels + Consonants = All identity that CountName keeps, as a visible
            // check.
            calc.AppendLine("Личность:   " + Num.Trace(nc.Consonants) + "      проверка: " + nc.Vowels + " + " + nc.Consonants + " = " + nc.All);
            // Maturity is shown as the plain sum of the reduced path and expression, then reduced.
            calc.Append("Зрелость:   " + path + " + " + exp + " = " + Num.Trace(path + exp));
            r.Calc("Расчёт", calc.ToString());

            if (nc.MasterWords.Count > 0)
                r.Note("Мастер-число в отдельном слове имени: " + string.Join(", ", nc.MasterWords) + ". Эта часть имени несёт особую силу.");

            // ---- семерка ----
            r.Head("Семь чисел", "полный свод толкований, двенадцать чисел в семи позициях");
            r.Card(book.Entry("Число жизненного пути", "Путь " + Num.Master(path)), Tone.Gold);
            if (hidden)
                r.Card("Скрытое " + Num.Master(hiddenMaster),
                    "Сложение по частям дало мастер-число, а одной строкой — нет. Его толкуют как возможность, которую человек может поднять, но не обязан.\n\n"
                    + book.Find("Число жизненного пути", "Путь " + Num.Master(hiddenMaster)), Tone.Emerald);
            r.Card(book.Entry("Число выражения", "Выражение " + Num.Master(exp)), Tone.Gold);
            r.Card(book.Entry("Число души", "Душа " + Num.Master(soul)), Tone.Gold);
            r.Card(book.Entry("Число личности", "Личность " + Num.Master(pers)), Tone.Gold);
            r.Card(book.Entry("Число дня рождения", "День рождения " + Num.Master(day)), Tone.Gold);
            r.Card(book.Entry("Число зрелости", "Зрелость " + Num.Master(ripe)), Tone.Gold);
            r.Card(book.Entry("Число отношения", "Отношение " + Num.Master(rel)), Tone.Gold);

            r.Head("Главные пары", "дорога и снаряжение, желание и лицо");
            r.Card(book.Entry("Путь и выражение", "Путь " + Num.Master(path) + " · выражение " + Num.Master(exp)), Tone.Emerald);
            // This pair key is built from simple reductions, not master forms, so the book's keys
            // for it must be written that way.
            r.Card(book.Entry("Душа и личность", "Душа " + Num.ReduceSimple(soul) + " · личность " + Num.ReduceSimple(pers)), Tone.Emerald);

            // Each distinct value is counted across the seven positions; two values can each reach
            // three, so this can give two notes.
            foreach (int v in new[] { path, exp, soul, pers, day, ripe, rel }.Distinct())
            {
                int cnt = new[] { path, exp, soul, pers, day, ripe, rel }.Count(x => x == v);
                if (cnt >= 3)
                    r.Note("Число " + Num.Master(v) + " стоит в " + cnt + " позициях из семи — это главный звук натуры, выраженный резко, без смягчений.");
            }

            // ---- латинское имя расчётом ----
            if (lat.Length > 0)
            {
                NameCount l = CountName(lat);
                if (l.All > 0)
                {
                    int le = l.Expression, ls = l.Soul, lp = l.Personality;
                    // Latin maturity combines the date-based path with the Latin expression.
                    int lr = Num.Reduce(path + le);
                    r.Head("Латинская запись: «" + lat + "»", "внешний, мировой портрет рядом с внутренним, домашним");
                    r.Tiles(new[]
                    {
                        new Tile("Выражение", Num.Master(le), Title(le)),
                        new Tile("Душа", Num.Master(ls), Title(ls)),
                        new Tile("Личность", Num.Master(lp), Title(lp)),
                        new Tile("Зрелость", Num.Master(lr), Title(lr)),
                    });
                    // A null title is passed, so this block follows the Latin heading directly.
                    r.Calc(null, l.Trace + "\n\nВыражение:  " + Num.Trace(l.All) + "\nДуша:       " + Num.Trace(l.Vowels) + "\nЛичность:   " + Num.Trace(l.Consonants));
                    r.Card(book.Entry("Число выражения", "Выражение " + Num.Master(le)), Tone.Rose);
                    r.Card(book.Entry("Число души", "Душа " + Num.Master(ls)), Tone.Rose);
                    r.Card(book.Entry("Число личности", "Личность " + Num.Master(lp)), Tone.Rose);
                    r.Card(book.Entry("Путь и выражение", "Путь " + Num.Master(path) + " · выражение " + Num.Master(le)), Tone.Rose);
                }
            }

            return r;
        }

        // буквы пифагорейской методики в таблицу — со своим расчётом слова под ними;
        // слова без букв из таблицы в строку не попадают
        private static Schemes.PynNameRow NameRow(string[] words)
        {
            // Words enter the label in full, but below they become letter tuples holding the char,
            // its score and its vowel flag.
            var row = new Schemes.PynNameRow { Label = string.Join(" ", words.Select(Schemes.PynCap)) };
            var parts = new List<string>();
            foreach (string w in words)
            {
                var buf = new List<Tuple<char, int, bool>>();
                int sum = 0;
                for (int i = 0; i < w.Length; i++)
                {
                    int v = Value(w[i]);
                    if (v == 0) continue;
                    buf.Add(Tuple.Create(w[i], v, Vowel(w, i)));
                    sum += v;
                }
                // A word with no scoring letters gets no letter row and no master part, but still
                // shows in the label.
                if (buf.Count == 0) continue;
                row.Words.Add(buf);

                int s = Num.Reduce(sum);
                if (s == 11 || s == 22 || s == 33)
                    parts.Add("«" + Schemes.PynCap(w) + "» = " + s);
            }
            // The totals are counted again through CountName, so the summary uses the same rules
            // as the main calculation.
            NameCount n = CountName(string.Join(" ", words));
            row.Summary = "выражение " + Num.Trace(n.All) + " · душа " + Num.Trace(n.Vowels) + " · личность " + Num.Trace(n.Consonants)
                + (parts.Count > 0 ? " · " + string.Join(" · ", parts) : "");
            return row;
        }

        /// <summary>
        /// Returns the text after the first em dash in the entry's key; returns null if there is no
        /// entry or the key has no dash.
        /// </summary>
        private string Title(int n)
        {
            BookEntry e = Book.Entry("Двенадцать чисел", n.ToString());
            if (e == null) return null;
            int i = e.Key.IndexOf('—');
            return i < 0 ? null : e.Key.Substring(i + 1).Trim();
        }
    }

    public static class Registry
    {
        /// <summary>
        /// Array order is the order in which the systems appear.
        /// </summary>
        public static readonly NumSystem[] All = new NumSystem[]
        {
            new Pythagorean(), new Chaldean(), new PythagorasSquare(), new PersonalCycles(),
            new Pinnacles(), new Karma(), new Compatibility(), new Gematria(), new AnkaJyotish(),
            new LoShu(), new Chinese(),
        };

        /// <summary>
        /// Groups by book number only: 1–7 and any lower number go to Western, 8 to sacred letter
        /// counting, and everything above 8 to Eastern.
        /// </summary>
        public static string GroupOf(NumSystem s)
        {
            if (s.BookNo <= 7) return "Западные системы";
            if (s.BookNo == 8) return "Священный счёт букв";
            return "Восточные системы";
        }
    }
}
