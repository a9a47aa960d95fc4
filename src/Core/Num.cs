using System;
using System.Collections.Generic;
using System.Linq;

namespace Numerograph.Core
{
    /// <summary>Сложение цифр и записи расчёта, общие для всех систем.</summary>
    public static class Num
    {
        /// <summary>Trace mode: the reduction stops at the master numbers 11, 22 and 33.</summary>
        public const bool Masters = true;
        /// <summary>Trace mode: the reduction goes on to one digit.</summary>
        public const bool NoMasters = false;

        public static readonly string[] Ordinal = { "", "Первый", "Второй", "Третий", "Четвёртый" };

        public static int DigitSum(int n)
        {
            n = Math.Abs(n);
            int s = 0;
            for (; n > 0; n /= 10) s += n % 10;
            return s;
        }

        /// <summary>Digit sums until one digit; 11, 22 and 33 stay.</summary>
        public static int Reduce(int n)
        {
            while (n > 9 && n != 11 && n != 22 && n != 33) n = DigitSum(n);
            return n;
        }

        /// <summary>Digit sums down to one digit; 0 stays 0.</summary>
        public static int ReduceSimple(int n)
        {
            while (n > 9) n = DigitSum(n);
            return n;
        }

        /// <summary>A value above 9 with its root, "11/2"; a digit as it is.</summary>
        public static string Master(int n)
        {
            return n > 9 ? n + "/" + ReduceSimple(n) : n.ToString();
        }

        /// <summary>The steps of the reduction: "29 → 11", or with NoMasters "29 → 11 → 2".</summary>
        public static string Trace(int n, bool mode = Masters)
        {
            var steps = new List<int> { n };
            while (n > 9 && !(mode == Masters && (n == 11 || n == 22 || n == 33)))
                steps.Add(n = DigitSum(n));
            return string.Join(" → ", steps);
        }

        /// <summary>The eight digits of the date written ddMMyyyy.</summary>
        public static int[] DateDigits(DateTime d)
        {
            return d.ToString("ddMMyyyy").Select(c => c - '0').ToArray();
        }

        public static string Join(int[] values, string sep)
        {
            return string.Join(sep, values);
        }

        /// <summary>The words of the text in upper case, split on white space.</summary>
        public static string[] Words(string s)
        {
            return (s ?? "").ToUpperInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The letters of those words, one space between words.</summary>
        public static string Letters(string s)
        {
            return string.Join(" ", Words(s).Select(w => new string(w.Where(char.IsLetter).ToArray())));
        }
    }
}
