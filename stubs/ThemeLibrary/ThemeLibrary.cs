// Stand-in for the outside library ThemeLibrary, which no package registry serves. It holds only
// the members that Numerograph calls: the current theme and its four colours. While no theme is
// set (Current is null) the schemes draw in their own fallback palette.
using System.Windows.Media;

namespace ThemeLibrary
{
    public class Theme
    {
        public Color Accent { get; set; }
        public Color Accent2 { get; set; }
        public Color Text { get; set; }
        public Color TextDim { get; set; }
    }

    public static class ThemeManager
    {
        public static Theme Current { get; set; }
    }
}
