/*
 * Builds the main window in code: a left column of buttons for the registered systems, grouped by
 * Registry.GroupOf, and a right page with the chosen system's caption, input rows, a compute
 * button and the result. Choose rebuilds the input rows from the system's Fields and clears the
 * old result. Every text box writes into the shared values dictionary on each change. Compute
 * wraps that dictionary in a Profile, asks the system for a Reading, and Show turns each Block
 * into WPF elements in order. A NeedInput exception becomes one rose-coloured message instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Numerograph.Controls;
using Numerograph.Core;
using Numerograph.Systems;

namespace Numerograph
{
    /// <summary>
    /// The systems in their groups on the left; on the right the chosen system's fields, the
    /// button that computes and the reading, block by block. Built in code, as the schemes are.
    /// </summary>
    public class MainWindow : Window
    {
        // What was typed, by field key: a name typed once serves every system.
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        /// <summary>
        /// Rebuilt by Choose with one row per field of the current system.
        /// </summary>
        private readonly StackPanel fields = new StackPanel();
        /// <summary>
        /// Holds either the rendered blocks of the last reading or the input error message; it is
        /// cleared on each Choose and each Compute.
        /// </summary>
        private readonly StackPanel result = new StackPanel();
        private readonly TextBlock caption = Text("", 22, Schemes.Gold);
        /// <summary>
        /// The system the compute button runs. The constructor's call to Choose sets it before any
        /// click can happen.
        /// </summary>
        private NumSystem system;

        public MainWindow()
        {
            Title = "Numerograph";
            Width = 1200;
            Height = 860;
            Background = new SolidColorBrush(Color.FromRgb(0x14, 0x1A, 0x16));

            var list = new StackPanel { Margin = new Thickness(12) };
            // GroupBy keeps groups in the order they first appear in Registry.All and keeps
            // registry order within each group, so the list follows the registry.
            foreach (var group in Registry.All.GroupBy(Registry.GroupOf))
            {
                list.Children.Add(Text(group.Key, 12, Schemes.Dim, new Thickness(4, 14, 4, 6)));
                foreach (var s in group)
                {
                    var row = new StackPanel { Orientation = Orientation.Horizontal };
                    row.Children.Add(new TextBlock { Text = s.Icon, FontFamily = new FontFamily("Segoe MDL2 Assets"),
                        FontSize = 16, Foreground = Brush(Schemes.Gold), Width = 28, VerticalAlignment = VerticalAlignment.Center });
                    row.Children.Add(Text(s.Name, 14, Schemes.Ink));
                    var button = new Button { Content = row, Background = Brushes.Transparent, BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Thickness(6, 4, 6, 4) };
                    // Each foreach iteration has its own s, so each button's lambda selects its
                    // own system rather than the last one.
                    button.Click += (o, e) => Choose(s);
                    list.Children.Add(button);
                }
            }

            var compute = new Button { Content = "Рассчитать", FontSize = 14, Padding = new Thickness(18, 6, 18, 6),
                HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 8, 0, 16),
                Foreground = Brush(Schemes.Gold), Background = Brush(Color.FromRgb(0x22, 0x2C, 0x25)) };
            compute.Click += (o, e) => Compute();

            var page = new StackPanel { Margin = new Thickness(20) };
            page.Children.Add(caption);
            page.Children.Add(fields);
            page.Children.Add(compute);
            page.Children.Add(result);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(260) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            var right = new ScrollViewer { Content = page, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid.SetColumn(right, 1);
            grid.Children.Add(right);
            Content = grid;

            // Selecting the first registered system here fills the fields panel and sets system
            // before Compute can run.
            Choose(Registry.All[0]);
        }

        private void Choose(NumSystem s)
        {
            system = s;
            caption.Text = s.Name;
            fields.Children.Clear();
            result.Children.Clear();
            foreach (var f in s.Fields)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
                row.Children.Add(new TextBlock { Text = f.Label, Width = 200, FontSize = 13, Foreground = Brush(Schemes.Ink),
                    VerticalAlignment = VerticalAlignment.Center });
                // Prefilling from values means switching systems keeps whatever was already typed
                // under the same key.
                var box = new TextBox { Width = f.Width, FontSize = 13, Text = values.TryGetValue(f.Key, out var v) ? v : "" };
                // Writes on every keystroke. The dictionary is the only store of the input, and
                // Compute reads it through a new Profile.
                box.TextChanged += (o, e) => values[f.Key] = box.Text;
                row.Children.Add(box);
                // The hint is appended after a dot only when it is not null.
                row.Children.Add(Text("например: " + f.Example + (f.Hint == null ? "" : " · " + f.Hint), 11, Schemes.Dim,
                    new Thickness(10, 0, 0, 0)));
                fields.Children.Add(row);
            }
        }

        private void Compute()
        {
            // Clearing first makes an error or a new reading replace the previous output rather
            // than add to it.
            result.Children.Clear();
            Reading reading;
            try
            {
                // Profile copies values into its own dictionary, so edits made after this call do
                // not change the computation.
                reading = system.Compute(new Profile(values));
            }
            catch (NeedInput e)
            {
                result.Children.Add(Text(e.Message, 14, Schemes.Rose));
                return;
            }
            foreach (var b in reading.Blocks) result.Children.Add(Show(b));
        }

        private static UIElement Show(Block b)
        {
            var panel = new StackPanel { Margin = new Thickness(0, 6, 0, 10) };
            switch (b.Kind)
            {
                case BlockKind.Tiles:
                    var wrap = new WrapPanel();
                    foreach (var t in b.Tiles)
                    {
                        var tile = new StackPanel { Width = 150 };
                        tile.Children.Add(Text(t.Caption, 11, Schemes.Dim));
                        tile.Children.Add(Text(t.Value, 24, Schemes.Gold));
                        if (t.Note != null) tile.Children.Add(Text(t.Note, 11, Schemes.Dim));
                        wrap.Children.Add(new Border { Child = tile, Padding = new Thickness(10), Margin = new Thickness(0, 0, 8, 8),
                            BorderBrush = Brush(Schemes.Hair), BorderThickness = new Thickness(1) });
                    }
                    panel.Children.Add(wrap);
                    break;
                case BlockKind.Portrait:
                case BlockKind.Visual:
                    panel.Children.Add(Text(b.Title, 13, Schemes.Dim));
                    // The figure factory runs only now, at display time. A result that is not a
                    // UIElement is skipped, and only the caption shows.
                    var figure = b.Figure() as UIElement;
                    if (figure != null) panel.Children.Add(figure);
                    break;
                case BlockKind.Calc:
                    if (b.Title != null) panel.Children.Add(Text(b.Title, 15, Schemes.Gold));
                    panel.Children.Add(new TextBlock { Text = b.Text, FontFamily = new FontFamily("Consolas, Courier New"),
                        FontSize = 13, Foreground = Brush(Schemes.Ink) });
                    break;
                case BlockKind.Head:
                    panel.Children.Add(Text(b.Title, 19, Schemes.Gold));
                    if (b.Text != null) panel.Children.Add(Text(b.Text, 12, Schemes.Dim));
                    break;
                case BlockKind.Card:
                    var card = new StackPanel();
                    card.Children.Add(Text(b.Title, 14, Schemes.Gold));
                    card.Children.Add(Text(b.Text, 13, Schemes.Ink));
                    // Tone sets the colour of the 4-pixel left edge; any tone other than Emerald
                    // or Rose draws gold.
                    Color edge = b.Tone == Tone.Emerald ? Schemes.Emerald : b.Tone == Tone.Rose ? Schemes.Rose : Schemes.Gold;
                    panel.Children.Add(new Border { Child = card, Padding = new Thickness(12, 6, 8, 6),
                        BorderBrush = Brush(edge), BorderThickness = new Thickness(4, 0, 0, 0) });
                    break;
                case BlockKind.Note:
                    var note = Text(b.Text, 13, Schemes.Dim);
                    note.FontStyle = FontStyles.Italic;
                    panel.Children.Add(note);
                    break;
            }
            return panel;
        }

        private static TextBlock Text(string s, double size, Color color, Thickness margin = default(Thickness))
        {
            // MaxWidth 900 with wrapping keeps long book texts at a readable width inside the
            // horizontally scrolling page.
            return new TextBlock { Text = s, FontSize = size, Foreground = Brush(color), TextWrapping = TextWrapping.Wrap,
                Margin = margin, MaxWidth = 900, HorizontalAlignment = HorizontalAlignment.Left };
        }

        private static SolidColorBrush Brush(Color c)
        {
            return new SolidColorBrush(c);
        }
    }
}
