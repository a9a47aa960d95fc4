/*
 * Finds a system in Registry.All by book number, builds a Profile from field-value pairs keyed by
 * each field's Key, and computes a Reading. The extension methods then pick tiles, cards and error
 * notes out of the reading's blocks, so tests can check results by caption or title.
 */
using System.Collections.Generic;
using System.Linq;
using Numerograph.Core;
using Numerograph.Systems;

namespace Numerograph.Tests
{
    /// <summary>Runs a system of Registry.All on typed values, as the window does.</summary>
    internal static class Run
    {
        public static NumSystem System(int bookNo)
        {
            // Single throws if no system, or more than one, has this book number, so a missing or
            // repeated BookNo fails at once.
            return Registry.All.Single(s => s.BookNo == bookNo);
        }

        public static Reading Compute(int bookNo, params (Field field, string value)[] values)
        {
            // ToDictionary throws if one field is given twice; a field left out is simply absent
            // from the profile.
            return System(bookNo).Compute(new Profile(values.ToDictionary(v => v.field.Key, v => v.value)));
        }

        public static Tile Tile(this Reading r, string caption)
        {
            // First throws when no tile in any Tiles block has exactly this caption.
            return r.Blocks.Where(b => b.Kind == BlockKind.Tiles).SelectMany(b => b.Tiles).First(t => t.Caption == caption);
        }

        public static List<Block> Cards(this Reading r)
        {
            return r.Blocks.Where(b => b.Kind == BlockKind.Card).ToList();
        }

        public static Block Card(this Reading r, string title)
        {
            // Matches on a title prefix, and the first card in block order wins.
            return r.Cards().First(b => b.Title.StartsWith(title));
        }

        /// <summary>The notes that tell of a lookup that found nothing.</summary>
        public static IEnumerable<string> Errors(this Reading r)
        {
            return r.Blocks.Where(b => b.Kind == BlockKind.Note && b.Text.StartsWith("ОШИБКА")).Select(b => b.Text);
        }
    }
}
