using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Numerograph.Core
{
    public class BookEntry
    {
        public BookEntry(string key, string text)
        {
            Key = key;
            Text = text;
        }

        /// <summary>The full title of the entry.</summary>
        public string Key { get; }
        public string Text { get; }
    }

    /// <summary>A volume of interpretations: src/Books/NN.md, built into the assembly (shared/book-format.md).</summary>
    public class Book
    {
        private class Node
        {
            public string Title;
            public string Text = "";
            public readonly List<Node> Children = new List<Node>();

            public IEnumerable<Node> Below()
            {
                foreach (var c in Children)
                {
                    yield return c;
                    foreach (var d in c.Below()) yield return d;
                }
            }
        }

        private readonly Node root = new Node();

        public Book(TextReader reader)
        {
            var path = new List<Node> { root };
            var lines = new List<string>();
            Node cur = root;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int level = line.TakeWhile(c => c == '#').Count();
                if (level == 0 || level > 3 || line.Length == level || line[level] != ' ')
                {
                    lines.Add(line.Trim());
                    continue;
                }
                cur.Text = Paragraphs(lines);
                lines.Clear();
                cur = new Node { Title = line.Substring(level).Trim() };
                if (path.Count > level) path.RemoveRange(level, path.Count - level);
                path[path.Count - 1].Children.Add(cur);
                path.Add(cur);
            }
            cur.Text = Paragraphs(lines);
        }

        /// <summary>Loads the volume from the embedded src/Books/NN.md.</summary>
        public static Book Load(int no)
        {
            string file = no.ToString("00") + ".md";
            using (var s = typeof(Book).Assembly.GetManifestResourceStream("Numerograph.Books." + file))
            {
                if (s == null) throw new FileNotFoundException("Не найден том толкований src/Books/" + file, file);
                using (var r = new StreamReader(s)) return new Book(r);
            }
        }

        // Lines join into a paragraph; a blank line starts the next one.
        private static string Paragraphs(List<string> lines)
        {
            var paras = string.Join("\n", lines).Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("\n\n", paras.Select(p => string.Join(" ", p.Split('\n').Where(l => l.Length > 0))).Where(p => p.Length > 0));
        }

        /// <summary>
        /// Equal, or the title goes on after the prefix with a character that does not continue
        /// its last word: "1" fits "1 — Лидер" but not "11 — Мастер", "5 (" fits "5 (хе)".
        /// </summary>
        public static bool Matches(string title, string want)
        {
            if (!title.StartsWith(want, StringComparison.Ordinal)) return false;
            return title.Length == want.Length || want.Length == 0
                || !(char.IsLetterOrDigit(title[want.Length]) && char.IsLetterOrDigit(want[want.Length - 1]));
        }

        private Node Chapter(string chapter)
        {
            return root.Children.FirstOrDefault(n => Matches(n.Title, chapter));
        }

        public BookEntry Entry(string chapter, string key, string group = null)
        {
            Node scope = Chapter(chapter);
            if (scope != null && group != null) scope = scope.Below().FirstOrDefault(n => Matches(n.Title, group));
            Node e = scope?.Below().FirstOrDefault(n => Matches(n.Title, key));
            return e == null ? null : new BookEntry(e.Title, e.Text);
        }

        /// <summary>Every node of the chapter that has text, in book order.</summary>
        public List<BookEntry> In(string chapter)
        {
            Node c = Chapter(chapter);
            if (c == null) return new List<BookEntry>();
            return c.Below().Where(n => n.Text.Length > 0).Select(n => new BookEntry(n.Title, n.Text)).ToList();
        }

        public string Find(string chapter, string key)
        {
            return Entry(chapter, key)?.Text ?? "";
        }

        /// <summary>The text under the first heading of any level that matches, or null.</summary>
        public string Section(string title)
        {
            return root.Below().FirstOrDefault(n => Matches(n.Title, title))?.Text;
        }
    }
}
