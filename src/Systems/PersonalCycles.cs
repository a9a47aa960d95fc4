/*
 * Builds a personal-cycles reading from a profile's name, birth date and target date. Static
 * helpers turn those dates into numbers: the universal year, the birth key, the personal year,
 * month and day, the path, the seals and the name essence. Compute calls the helpers once, then
 * fills a Reading in a fixed sequence: summary tiles, figures, calculation text, book entries and
 * notes. Need and YearTitle look up interpretations in Book, and Need reports any missing one as a
 * visible error note instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Numerograph.Core;

namespace Numerograph.Systems
{
    // Личные циклы — девятилетия, месяцы и дни.
    public sealed class PersonalCycles : NumSystem
    {
        public override int BookNo { get { return 4; } }
        public override string Name { get { return "Личные циклы"; } }
        public override string Icon { get; } = "\uE895";

        /// <summary>
        /// Name, Date and Target are the inputs Compute reads; the name is optional, since an empty
        /// name only drops the essence section.
        /// </summary>
        public override Field[] Fields { get { return new[] { Field.Name, Field.Date, Field.Target }; } }

        /// <summary>
        /// Index 0 is empty so a DateTime month number (1–12) can index the array directly.
        /// </summary>
        public static readonly string[] Months =
        {
            "",
            "январь", "февраль", "март", "апрель", "май", "июнь",
            "июль", "август", "сентябрь", "октябрь", "ноябрь", "декабрь"
        };

        internal static readonly string[] MonthsShort =
        {
            "", "янв", "фев", "мар", "апр", "май", "июн",
            "июл", "авг", "сен", "окт", "ноя", "дек"
        };

        private static readonly string[] Areas =
        {
            "Любовь", "Деньги", "Работа", "Здоровье", "Дом", "Путь",
            "Учёба", "Друзья", "Дети", "Творчество", "Дух", "Перемены"
        };

        /// <summary>
        /// Indexed by the personal day, 1–9, with index 0 left empty; Compute puts the chosen
        /// phrase into a sentence.
        /// </summary>
        private static readonly string[] DayUse =
        {
            "",
            "начать дело",
            "объясниться в любви, договориться вдвоём",
            "выступить перед людьми",
            "подписать договор",
            "отправиться в путь",
            "объясниться в любви",
            "учиться и лечиться",
            "подписать договор",
            "закончить и отпустить"
        };

        // Конец первого большого цикла (возраст) по числу пути.
        private static readonly int[] FirstCycleEnd = { 0, 27, 26, 25, 24, 23, 31, 30, 29, 28 };

        // Число-символ универсального года: сумма цифр, свёрнутая в одну цифру.
        public static int Universal(int year)
        {
            return Num.ReduceSimple(Num.DigitSum(year));
        }

        // Ключ рождения: день + месяц, свёрнутые в одну цифру.
        public static int BirthKey(DateTime birth)
        {
            // Day and month are each reduced before they are added, then the sum is reduced again;
            // for birth 27.08 that is 9 + 8 = 17, then 8.
            return Num.ReduceSimple(Num.ReduceSimple(birth.Day) + Num.ReduceSimple(birth.Month));
        }

        // Личный год — сумма ключа рождения и числа-символа универсального года.
        public static int PersonalYear(DateTime birth, int year)
        {
            // Adding the universal year to the birth key gives the same value for every birth on
            // the same day and month within one year.
            return Num.ReduceSimple(BirthKey(birth) + Universal(year));
        }

        // Число пути: по нему находят годы смены больших циклов.
        public static int Path(DateTime birth)
        {
            // Uses Num.Reduce, unlike the ReduceSimple-based helpers, so the result can differ
            // from its single-digit form; callers that need 1–9 reduce it again with ReduceSimple.
            return Num.Reduce(Num.Reduce(birth.Day) + Num.Reduce(birth.Month)
                            + Num.Reduce(Num.DigitSum(birth.Year)));
        }

        // Одна большая сумма: день и месяц рождения и год расчёта, все цифры подряд.
        private static int AllDigits(DateTime birth, int year)
        {
            // Sums the digits of each part separately, so zeros add nothing; this raw total is one
            // of the sums SealOf checks for a master number.
            return Num.DigitSum(birth.Day) + Num.DigitSum(birth.Month) + Num.DigitSum(year);
        }

        // Печать — первое мастерское число (11, 22, 33), через которое проходит одна из
        // сумм при сворачивании цифр.
        private static int SealOf(params int[] sums)
        {
            // Sums are checked in the order given, and the first master number met on any of them
            // wins, so argument order decides which seal is reported.
            foreach (int raw in sums)
            {
                int s = raw;
                // Each sum is replaced by its digit sum until it is a single digit; 29 → 11
                // returns 11, while 99 → 18 → 9 finds none.
                while (s > 9)
                {
                    if (s == 11 || s == 22 || s == 33) return s;
                    s = Num.DigitSum(s);
                }
            }
            // Zero means no seal, and callers test seal > 0 before printing one.
            return 0;
        }

        private static string DigitsNoZero(DateTime birth, int year)
        {
            string full = birth.Day.ToString() + birth.Month.ToString() + year.ToString();
            // Joins the non-zero digits of day, month and year with "+", giving the "all digits"
            // form shown in the calculation text.
            return string.Join("+", full.Where(c => c != '0').Select(c => c.ToString()));
        }

        // Печать можно искать в любой из сумм даты рождения и года — это и есть её смысл.
        public static int YearSeal(DateTime birth, int year)
        {
            int u = Universal(year);
            // Three routes to the personal year are checked: all digits at once, reduced day plus
            // reduced month plus the universal year, and the birth key plus the universal year.
            return SealOf(AllDigits(birth, year),
                Num.ReduceSimple(birth.Day) + Num.ReduceSimple(birth.Month) + u,
                BirthKey(birth) + u);
        }

        private static string WithSeal(int n, int seal)
        {
            return seal > 0 ? n + " (печать " + seal + ")" : n.ToString();
        }

        // В каком из трёх больших циклов находится год: первый длится до конца,
        // заданного числом пути, второй — ещё 27 лет, дальше третий.
        private static int CycleOf(int path, int birthYear, int year)
        {
            // The path is brought to 1–9 before indexing FirstCycleEnd, whose slot 0 is unused.
            int end1 = FirstCycleEnd[Num.ReduceSimple(path)];
            // Cycles are counted from the birth year by whole years, so the year the first cycle
            // ends already belongs to the second.
            if (year < birthYear + end1) return 1;
            return year < birthYear + end1 + 27 ? 2 : 3;
        }

        // Сущностное число года — сумма букв своего имени, проходящих по жизни ЭТИМ годом.
        private static List<Tuple<string, char, int>> EssenceLetters(string name, int age)
        {
            var letters = new List<Tuple<string, char, int>>();
            foreach (string word in Num.Words(name))
            {
                // Only characters with a non-zero Pythagorean value count, so other characters
                // inside a word are skipped.
                var ls = word.Where(c => Pythagorean.Value(c) > 0).ToList();
                int sum = ls.Sum(c => Pythagorean.Value(c));
                // A word with no counted letters is skipped, which also keeps the modulo below
                // from dividing by zero.
                if (sum == 0) continue;
                // The word's letters are laid end to end, each lasting as many years as its value,
                // and the word repeats; age % sum is the position within the current pass.
                int rest = age % sum;
                foreach (char c in ls)
                {
                    int v = Pythagorean.Value(c);
                    // The active letter is the first one whose span still covers the remaining
                    // years: values 1, 3, 5 and age 25 give rest 7 → 6 → 3, and 3 < 5 picks the
                    // third letter.
                    if (rest < v) { letters.Add(Tuple.Create(word, c, v)); break; }
                    rest -= v;
                }
            }
            return letters;
        }

        private static int Essence(string name, int age)
        {
            var letters = EssenceLetters(name, age);
            // Zero means no word had a counted letter; Compute uses 0 to leave out the essence
            // tile and section.
            return letters.Count > 0 ? Num.ReduceSimple(letters.Sum(t => t.Item3)) : 0;
        }

        private static string Cap(string w)
        {
            // Only the letters after the first are lowercased; the first keeps its case.
            return w.Length == 0 ? w : w.Substring(0, 1) + w.Substring(1).ToLowerInvariant();
        }

        // Первое предложение: оно оканчивается на точку, за которой идёт пробел.
        private static string FirstSentence(string s)
        {
            if (s == null) return "";
            int cut = s.IndexOf(". ", StringComparison.Ordinal);
            // Requires cut > 0, so a string that starts with ". " is returned whole; without a ".
            // " the whole string is returned.
            return cut > 0 ? s.Substring(0, cut + 1) : s;
        }

        public override Reading Compute(Profile p)
        {
            var birth   = p.NeedDate(Field.Date);
            var target  = p.TargetDate();
            string name = p.Text(Field.Name.Key);
            var book    = Book;

            // Only the years are compared, so a target earlier in the same year as the birth
            // passes, and age becomes 0.
            if (target.Year < birth.Year)
                throw new NeedInput("Дата расчёта раньше даты рождения. " +
                                    "Укажите в поле «" + Field.Target.Label + "» дату после рождения.");

            // The age is the one reached during year Y, whatever the target month or day.
            int Y = target.Year, age = Y - birth.Year;

            // Числа, из которых всё собирается.
            int dayR = Num.ReduceSimple(birth.Day), monR = Num.ReduceSimple(birth.Month);
            int key  = BirthKey(birth);
            int day1 = Num.Reduce(birth.Day), mon1 = Num.Reduce(birth.Month);
            int year1 = Num.Reduce(Num.DigitSum(birth.Year));
            int path = Path(birth), pathR = Num.ReduceSimple(path);

            int u    = Universal(Y);
            int py   = PersonalYear(birth, Y);
            int yearSeal = YearSeal(birth, Y);
            int allDigits = AllDigits(birth, Y);
            // The personal month adds the calendar month to the personal year; the seal is looked
            // for only in that raw sum.
            int pm   = Num.ReduceSimple(py + target.Month);
            int monSeal = SealOf(py + target.Month);
            // The personal day adds the digit sum of the calendar day to the personal month; day
            // 27 adds 9.
            int pd   = Num.ReduceSimple(pm + Num.DigitSum(target.Day));
            int es   = name.Length > 0 ? Essence(name, age) : 0;

            int end1 = FirstCycleEnd[pathR], end2 = end1 + 27;
            var cycleNum = new[] { 0, mon1, day1, year1 };
            int cycle = CycleOf(path, birth.Year, Y);
            // Every year moves the personal year up by one through 1–9, so subtracting py − 1
            // finds the year that had personal year 1; py 4 in 2025 gives 2022, and the circle
            // closes in 2030.
            int eraStart = Y - (py - 1);   // первый год нынешнего девятилетия

            var r = new Reading();
            var tiles = new List<Tile>
            {
                new Tile("Универсальный год",   u.ToString(),   Y.ToString()),
                new Tile("Личный год",          py.ToString(),  YearTitle(py) + (yearSeal > 0 ? " · печать " + yearSeal : "")),
                new Tile("Личный месяц",        pm.ToString(),  Months[target.Month] + (monSeal > 0 ? " · печать " + monSeal : "")),
                new Tile("Личный день",         pd.ToString(),  target.ToString("dd.MM.yyyy"))
            };
            // The essence tile appears only when Essence found letters, which also needs a
            // non-empty name.
            if (es > 0) tiles.Add(new Tile("Сущность года", es.ToString(), YearTitle(es)));
            // cycleNum maps cycle 1, 2 and 3 to the month, day and year numbers; its slot 0 is
            // only padding.
            tiles.Add(new Tile("Большой цикл",    Num.Master(cycleNum[cycle]),
                               Num.Ordinal[cycle].ToLowerInvariant() + " цикл"));
            tiles.Add(new Tile("Ключ рождения",   key.ToString(), "путь " + Num.Master(path)));
            r.Tiles(tiles.ToArray());

            r.Portrait("Рисунок 1. Девятилетний круг", () => Controls.Schemes.CyNineCircle(py, pathR, age));

            // --- как всё посчиталось ------------------------------------------------
            var c1 = new StringBuilder();
            c1.AppendLine("Дата рождения " + birth.ToString("dd.MM.yyyy"));
            c1.AppendLine("День:    " + Num.Trace(birth.Day,   Num.NoMasters));
            c1.AppendLine("Месяц:   " + Num.Trace(birth.Month, Num.NoMasters) + " (" + Months[birth.Month] + ")");
            c1.AppendLine("Год:     " + birth.Year + " → " + Num.Trace(Num.DigitSum(birth.Year), Num.Masters));
            c1.AppendLine("Ключ рождения:  " + dayR   + " + " + monR + " = " +
                          Num.Trace(dayR + monR, Num.NoMasters));
            var bd = Num.DateDigits(birth);
            c1.AppendLine("Путь:           " + day1 + " + " + mon1 + " + " + year1 + " = " +
                          Num.Trace(day1 + mon1 + year1) +
                          "   (все цифры подряд: " + string.Join("+", bd.Where(x => x != 0)) +
                          " = " + Num.Trace(bd.Sum()) + ")");
            c1.AppendLine("Год рождения:   " + birth.Year + " — универсальный " + Universal(birth.Year) +
                          ", личный " + key + " + " + Universal(birth.Year) + " = " +
                          Num.Trace(key + Universal(birth.Year), Num.NoMasters) +
                          " (= путь " + pathR + ")");
            c1.AppendLine("Личный год в возрасте a:  " + pathR + " + a, сведённое");
            c1.AppendLine();
            c1.AppendLine("Дата расчёта " + target.ToString("dd.MM.yyyy") +
                          " (в " + Y + " году исполняется " + age + ")");
            c1.AppendLine("Универсальный год:  " + Y + " → " + Num.Trace(Num.DigitSum(Y), Num.NoMasters) +
                          (Num.DigitSum(Y) > 9 ? " → У = " + u : "  У = " + u));
            c1.AppendLine("Личный год:   ЛГ = " + key + " + " + u + " = " +
                          Num.Trace(key + u, Num.NoMasters) +
                          ";  все цифры " + DigitsNoZero(birth, Y) + " = " + Num.Trace(allDigits, Num.NoMasters) +
                          ";  по частям " + dayR + " + " + monR + " + " + u + " = " +
                          Num.Trace(dayR + monR + u, Num.NoMasters) +
                          (yearSeal > 0 ? "  печать " + yearSeal : ""));
            // Shows a second route to the personal year, pathR + age; the "matches" remark is
            // added only when both routes agree.
            c1.AppendLine("Проверка по возрасту:  " + pathR + " + " + age + " = " +
                          Num.Trace(pathR + age, Num.NoMasters) +
                          (Num.ReduceSimple(pathR + age) == py ? " — совпадает с личным годом" : ""));
            c1.AppendLine("Личный месяц (" + Months[target.Month] + "):  " + py + " + " +
                          target.Month + " = " + Num.Trace(py + target.Month, Num.NoMasters) +
                          (monSeal > 0 ? "  печать " + monSeal : ""));
            // Days from 10 upward are shown as their digits in brackets, "(2 + 7)", matching the
            // digit sum used for the personal day.
            string dayWord = target.Day >= 10
                ? "(" + string.Join(" + ", target.Day.ToString().Select(ch => ch.ToString())) + ")"
                : target.Day.ToString();
            c1.AppendLine("Личный день " + target.Day + "-го:  " + pm + " + " + dayWord + " = " +
                          Num.Trace(pm + Num.DigitSum(target.Day), Num.NoMasters));
            // The circle runs nine years, so it closes at eraStart + 8.
            c1.Append("Место в круге: год " + py + " из девяти; текущий круг открылся в " +
                      eraStart + " году (личный год 1), закроется в " + (eraStart + 8) + ".");
            r.Calc("Расчёт", c1.ToString());

            // --- личный год ---------------------------------------------------------
            r.Head("Личный год " + py + (yearSeal > 0 ? " с печатью " + yearSeal : ""), "девять личных лет и мир вокруг");
            Need(r, book.Entry("Девять личных лет", "Личный год " + py), "Личный год " + py, Tone.Gold);
            // Only one seal note is added, matching the single master number that SealOf returned.
            if (yearSeal == 11)
                r.Note("Сумма прошла через 11: год читается как год " + py +
                       ", но с возвышенным, нервным и вдохновенным оттенком 11.");
            else if (yearSeal == 22)
                r.Note("Сумма прошла через 22: год читается как год " + py +
                       ", но с размахом строителя 22.");
            else if (yearSeal == 33)
                r.Note("Сумма прошла через 33: такая печать редка и придаёт году " + py +
                       " черты жертвенного служения.");
            // From September on, the next year's personal year is computed and announced ahead of
            // time.
            if (target.Month >= 9)
                r.Note("С сентября в человеке уже слышен будущий год: " + (Y + 1) +
                       " — личный год " + PersonalYear(birth, Y + 1) + ". Осень — сени следующего числа.");
            if (py == 9)
                r.Note("Годы на стыке: решения, принятые в ноябре и декабре девятого года, " +
                       "лучше исполнять в январе первого.");

            // --- личный год и универсальный год -------------------------------------
            Need(r, book.Entry("Универсальный год", "Мир в год " + u), "Мир в год " + u, Tone.Emerald);
            // The combined entry is looked up by the universal-year key and the personal-year key
            // together; a missing pair becomes an error note through Need.
            Need(r, book.Entry("Личный год × универсальный год", "Мир в год " + u, "Личный год " + py),
                 "Личный год " + py + " × мир в год " + u, Tone.Emerald,
                 "Личный год " + py + " в мире года " + u);
            if (py == u)
                r.Note("Личный год совпадает с универсальным: человек и время звучат в унисон.");

            // --- личный год × двенадцать областей -----------------------------------
            r.Head("Двенадцать областей жизни", "личный год " + py + " по областям");
            // One card per area, all twelve in Areas order, each keyed by area and personal year.
            foreach (string area in Areas)
                Need(r, book.Entry("Личный год × двенадцать областей", area, "Личный год " + py),
                     "Личный год " + py + " / " + area, Tone.Gold);

            // --- личный месяц и личный день -----------------------------------------
            r.Head("Месяц и день", Months[target.Month] + " " + Y +
                   ": личный месяц " + pm + ", день " + target.Day + ": личный день " + pd);
            Need(r, book.Entry("Личный год × личный месяц", "Месяц " + pm, "Личный год " + py),
                 "Личный год " + py + " / месяц " + pm, Tone.Gold,
                 "Месяц " + pm + " в году " + py + (monSeal > 0 ? " (печать " + monSeal + ")" : ""));

            // Nine years, from two before the target year to six after, with the target year at
            // index 2, which is the 2 passed to the figure.
            int[] wYears = new int[9], wNums = new int[9];
            for (int k = 0; k < 9; k++)
            {
                wYears[k] = Y - 2 + k;
                wNums[k] = PersonalYear(birth, Y - 2 + k);
            }
            // Index 0 stays empty so that each month number indexes its own personal month.
            int[] wMonths = new int[13];
            for (int m = 1; m <= 12; m++)
                wMonths[m] = Num.ReduceSimple(py + m);
            // Only the target month's days get personal-day values, sized to that month in year Y,
            // with slot 0 unused.
            int daysInMonth = DateTime.DaysInMonth(Y, target.Month);
            int[] wDays = new int[daysInMonth + 1];
            for (int dd = 1; dd <= daysInMonth; dd++)
                wDays[dd] = Num.ReduceSimple(pm + Num.DigitSum(dd));
            r.Visual("Рисунок 2. Колесо в колесе", () => Controls.Schemes.CyWheelInWheel(wYears, wNums, 2, wMonths, target.Month, wDays, target.Day));

            // pd is a single digit from ReduceSimple, so it falls within DayUse's 1–9 phrases.
            r.Card("Личный день " + pd, "Личный день " + pd + " подходит, чтобы " + DayUse[pd] + ".", Tone.Rose);
            string howTo = book.Section("Личный месяц и личный день");
            // A missing section is reported as an error note instead of an empty card.
            if (howTo == null)
                r.Note("ОШИБКА: в трактате не найден раздел «Личный месяц и личный день».");
            else
                r.Card("Как читать месяц и день", howTo, Tone.Rose);

            // --- сущностное число года ----------------------------------------------
            if (name.Length > 0)
            {
                // The letters are computed a second time here because the section lists each
                // word's chosen letter, not only the reduced sum that es holds.
                var letters = EssenceLetters(name, age);
                if (letters.Count > 0)
                {
                    r.Head("Сущностное число " + Y + " года", "буквы имени, проходящие по жизни");
                    var ec = new StringBuilder();
                    ec.AppendLine(Y + " год — " + (age + 1) + "-й год от рождения (возраст " + age + "):");
                    // Word labels are padded to the longest word plus room for the colon, so the
                    // letter column lines up.
                    int wordWidth = letters.Max(x => x.Item1.Length) + 2;
                    foreach (var t in letters)
                        ec.AppendLine("  " + (Cap(t.Item1) + ":").PadRight(wordWidth + 1) +
                                      "буква " + t.Item2 + " (" + t.Item3 + ")");
                    int sum = letters.Sum(x => x.Item3);
                    ec.Append("  сумма " + string.Join(" + ", letters.Select(x => x.Item3)) + " = " +
                              Num.Trace(sum, Num.NoMasters) + " — сущность " + es);
                    r.Calc(null, ec.ToString());
                    // When essence and personal year are equal, the note replaces the extra
                    // essence card.
                    if (es == py)
                        r.Note("Сущность совпадает с личным годом: год бывает особенно цельным и памятным.");
                    else
                        Need(r, book.Entry("Девять личных лет", "Личный год " + es),
                             "Личный год " + es + " (сущность)", Tone.Emerald,
                             "Сущность " + es + ": что созревает в душе");
                }
            }

            // --- три больших цикла --------------------------------------------------
            r.Head("Три больших цикла", "юность, зрелость, жатва");
            // возрасты, на которые приходится личный год 1
            int shift = ((1 - pathR) % 9 + 9) % 9;
            var circle = new List<string>();
            // The list stops at 63 and ends with an ellipsis in the text.
            for (int x = shift; x <= 63; x += 9) circle.Add(x.ToString());
            var c = new StringBuilder();
            c.AppendLine("Большие циклы (путь " + Num.Master(path) +
                         (path != pathR ? ", для границ " + pathR : "") +
                         " → личный год 1 в возрасте " + string.Join(", ", circle) + "…):");
            // FirstCycleEnd holds the age of personal year 1 nearest to 27; for path 5 the
            // candidates 23 and 32 give 23, and for path 6 they give 31.
            c.AppendLine("  ближайший к 27 годам личный год 1 — в " + end1 + " лет, " + (birth.Year + end1) + " год");
            var labels = new[] { "", "месяц " + Num.Trace(birth.Month, Num.Masters),
                                 "день " + Num.Trace(birth.Day, Num.Masters),
                                 "год " + birth.Year + " → " + Num.Trace(Num.DigitSum(birth.Year), Num.Masters) };
            var spans = new[] { "",
                                birth.Year + " — " + (birth.Year + end1) + "   возраст 0–" + end1,
                                (birth.Year + end1) + " — " + (birth.Year + end2) + "   возраст " + end1 + "–" + end2,
                                "с " + (birth.Year + end2) + "        с " + end2 + " лет" };
            // Column width comes from the longest label plus 4, so all three span descriptions
            // start in the same column.
            int width = labels.Max(x => x.Length) + 4;
            for (int i = 1; i <= 3; i++)
                c.AppendLine("  " + i + "-й цикл  " + ("(" + labels[i] + "):").PadRight(width) + spans[i]);
            c.Append("Сейчас (" + Y + "): " + Num.Ordinal[cycle].ToLowerInvariant() + " цикл, число " +
                     Num.Master(cycleNum[cycle]) + ".");
            r.Calc(null, c.ToString());

            r.Visual("Рисунок 3. Три больших цикла", () => Controls.Schemes.CyThreeCycles(cycleNum, end1, end2, pathR, age, cycle));
            // The three keys never collide, because end1 is at least 23 and end2 is end1 + 27.
            var marks = new Dictionary<int, string> {
                { birth.Year, "рождение" },
                { birth.Year + end1, "2-й цикл" },
                { birth.Year + end2, "3-й цикл" }
            };
            r.Visual("Рисунок 4. Жизнь по девятилетиям", () => Controls.Schemes.CyLifeTape(birth.Year, pathR, age, Y, cycleNum, end1, end2, marks));
            var eras = new List<Tuple<string, int, string, bool>>();
            // The first two milestones are fixed, the birth year and the two cycle changes, and
            // are never marked as current.
            eras.Add(Tuple.Create(birth.Year.ToString(), pathR, "рождение", false));
            eras.Add(Tuple.Create((birth.Year + end1) + " · " + (birth.Year + end2), 1, "2-й и 3-й циклы", false));
            for (int k = 1; k <= 9; k++) {
                // Lists each year of the present nine-year circle with its personal-year number k;
                // years before birth are skipped, so the first circle can be shorter.
                int y = eraStart + k - 1, ageThen = y - birth.Year;
                if (ageThen >= 0) eras.Add(y == Y ? Tuple.Create(y.ToString(), k, "сейчас · " + ageThen + " " + AgeWord(ageThen), true)
                                               : Tuple.Create(y.ToString(), k, ageThen + " " + AgeWord(ageThen), false));
            }
            string born = birth.ToString("dd.MM.yyyy");
            r.Visual("Рисунок 5. Вехи по числам года", () => Controls.Schemes.CyMilestoneWheel(pathR, born, py, eras));

            // Only a target year within one year of a cycle change triggers the junction note, so
            // at most two notes appear.
            int[] boundaries = { birth.Year + end1, birth.Year + end2 };
            foreach (int b in boundaries)
                if (Math.Abs(Y - b) <= 1)
                    r.Note("Большой цикл на стыке: смена цикла в " + b + " году. " +
                           "Её чувствуют за год-два до срока и доживают год-два после.");

            // All three cycles get a card, and the current one uses the Rose tone and the "now"
            // suffix in its title.
            for (int i = 1; i <= 3; i++)
            {
                Need(r, book.Entry("Три больших цикла ×", "Число " + cycleNum[i], Num.Ordinal[i] + " цикл"),
                     Num.Ordinal[i] + " цикл / число " + cycleNum[i],
                     i == cycle ? Tone.Rose : Tone.Gold,
                     Num.Ordinal[i] + " цикл, " + Num.Master(cycleNum[i]) + (i == cycle ? " — сейчас" : ""));
            }
            return r;
        }

        // Если разбора нет в таблице — сразу видно где именно пробелы.
        private static void Need(Reading r, BookEntry e, string what,
                                 Tone tone = Tone.Gold, string title = null)
        {
            // The missing interpretation is named in the note so the gap in the book is visible;
            // no card is added then.
            if (e == null) { r.Note("ОШИБКА: в своде не найдено толкование «" + what + "»."); return; }
            r.Card(e, tone, title);
        }

        private string YearTitle(int n)
        {
            // Instance method because it reads Book; it returns the title part of the
            // personal-year entry key.
            BookEntry e = Book.Entry("Девять личных лет", "Личный год " + n);
            if (e == null) return null;
            int dash = e.Key.IndexOf('—');
            // Returns the text after the first em dash, trimmed, or null when the entry or the
            // dash is absent; Tile then gets a null subtitle.
            return dash >= 0 ? e.Key.Substring(dash + 1).Trim() : null;
        }

        private static string AgeWord(int n)
        {
            // Picks the Russian plural form for years: a last digit of 1 gives "год" except for
            // 11, and 2–4 give "года" except for 12–14, so 21 → "год" and 112 → "лет".
            int m = n % 10, h = n % 100;
            if (m == 1 && h != 11) return "год";
            if (m >= 2 && m <= 4 && (h < 12 || h > 14)) return "года";
            return "лет";
        }
    }
}
