namespace Numerograph.Core
{
    /// <summary>A calculation system: its volume, name, icon, input fields and the reading it computes.</summary>
    public abstract class NumSystem
    {
        private Book book;

        public abstract int BookNo { get; }
        public abstract string Name { get; }
        /// <summary>A Segoe MDL2 Assets glyph.</summary>
        public abstract string Icon { get; }
        public abstract Field[] Fields { get; }

        public abstract Reading Compute(Profile p);

        /// <summary>The volume BookNo, loaded once.</summary>
        public Book Book
        {
            get { return book ?? (book = Book.Load(BookNo)); }
        }
    }
}
