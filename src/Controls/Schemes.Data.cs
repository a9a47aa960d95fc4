using System;
using System.Collections.Generic;

namespace Numerograph.Controls
{
    public static partial class Schemes
    {
        // Plain data that the Systems fill outside any figure's lambda: no WPF types here.

        /// <summary>A row of the name figure: the words as (letter, value, vowel) and their sums.</summary>
        public class PynNameRow
        {
            public string Label;
            public List<List<Tuple<char, int, bool>>> Words = new List<List<Tuple<char, int, bool>>>();
            public string Summary;
        }

        /// <summary>A spelling of the name in the karmic letter figure, with the sum of each word.</summary>
        public class KrmNameSection
        {
            public string Label;
            public List<List<Tuple<char, int, bool>>> Words = new List<List<Tuple<char, int, bool>>>();
            public List<int> Sums = new List<int>();
            public string Line1, Line2;
        }

        /// <summary>How often each digit 1–9 stands in a name, beside the digits of the date.</summary>
        public class KrmForceRow
        {
            public string Label1, Label2;
            public int[] Force = new int[10];
            public int[] DateHas = new int[10];
        }

        /// <summary>A word by the Chaldean count: its letters, their values, the sum and its title.</summary>
        public class ChdWord
        {
            public string Text;
            public int[] Values;
            public int Sum;
            public string Title;
        }
    }
}
