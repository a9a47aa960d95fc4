using System;
using System.Windows;

namespace Numerograph
{
    /// <summary>The start: the application and its main window.</summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }
}
