using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Numerograph.Controls
{
    /// <summary>Plain visual blocks of a reading that are not drawings.</summary>
    public static class Vis
    {
        /// <summary>
        /// A plain table: a gold header row and the rows below it in ink, with hair rules
        /// between the rows. Short rows leave their last cells empty.
        /// </summary>
        public static FrameworkElement Table(string[] headers, IList<string[]> rows)
        {
            headers = headers ?? new string[0];
            rows = rows ?? new List<string[]>();
            int cols = Math.Max(headers.Length, rows.Count == 0 ? 0 : rows.Max(r => r == null ? 0 : r.Length));
            var grid = new Grid { HorizontalAlignment = HorizontalAlignment.Left, SnapsToDevicePixels = true };
            for (int c = 0; c < cols; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            TableRow(grid, headers, cols, Schemes.Gold, Schemes.Gold, true);
            foreach (var row in rows)
                TableRow(grid, row, cols, Schemes.Ink, Schemes.Hair, false);
            return grid;
        }

        /// <summary>Appends one row of cells, each with a rule line under it.</summary>
        private static void TableRow(Grid grid, string[] cells, int cols, Color ink, Color rule, bool head)
        {
            int r = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cols; c++)
            {
                var text = new TextBlock
                {
                    Text = cells != null && c < cells.Length ? cells[c] ?? "" : "",
                    Foreground = new SolidColorBrush(ink),
                    FontSize = head ? 13 : 13.5,
                    FontWeight = head ? FontWeights.SemiBold : FontWeights.Normal,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 340,
                };
                var cell = new Border
                {
                    BorderBrush = new SolidColorBrush(rule),
                    BorderThickness = new Thickness(0, 0, 0, head ? 1.2 : 0.6),
                    Padding = new Thickness(10, 5, 14, 5),
                    Child = text,
                };
                Grid.SetRow(cell, r);
                Grid.SetColumn(cell, c);
                grid.Children.Add(cell);
            }
        }
    }
}
