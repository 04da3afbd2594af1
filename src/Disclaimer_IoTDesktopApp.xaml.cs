namespace OblaLio
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.IO;
    using System.Text;
    /// <summary>
    /// Interaction logic for Disclaimer_IoTDesktopApp.xaml
    /// </summary>
    public partial class Disclaimer_IoTDesktopApp : Window
    {
        public static readonly DependencyProperty isAtEndProperty =
            DependencyProperty.Register("isAtEnd", typeof(bool), typeof(Disclaimer_IoTDesktopApp), new PropertyMetadata(false));
        public bool isAtEnd
        {
            get { return (bool)GetValue(isAtEndProperty); }
            set { SetValue(isAtEndProperty, value); }
        }
        public Disclaimer_IoTDesktopApp()
        {
            // Set before InitializeComponent so that XAML bindings resolve against this window's
            // own properties, such as isAtEnd.
            DataContext = this;
            InitializeComponent();
            var resToStream = new MemoryStream(Encoding.ASCII.GetBytes(Properties.Resources.disclaimer));
            // The RichTextBox starts empty, so loading into its selection fills the whole document
            // with the RTF resource.
            Text.Selection.Load(resToStream, DataFormats.Rtf);
        }

        private void Text_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            double height = e.ExtentHeight;
            double scrollPos = e.VerticalOffset;
            double viewport = e.ViewportHeight;
            // The top of the view counts as the end once it is within 10% of the content height.
            // For example, extent 1000, viewport 400 and offset 550 give |950 - 1000| = 50 < 100,
            // so this is true. Content that fits entirely, no taller than the viewport, counts as
            // the end, since Agree is enabled only at the end.
            if (height <= viewport || Math.Abs(viewport + scrollPos - height) < height / 100.0 * 10)
            {
                isAtEnd = true;
            }
            else
            {
                isAtEnd = false;
            }
        }

        private void Agree_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Disagree_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
