/*
 * Builds a numerology reading from a profile's name and day of birth, using two letter tables that
 * map Cyrillic and Latin capitals to values 1 to 8. Count adds up letter values word by word into
 * a compound number and reduces it to a single number. The birth day is reduced the same way, and
 * Related decides whether the two numbers agree. Compute gathers tiles, figures passed as
 * delegates, calculation text and reference-book cards into a Reading, and the Latin spelling,
 * when given, is used ahead of the Cyrillic one. Word, WordsLine and Example rebuild the same sums
 * for the worked-name figure, and TitleComp looks up names of compound numbers in the book.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Numerograph.Core;
using Numerograph.Controls;

namespace Numerograph.Systems
{
    /// <summary>Халдейская нумерология: число имени и число дня рождения.</summary>
    public sealed class Chaldean : NumSystem
    {
        public override int BookNo => 2;
        public override string Name => "Халдейская";
        public override string Icon => "\uE706";
        public override Field[] Fields => new[] { Field.Name, Field.Latin, Field.Date };

        /// <summary>
        /// Both tables are built once when the type initialises. Only the capitals listed are keys,
        /// so any other character, lowercase forms included, is missing from them.
        /// </summary>
        static readonly Dictionary<char, int> Ru = BuildRu();
        static readonly Dictionary<char, int> La = BuildLa();

        /// <summary>
        /// Group index g gives value g+1, so the eight groups produce 1 to 8 and no letter is worth
        /// 9; for example 'B' in the second group gets 2 and 'F' in the last gets 8.
        /// </summary>
        static Dictionary<char, int> BuildLa()
        {
            var d = new Dictionary<char, int>();
            var groups = new[] { "AIJQY", "BKR", "CGLS", "DMT", "EHNX", "UVW", "OZ", "FP" };
            for (int g = 0; g < groups.Length; g++) foreach (char c in groups[g]) d[c] = g + 1;
            return d;
        }
        static Dictionary<char, int> BuildRu()
        {
            var d = new Dictionary<char, int>();
            var groups = new[] { "АИЙЫЯ", "БКР", "ГЛСЦЧШЩ", "ДМТ", "ЕНХЭ", "ВУЮ", "ЁЖЗО", "ПФ" };
            for (int g = 0; g < groups.Length; g++) foreach (char c in groups[g]) d[c] = g + 1;
            // Putting these signs in the table with 0 means Value returns 0 rather than -1, so
            // they still show in the letter trace.
            d['Ъ'] = 0;   // знаки без звука для суммы нейтральны
            d['Ь'] = 0;
            return d;
        }

        /// <summary>
        /// Ru is checked before La, and callers skip negative results, so a character missing from
        /// both tables is ignored.
        /// </summary>
        public static int Value(char c)
        {
            if (Ru.TryGetValue(c, out int v)) return v;
            return La.TryGetValue(c, out v) ? v : -1;   // -1 — буквы нет, 0 — молчаливый знак
        }

        public sealed class NameSum
        {
            public int Compound;                                   // до 52
            public int Single;                                     // до 9
            public string Trace;                                   // буквы и их числа
            public List<string> Words = new List<string>();        // слово → число
        }

        /// <summary>
        /// Words whose characters are all missing from the tables are dropped from both the trace
        /// and Words. A word made only of hard and soft signs is kept and adds 0, so Compound can
        /// be 0 even when letters were found.
        /// </summary>
        public static NameSum Count(string name)
        {
            var ns = new NameSum();
            var trace = new StringBuilder();
            int total = 0;
            foreach (string w in Num.Words(name))
            {
                int s = 0;
                var lets = new StringBuilder();
                var vals = new StringBuilder();
                foreach (char c in w)
                {
                    int v = Value(c);
                    if (v < 0) continue;
                    s += v;
                    lets.Append(c).Append("  ");
                    vals.Append(v).Append("  ");
                }
                // Without this, a word with no table letters would add empty trace lines and a "=
                // 0" entry.
                if (lets.Length == 0) continue;
                total += s;
                // Each entry reads like "BOB = 11 → …", since B=2, O=7, B=2 sum to 11, followed by
                // the reduced value.
                ns.Words.Add(w + " = " + s + " → " + Num.ReduceSimple(s));
                trace.AppendLine(lets.ToString().TrimEnd());
                trace.AppendLine(vals.ToString().TrimEnd() + " = " + s);
                trace.AppendLine();
            }
            ns.Compound = total;
            // Totals above 52 are folded once through Num.DigitSum, because the book section for
            // compound numbers only covers 10 to 52.
            if (ns.Compound > 52) ns.Compound = Num.DigitSum(ns.Compound);
            ns.Single = Num.ReduceSimple(ns.Compound);
            ns.Trace = trace.ToString().TrimEnd();
            return ns;
        }

        /// <summary>
        /// The check is symmetric because it orders the pair first. Equal numbers and any pair
        /// containing 5 count as related. Related(7, 2) becomes lo 2, hi 7 and returns true, while
        /// Related(1, 3) matches no pair and returns false.
        /// </summary>
        static bool Related(int a, int b)
        {
            if (a == b || a == 5 || b == 5) return true;
            int lo = Math.Min(a, b), hi = Math.Max(a, b);
            return (lo == 1 && hi == 4) || (lo == 2 && hi == 7) || (lo == 1 && hi == 2) || (lo == 3 && hi == 6)
                || (lo == 3 && hi == 9) || (lo == 6 && hi == 9) || (lo == 4 && hi == 8);
        }

        /// <summary>
        /// Indexed by a single number from 1 to 9. Entry 0 is empty, so a sum of 0 from signs alone
        /// shows no planet.
        /// </summary>
        internal static readonly string[] Planet =
        {
            "", "☉ Солнце", "☽ Луна", "♃ Юпитер", "♅ Уран", "☿ Меркурий", "♀ Венера", "♆ Нептун", "♄ Сатурн", "♂ Марс",
        };
        internal static readonly string[] PlanetShort = { "", "☉", "☽", "♃", "♅", "☿", "♀", "♆", "♄", "♂" };
        /// <summary>
        /// Indexed by DateTime.Month, which runs 1 to 12, so slot 0 is only padding.
        /// </summary>
        internal static readonly string[] MonthGen =
        {
            "", "января", "февраля", "марта", "апреля", "мая", "июня",
                "июля", "августа", "сентября", "октября", "ноября", "декабря",
        };

        /// <summary>
        /// The date is required through NeedDate. Either spelling is enough, and NeedInput is
        /// thrown when both are empty or when the chosen spelling yields a compound of 0.
        /// </summary>
        public override Reading Compute(Profile p)
        {
            var d = p.NeedDate(Field.Date);
            string latin = p.Text(Field.Latin.Key);
            string name = p.Text(Field.Name.Key);
            if (latin.Length == 0 && name.Length == 0) throw new NeedInput("Укажите имя, под которым человека знают — кириллицей или латиницей.");

            var b = Book;
            // Latin wins whenever it is non-empty, and the Cyrillic spelling then gets its own
            // section at the end.
            var primary = Count(latin.Length > 0 ? latin : name);   // имя — то, под которым человека знают
            if (primary.Compound == 0) throw new NeedInput("В имени не нашлось звучащих букв халдейской таблицы.");

            int dayN = Num.ReduceSimple(d.Day);
            int nameN = primary.Single;
            // Related is also true for equal numbers, so the labels below test unison first to
            // pick the stronger wording.
            bool unison = nameN == dayN;
            bool related = Related(nameN, dayN);

            var r = new Reading();
            string ladHead = unison ? "согласие" : related ? "в ладу" : "не в ладу";
            r.Portrait("Рисунок 2. Халдейский круг планет", () =>
                Schemes.ChdPlanetWheel(nameN, dayN,
                    "золотом — имя " + nameN + " " + Planet[nameN] + " и рождение " + dayN + " " + Planet[dayN] + " — " + ladHead));
            r.Tiles(
                new Tile("Составное", primary.Compound.ToString(), TitleComp(primary.Compound)),
                new Tile("Имя", nameN + "  " + PlanetShort[nameN], Planet[nameN]),
                new Tile("Рождение", dayN + "  " + PlanetShort[dayN], "день " + d.Day + (d.Day > 9 ? " · составное " + d.Day : "")),
                new Tile("Лад", unison ? "согласие" : related ? "лад" : "разлад",
                    unison ? "одно число" : related ? "родственные планеты" : "чужие числа"));

            // Gathers every character of both spellings, including ones missing from the tables,
            // for the letter-table figure.
            var used = new HashSet<char>();
            foreach (string w in Num.Words(name + " " + latin)) foreach (char c in w) used.Add(c);
            r.Visual("Рисунок 1. Халдейская таблица", () => Schemes.ChdLetterTable(used, nameN, dayN));

            string primaryText = latin.Length > 0 ? latin : name;
            // TitleComp returns null when the book has no entry, and then the quoted title is left
            // out. Single-digit days add no dashed note, and ChdLadder receives 0 for them.
            string ladderNote = "золотом — составное имени " + primary.Compound + (TitleComp(primary.Compound) is { } title ? " «" + title + "»" : "") +
                (d.Day >= 10 ? ";  пунктиром — день рождения " + d.Day : "");
            r.Visual("Рисунок 3. Лестница составных чисел", () =>
                Schemes.ChdLadder(primary.Compound, d.Day >= 10 ? d.Day : 0, nameN, ladderNote));
            // The Cyrillic name is passed as the alternative only when both spellings are filled
            // in.
            r.Visual("Рисунок 4. Имя по халдейскому счёту", () =>
                Example(primaryText, latin.Length > 0 && name.Length > 0 ? name : null, d, primary, nameN, dayN));

            var steps = new StringBuilder();
            steps.AppendLine(latin.Length > 0 ? latin : name);
            steps.AppendLine(primary.Trace);
            steps.AppendLine();
            steps.AppendLine("Составное:  " + primary.Compound + (primary.Words.Count > 0 ? "  (" + string.Join(" + ", primary.Words) + ")" : ""));
            steps.AppendLine("Одиночное:  " + Num.Trace(primary.Compound, Num.NoMasters) + "   " + Planet[nameN]);
            steps.AppendLine("Рождение:   день " + d.Day + " → " + Num.Trace(d.Day, Num.NoMasters) + "   " + Planet[dayN]);
            r.Calc("Расчёт", steps.ToString());

            r.Head("Имя и рождение");
            r.Card(b.Entry("Одиночные числа как число имени", "Имя " + nameN), Tone.Gold);
            r.Card(b.Entry("Одиночные числа как число рождения", "Рождение " + dayN), Tone.Gold);
            r.Card(b.Entry("Составные числа от 10 до 52", primary.Compound + " —"), Tone.Gold);
            // Only days 10 to 31 have a compound number of their own, so only they get this extra
            // card.
            if (d.Day >= 10) r.Card(b.Entry("Составные числа от 10 до 52", d.Day + " —"), Tone.Emerald, "Составное число дня " + d.Day);
            r.Card(b.Entry("Число имени и число рождения", "Имя " + nameN + " " + PlanetShort[nameN] + " · рождение " + dayN + " " + PlanetShort[dayN]), Tone.Emerald);

            // The Cyrillic name is counted again on its own. The section is skipped when it has no
            // table letters, and the rose cards appear only when its single number differs from
            // the primary one.
            if (latin.Length > 0 && name.Length > 0)
            {
                var cyr = Count(name);
                if (cyr.Compound > 0)
                {
                    r.Head("Кириллица: «" + name + "»", cyr.Single == nameN ? "звук один — число одно" : "запись дала другое число");
                    r.Tiles(new Tile("Составное", cyr.Compound.ToString(), TitleComp(cyr.Compound)),
                            new Tile("Имя", cyr.Single + "  " + PlanetShort[cyr.Single], Planet[cyr.Single]));
                    r.Calc(null, cyr.Trace + "\n\nСоставное:  " + cyr.Compound + "\nОдиночное:  " + Num.Trace(cyr.Compound, Num.NoMasters));
                    if (cyr.Single != nameN)
                    {
                        r.Card(b.Entry("Одиночные числа как число имени", "Имя " + cyr.Single), Tone.Rose);
                        r.Card(b.Entry("Число имени и число рождения", "Имя " + cyr.Single + " " + PlanetShort[cyr.Single] + " · рождение " + dayN + " " + PlanetShort[dayN]), Tone.Rose);
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Returns null when no character is in the tables. Because of that, every returned word
        /// has at least one value and one text character, which Example relies on.
        /// </summary>
        Schemes.ChdWord Word(string w)
        {
            var text = new StringBuilder();
            var vals = new List<int>();
            foreach (char c in w)
            {
                int v = Value(c);
                if (v < 0) continue;
                text.Append(c);
                vals.Add(v);
            }
            if (vals.Count == 0) return null;
            int sum = vals.Sum();
            // Sums of 10 to 52 get the book title plus the reduced number, larger sums get only
            // the arrow, and sums below 10 get the planet name. A missing title joins as empty
            // text, leaving just " → n".
            string title = sum >= 10 && sum <= 52 ? TitleComp(sum) + " → " + Num.ReduceSimple(sum)
                         : sum >= 10 ? "→ " + Num.ReduceSimple(sum) : Planet[sum];
            return new Schemes.ChdWord { Text = text.ToString(), Values = vals.ToArray(), Sum = sum, Title = title };
        }

        /// <summary>
        /// Returns "" when no word has table letters. One word gives an optional capitalised word
        /// followed by the trace of its sum. Several words give their sums joined by " + ", then
        /// "=" and the trace of the total.
        /// </summary>
        string WordsLine(IEnumerable<string> words, bool withNames)
        {
            var ws = words.Select(Word).Where(x => x != null).ToList();
            if (ws.Count == 0) return "";
            int total = ws.Sum(x => x.Sum);
            string parts = string.Join(" + ", ws.Select(x => withNames ? Schemes.PynCap(x.Text) + " " + x.Sum : x.Sum.ToString()));
            return ws.Count == 1 ? (withNames ? Schemes.PynCap(ws[0].Text) + " " : "") + Num.Trace(total, Num.NoMasters) + " " + PlanetShort[Num.ReduceSimple(total)]
                                 : parts + " = " + Num.Trace(total, Num.NoMasters) + " " + PlanetShort[Num.ReduceSimple(total)];
        }

        /// Схема расчёта имени по халдейскому счёту
        FrameworkElement Example(string text, string other, DateTime d, NameSum primary, int nameN, int dayN)
        {
            // handSum can differ from primary.Compound when Count folded a total above 52, and the
            // arrow then shows the folded value. For a compound of 47 the digits are written out
            // as "4 + 7 = 11", and Num.DigitSum repeats while the result is above 9.
            string[] origWords = Num.Words(text);
            var words = origWords.Select(Word).Where(x => x != null).ToList();
            int handSum = words.Sum(x => x.Sum);
            int comp0 = primary.Compound;
            string compSum = words.Count > 1
                ? string.Join(" + ", words.Select(x => x.Sum)) + " = " + handSum
                : handSum.ToString();
            if (handSum != comp0) compSum += " → " + comp0;
            if (comp0 > 9)
            {
                int[] digs = comp0.ToString().Select(ch => ch - '0').ToArray();
                int digitSum = digs.Sum();
                compSum += " → " + string.Join(" + ", digs) + " = " + digitSum;
                while (digitSum > 9) { digitSum = Num.DigitSum(digitSum); compSum += " → " + digitSum; }
            }

            string compNote = TitleComp(comp0) is { } ct ? comp0 + " — «" + ct + "»" : "";
            string nameNote = nameN + " — " + Planet[nameN];
            string birthNote = "рождение " + d.Day + " " + MonthGen[d.Month];
            // ChdLadderName can return null, and only its first space-separated word is used.
            string dayWord = Schemes.ChdLadderName(d.Day) is { } dw ? d.Day + " " + dw.Split(' ')[0] + " → " + dayN + " " + PlanetShort[dayN]
                                                                      : d.Day + " → " + Planet[dayN];

            // Подпись: первая буква имени и последнее слово
            string dotWord = null, dotCalc = null, dot = "";
            bool dotRelated = false;
            // The signature needs at least two words. It adds the first letter's value to the last
            // word's sum, and both exist because Word never returns an empty entry.
            if (words.Count >= 2)
            {
                var last = words[words.Count - 1];
                int firstValue = words[0].Values[0];
                int dotSum = firstValue + last.Sum;
                int dotSingle = Num.ReduceSimple(dotSum);
                dotWord = "подпись «" + words[0].Text[0] + ". " + Schemes.PynCap(last.Text) + "»";
                dotCalc = firstValue + " + " + last.Sum + " = " + Num.Trace(dotSum, Num.NoMasters) + " " + PlanetShort[dotSingle];
                dotRelated = Related(dotSingle, dayN);
                dot = ";  подпись " + dotSingle + " " + PlanetShort[dotSingle] + " и рождение " + dayN + " " + PlanetShort[dayN] + " — " + LadWord(dotSingle, dayN);
            }

            string ladWord = "имя " + nameN + " " + PlanetShort[nameN] + " и рождение " + dayN + " " + PlanetShort[dayN]
                           + " — " + LadWord(nameN, dayN) + dot;

            string altLine = "";
            // With three or more words, the first and last words are shown with names, then the
            // whole name as bare sums. One or two words are shown with names only.
            if (!string.IsNullOrEmpty(other))
            {
                string[] o = Num.Words(other);
                if (o.Length >= 3) altLine = "по-русски: " + WordsLine(new[] { o[0], o[o.Length - 1] }, true) +
                    ";  с отчеством: " + WordsLine(o, false);
                else if (o.Length > 0) altLine = "по-русски: " + WordsLine(o, true);
            }

            return Schemes.ChdExample(
                string.Join(" ", origWords) + " ПО ХАЛДЕЙСКОМУ СЧЁТУ",
                words, compSum, compNote, nameNote, birthNote, dayWord, dotWord, dotCalc, dotRelated, ladWord, altLine);
        }

        /// <summary>
        /// Checks equality before Related, for the same reason as the labels in Compute.
        /// </summary>
        static string LadWord(int a, int b) => a == b ? "в согласии" : (Related(a, b) ? "в ладу" : "не в ладу");

        /// <summary>Название составного числа по справочнику; null, если его нет</summary>
        string TitleComp(int n)
        {
            // The book key is expected to look like "n — title", and the text after the first dash
            // is returned trimmed. For a key "11 — X" the result is "X", and a key without a dash
            // is returned whole.
            var e = Book.Entry("Составные числа от 10 до 52", n + " —");
            if (e == null) return null;
            int p = e.Key.IndexOf('—');
            return p < 0 ? e.Key : e.Key.Substring(p + 1).Trim();
        }
    }
}
