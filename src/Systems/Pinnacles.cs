/*
 * Computes a numerology reading of four life periods from a birth date and a target date. It
 * builds pinnacle numbers, challenge numbers and period age ranges from the date, and finds which
 * period the target date falls in. It then fills one Reading with summary tiles, a step-by-step
 * calculation text, tables, diagrams and notes. Last come the interpretation cards looked up in
 * the book. Need turns each missing book entry into an error note instead of a card, so a gap in
 * the book never stops the reading.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using Numerograph.Core;
using Numerograph.Controls;

namespace Numerograph.Systems
{
    /// <summary>Пиннаклы и вызовы. По дате рождения: числа четырёх периодов жизни (вершины) и
    /// постоянные препятствия (камни). Два вектора свода: «Двенадцать вершин» (какое число вершины) и
    /// «Девять вызовов» (какое испытание даёт камень).</summary>
    public sealed class Pinnacles : NumSystem
    {
        public override int BookNo => 5;
        public override string Name => "Пиннаклы и вызовы";
        public override string Icon => "\uE7C1";
        /// <summary>
        /// Compute reads both fields: Date is the birth date and Target is the date the reading is
        /// made for.
        /// </summary>
        public override Field[] Fields => new[] { Field.Date, Field.Target };

        /// <summary>
        /// Index 0 is left empty so these arrays are indexed directly by period number 1–4 or month
        /// number 1–12.
        /// </summary>
        static readonly string[] Roman = { "", "I", "II", "III", "IV" };
        static readonly string[] Stages = { "", "юность", "середина жизни", "зрелость", "старость" };
        static readonly string[] MonthGen = { "", "января", "февраля", "марта", "апреля", "мая", "июня", "июля",
            "августа", "сентября", "октября", "ноября", "декабря" };

        /// <summary>
        /// Builds the book key for challenge i; only the third challenge gets the "main challenge"
        /// suffix, matching its special role in the calculation.
        /// </summary>
        static string ChallengeKey(int i) => Num.Ordinal[i] + (i == 3 ? ", главный вызов" : " вызов");
        static bool IsMaster(int n) => n == 11 || n == 22 || n == 33;

        public override Reading Compute(Profile p)
        {
            var b = Book;
            DateTime d = p.NeedDate(Field.Date), t = p.TargetDate();
            // Rejecting a target before birth keeps the computed age at zero or above, which the
            // period search and age scale rely on.
            if (t < d) throw new NeedInput($"Дата расчёта раньше даты рождения. Укажите в поле «{Field.Target.Label}» дату после рождения.");

            // The m, dd and g values feed the pinnacles, while the simple reductions mR, dR and gR
            // feed the challenges; pathR sets the timing.
            int m = Num.Reduce(d.Month), dd = Num.Reduce(d.Day), g = Num.Reduce(Num.DigitSum(d.Year));
            int mR = Num.ReduceSimple(d.Month), dR = Num.ReduceSimple(d.Day), gR = Num.ReduceSimple(Num.DigitSum(d.Year));
            int path = PersonalCycles.Path(d), pathR = Num.ReduceSimple(path);

            // Числа периодов (без сведения мастер-чисел 11/22/33) и вызовы.
            var pin = new int[5]; var ch = new int[5]; var srcP = new int[5];
            // The arrays have length 5 so that periods use indices 1–4, and index 0 stays unused.
            // srcP keeps each unreduced sum so the calculation text can show it.
            srcP[1] = m + dd; srcP[2] = dd + g;
            pin[1] = Num.Reduce(srcP[1]); pin[2] = Num.Reduce(srcP[2]);
            srcP[3] = pin[1] + pin[2]; pin[3] = Num.Reduce(srcP[3]);
            srcP[4] = m + g; pin[4] = Num.Reduce(srcP[4]);
            // Each challenge is an absolute difference, so it never goes below 0. For example,
            // with mR=8, dR=6 and gR=1, the challenges are 2, 5, |2−5|=3 and 7.
            ch[1] = Math.Abs(mR - dR); ch[2] = Math.Abs(dR - gR);
            ch[3] = Math.Abs(ch[1] - ch[2]); ch[4] = Math.Abs(mR - gR);

            // Сроки: I = 36 − путь; дальше каждый период 9 лет; IV — до конца жизни.
            var from = new int[5]; var to = new int[5];
            // With pathR=5, the periods are 0–31, 31–40, 40–49 and from 49 on.
            from[1] = 0; to[1] = 36 - pathR;
            for (int i = 2; i <= 4; i++) { from[i] = to[i - 1]; to[i] = from[i] + 9; }
            // The computed end of period IV is replaced, which marks it as open-ended; the display
            // code checks i<4 rather than reading this value.
            to[4] = int.MaxValue;

            // Counts full years only: one is subtracted when the target's month and day come
            // before the birthday. For example, with birth 15.08.1990 and target 10.03.2025, 35−1
            // gives 34.
            int age = t.Year - d.Year - (t.Month < d.Month || (t.Month == d.Month && t.Day < d.Day) ? 1 : 0);
            // Moves forward while the age has reached a period's end. With ends 31 and 40 and age
            // 34, the search stops at period II. It is capped at IV.
            int cur = 1; while (cur < 4 && age >= to[cur]) cur++;
            // This is the personal year for the target's calendar year, shown in the "now" tile
            // and in the heading.
            int py = PersonalCycles.PersonalYear(d, t.Year);

            var r = new Reading();
            r.Tiles(
                new Tile("Путь", Num.Master(path), path != pathR ? $"для сроков {pathR}" : $"первая вершина до {to[1]} лет"),
                new Tile("I пиннакл", Num.Master(pin[1]), $"вызов {ch[1]} · 0–{to[1]}"),
                new Tile("II пиннакл", Num.Master(pin[2]), $"вызов {ch[2]} · {from[2]}–{to[2]}"),
                new Tile("III пиннакл", Num.Master(pin[3]), $"главный вызов {ch[3]} · {from[3]}–{to[3]}"),
                new Tile("IV пиннакл", Num.Master(pin[4]), $"вызов {ch[4]} · с {from[4]}"),
                new Tile("Сейчас", Roman[cur] + " период", $"возраст {age}, пиннакл {Num.Master(pin[cur])}, вызов {ch[cur]}, личный год {py}"));

            // Развёрнутый расчёт.
            var w = new StringBuilder();
            // The reduction used for challenges is added in brackets only when it differs from the
            // one used for pinnacles.
            w.AppendLine($"Месяц  М = {Num.Trace(d.Month, Num.Masters)}" + (m != mR ? $" (для вызовов {mR})" : ""));
            w.AppendLine($"День   Д = {Num.Trace(d.Day, Num.Masters)}" + (dd != dR ? $" (для вызовов {dR})" : ""));
            w.AppendLine($"Год    Г = {d.Year} → {Num.Trace(Num.DigitSum(d.Year), Num.Masters)}" + (g != gR ? $" (для вызовов {gR})" : ""));
            w.AppendLine($"Путь     = {m} + {dd} + {g} = {Num.Trace(m + dd + g)}" + (path != pathR ? $"   (для сроков {pathR})" : ""));
            w.AppendLine("Пиннаклы:");
            var pinOp = new[] { "", "М + Д ", "Д + Г ", "I + II", "М + Г " };
            var pinNum = new[] { null, new[] { m, dd }, new[] { dd, g }, new[] { pin[1], pin[2] }, new[] { m, g } };
            for (int i = 1; i <= 4; i++)
            {
                string line = $"  {Roman[i].PadRight(4)}= {pinOp[i]} = {pinNum[i][0]} + {pinNum[i][1]} = {Num.Trace(srcP[i])}";
                // Pads the line to a fixed column so the master-number remark lines up across
                // rows.
                if (IsMaster(pin[i])) line = line.PadRight(36) + "(мастер-число, не сводится)";
                w.AppendLine(line);
            }
            w.AppendLine("Вызовы:");
            var chNum = new[] { null, new[] { mR, dR }, new[] { dR, gR }, new[] { ch[1], ch[2] }, new[] { mR, gR } };
            for (int i = 1; i <= 4; i++)
            {
                string line = $"  {i} = |{chNum[i][0]} − {chNum[i][1]}| = {ch[i]}";
                if (i == 3) line = line.PadRight(22) + "(главный)";
                w.AppendLine(line);
            }
            w.AppendLine($"Сроки (путь {pathR}):");
            w.AppendLine($"  I    от рождения до 36 − {pathR} = {to[1]}" + " лет".PadRight(8) + $"   {d:dd.MM.yyyy} — {d.AddYears(to[1]):dd.MM.yyyy}");
            for (int i = 2; i <= 3; i++)
                w.AppendLine($"  {Roman[i].PadRight(5)}{from[i]}–{to[i]}".PadRight(40) + $"{d.Year + from[i]} — {d.Year + to[i]}");
            w.AppendLine($"  IV   {("с " + from[4] + " лет").PadRight(33)}с {d.Year + from[4]}");
            // Lists the transitions at the ends of periods I–III: the personal year in the year of
            // the change and in the year after it.
            w.AppendLine("Перевалы и личные годы (ключ " + dR + " + " + mR + " = " + PersonalCycles.BirthKey(d) + "):");
            for (int i = 1; i <= 3; i++)
            {
                int yr = d.Year + to[i];
                w.Append($"  {yr}: {dR} + {mR} + {PersonalCycles.Universal(yr)} → личный год {PersonalCycles.PersonalYear(d, yr)};  {yr + 1} → личный год {PersonalCycles.PersonalYear(d, yr + 1)}");
                // No line break follows the last transition, so the calculation text does not end
                // with an empty line.
                if (i < 3) w.AppendLine();
            }
            r.Calc("Расчёт", w.ToString());

            // Четыре периода жизни — итоговая таблица вершин.
            var rows = new List<string[]>();
            for (int i = 1; i <= 4; i++)
            {
                // endY is used only for periods I–III, because IV has no end year.
                int endY = d.Year + to[i];
                rows.Add(new[]
                {
                    (i == cur ? "◂ " : "") + Roman[i] + " — " + Stages[i],
                    i < 4 ? from[i] + "–" + to[i] : "с " + from[i],
                    i < 4 ? d.Year + from[i] + "–" + endY : "с " + (d.Year + from[i]),
                    Num.Master(pin[i]),
                    ch[i] + (i == 3 ? " (главный)" : ""),
                    i < 4 ? endY + ": личный год " + PersonalCycles.PersonalYear(d, endY) + ", " + (endY + 1) + ": " + PersonalCycles.PersonalYear(d, endY + 1) : "—"
                });
            }
            r.Visual("Четыре периода жизни", () => Vis.Table(
                new[] { "Период", "Возраст", "Годы", "Пиннакл", "Вызов", "Перевал" }, rows));

            // Схема ромба пиннаклов и вызовов.
            var pinDraw = new[] { pin[1], pin[2], pin[3], pin[4] };
            var chDraw = new[] { ch[1], ch[2], ch[3], ch[4] };
            var dateSub = $"{d.Day} {MonthGen[d.Month]} {d.Year}: месяц {Num.Trace(d.Month, Num.Masters)}, день {Num.Trace(d.Day, Num.Masters)}, год {d.Year} → {Num.Trace(Num.DigitSum(d.Year), Num.Masters)}";
            r.Portrait("Ромб пиннаклов", () => Schemes.PinDiamondPerson($"Ромб даты {d:dd.MM.yyyy}", dateSub, m, dd, g, pinDraw, chDraw, cur));
            r.Visual("Рисунок 1. Ромб пиннаклов и вызовов", () => Schemes.PinDiamondScheme(cur));
            r.Visual("Рисунок 2. Сроки пиннаклов по числу пути", () => Schemes.PinTiming(pathR, age));
            r.Visual("Рисунок 3. Колесо вызовов", () => Schemes.PinWheel(chDraw));

            // Лестница периодов жизни с перевалами.
            // Перевалы по блоку «Вершины и личные годы»: за год до срока и через год после.
            int[] fromDraw = { from[1], from[2], from[3], from[4] }, toDraw = { to[1], to[2], to[3], to[4] };
            // Personal years in the three years when a period changes, for the transition marks on
            // the timeline.
            int[] passPy = { PersonalCycles.PersonalYear(d, d.Year + to[1]), PersonalCycles.PersonalYear(d, d.Year + to[2]), PersonalCycles.PersonalYear(d, d.Year + to[3]) };
            // lastBirthday is the most recent birthday on or before t, because age counts full years.
            DateTime lastBirthday = d.AddYears(age);
            // Adds the part of the year since the last birthday to the age. It is clamped to
            // 0–0.99 so the marker never reaches the next whole age.
            double ageNow = age + Math.Max(0, Math.Min(0.99, (t - lastBirthday).TotalDays / 365.25));
            r.Visual("Рисунок 5. Четыре периода на шкале возраста", () => Schemes.PinTimeline(
                $"Четыре вершины: {d:dd.MM.yyyy}", d.Year, pathR, pinDraw, chDraw, fromDraw, toDraw, cur, ageNow, t.Year, passPy));

            for (int i = 1; i <= 4; i++)
                if (pin[i] == path) r.Note($"Пиннакл {Roman[i]} равен числу пути: в этот период человек живёт в полную силу своей природы, и достоинства и недостатки числа достигают предела.");
            // Skip(1) drops the unused index 0, and Distinct reports each repeated value only
            // once, with its count.
            foreach (int v in pin.Skip(1).Distinct())
            {
                int count = pin.Skip(1).Count(x => x == v);
                if (count > 1) r.Note($"Пиннакл {Num.Master(v)} повторяется {count} раза: тема углубляется, во второй раз человек проходит тот же урок уже зрелым.");
            }
            foreach (int v in ch.Skip(1).Distinct())
            {
                int count = ch.Skip(1).Count(x => x == v);
                if (count > 1) r.Note($"Вызов {v} повторяется {count} раза: один и тот же камень, который надо поднять и положить в основание, а не обходить.");
            }
            for (int i = 1; i <= 4; i++)
                if (pin[i] == ch[i]) r.Note($"В {Roman[i]} периоде пиннакл и вызов совпадают ({ch[i]}): дар и испытание сливаются.");
            if (IsMaster(m) || IsMaster(dd) || IsMaster(g))
                r.Note("В дате есть мастер-часть: в периодах, где она участвует, мастерскую струну стоит слушать внимательнее.");
            // Raised only before period IV, when at most one year is left until the current period
            // ends.
            if (cur < 4 && to[cur] - age <= 1)
                r.Note($"Перевал близко: смена вершины в {to[cur]} лет ({d.Year + to[cur]}). Её ощущают за год до срока и завершают через год после.");

            r.Head($"Сейчас: {Roman[cur]} период", $"возраст {age} на {t:dd.MM.yyyy}, личный год {py}");
            // The current period's pinnacle, challenge and their pairing come first, each in its
            // own colour.
            Need(r, b.Entry("Двенадцать вершин", $"Пиннакл {pin[cur]}"), $"Пиннакл {pin[cur]}", tone: Tone.Gold);
            Need(r, b.Entry("Девять вызовов", $"Вызов {ch[cur]}"), $"Вызов {ch[cur]}", tone: Tone.Rose);
            Need(r, b.Entry("Пиннакл и вызов", $"Вызов {ch[cur]}", $"Пиннакл {pin[cur]}"), $"Пиннакл {pin[cur]} / вызов {ch[cur]}", tone: Tone.Emerald, title: $"Пиннакл {Num.Master(pin[cur])} и вызов {ch[cur]}");
            for (int i = 1; i <= 4; i++)
            {
                string period = i < 4 ? $"{d.Year + from[i]}–{d.Year + to[i]}" : "с " + (d.Year + from[i]);
                r.Head($"{Roman[i]} период, {period}: пиннакл {Num.Master(pin[i])}, вызов {ch[i]}",
                    Stages[i] + (i < 4 ? $", возраст {from[i]}–{to[i]}" : $", с {from[i]} лет") + (i == cur ? " · сейчас" : ""));
                // Each period gets three cards: its pinnacle, its challenge (keyed by position),
                // and the pinnacle–challenge pair.
                Need(r, b.Entry("Пиннакл в каждой", $"Вершина {pin[i]}", $"{Num.Ordinal[i]} пиннакл"), $"{Num.Ordinal[i]} пиннакл / вершина {pin[i]}", tone: Tone.Gold, title: $"{Num.Ordinal[i]} пиннакл ({Stages[i]}): вершина {Num.Master(pin[i])}");
                Need(r, b.Entry("Вызовы 0", ChallengeKey(i), $"Вызов {ch[i]}"), $"Вызов {ch[i]} / {ChallengeKey(i)}", tone: Tone.Rose, title: $"{ChallengeKey(i)} {ch[i]}");
                Need(r, b.Entry("Пиннакл и вызов", $"Вызов {ch[i]}", $"Пиннакл {pin[i]}"), $"Пиннакл {pin[i]} / вызов {ch[i]}", tone: Tone.Emerald, title: $"Пара: пиннакл {Num.Master(pin[i])} и вызов {ch[i]}");
            }
            r.Head("Числа вершин и камней", "трактовки двенадцати вершин и девяти вызовов");
            // Values equal to the current pinnacle or challenge are skipped, because their general
            // cards were already added above.
            foreach (int v in pin.Skip(1).Distinct())
                if (v != pin[cur]) Need(r, b.Entry("Двенадцать вершин", $"Пиннакл {v}"), $"Пиннакл {v}", tone: Tone.Gold);
            foreach (int v in ch.Skip(1).Distinct())
                if (v != ch[cur]) Need(r, b.Entry("Девять вызовов", $"Вызов {v}"), $"Вызов {v}", tone: Tone.Rose);

            // Таблица личных годов и перевалов лежит в своде отдельным блоком.
            string table = b.Section("Вершины и личные годы");
            // A missing section gives an error note instead of a card, so the rest of the reading
            // is still returned.
            if (table == null) r.Note("ОШИБКА: в трактате не найден раздел «Вершины и личные годы».");
            else r.Card("Вершины и личные годы", table, Tone.Emerald);
            return r;
        }

        /// <summary>
        /// Adds a card for a book entry, or an error note naming the entry that was looked for when
        /// the lookup returned null. title overrides the card's heading when given.
        /// </summary>
        static void Need(Reading r, BookEntry e, string what, Tone tone = Tone.Gold, string title = null)
        {
            if (e == null) r.Note($"ОШИБКА: в своде не найдено толкование «{what}».");
            else r.Card(e, tone, title);
        }
    }
}
