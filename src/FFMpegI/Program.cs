/*
 * Starts the WPF application by hand: Main creates App, which loads app.xaml and sets
 * MainWindow.xaml as the startup window, then runs the message loop.
 */
using System;
using System.Windows;
namespace FFMpegI
{
    public class App : Application
    {
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if ((this._contentLoaded == true))
            {
                return;
            }
            this._contentLoaded = true;
            this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/FFMpegI;component/app.xaml", System.UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [STAThread]
        public static void Main()
        {
            FFMpegI.App app = new FFMpegI.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
