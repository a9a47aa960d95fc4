using System;
using System.Collections.Generic;

namespace Numerograph.Core
{
    public enum Tone { Gold, Emerald, Rose }

    /// <summary>A number shown large, with its caption and a note under it.</summary>
    public class Tile
    {
        public Tile(string caption, string value, string note = null)
        {
            Caption = caption;
            Value = value;
            Note = note;
        }

        public string Caption { get; }
        public string Value { get; }
        public string Note { get; }
    }

    public enum BlockKind { Tiles, Portrait, Visual, Calc, Head, Card, Note }

    /// <summary>One block of a reading; which members it fills depends on its kind.</summary>
    public class Block
    {
        public BlockKind Kind;
        public string Title;
        public string Text;
        public Tone Tone;
        public Tile[] Tiles;
        /// <summary>The figure's factory, called by the window; it returns the WPF element.</summary>
        public Func<object> Figure;
    }

    /// <summary>The ordered blocks of one result, in the order the calls came.</summary>
    public class Reading
    {
        public readonly List<Block> Blocks = new List<Block>();

        private void Add(BlockKind kind, string title, string text, Tone tone = Tone.Gold)
        {
            Blocks.Add(new Block { Kind = kind, Title = title, Text = text, Tone = tone });
        }

        public void Tiles(params Tile[] tiles)
        {
            Blocks.Add(new Block { Kind = BlockKind.Tiles, Tiles = tiles });
        }

        public void Portrait(string caption, Func<object> figure)
        {
            Blocks.Add(new Block { Kind = BlockKind.Portrait, Title = caption, Figure = figure });
        }

        public void Visual(string caption, Func<object> figure)
        {
            Blocks.Add(new Block { Kind = BlockKind.Visual, Title = caption, Figure = figure });
        }

        public void Calc(string title, string text) { Add(BlockKind.Calc, title, text); }

        public void Head(string title, string sub = null) { Add(BlockKind.Head, title, sub); }

        /// <summary>A card from the book; a missing entry adds nothing.</summary>
        public void Card(BookEntry e, Tone tone = Tone.Gold, string title = null)
        {
            if (e != null) Add(BlockKind.Card, title ?? e.Key, e.Text, tone);
        }

        public void Card(string title, string text, Tone tone) { Add(BlockKind.Card, title, text, tone); }

        public void Note(string text) { Add(BlockKind.Note, null, text); }
    }
}
