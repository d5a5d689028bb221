// Stand-in for the package MaterialDesignThemes.Wpf, which the package registry does not serve.
// It holds only what the program uses: PackIcon (MainWindow's menu icons) and Snackbar with its message
// queue (MainWindow), each in its plainest form.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind { Menu, ArrowLeft }

    /// <summary>Shows its kind as a text glyph; its whole box takes the mouse.</summary>
    public class PackIcon : ContentControl
    {
        private PackIconKind _kind;
        public PackIconKind Kind
        {
            get => _kind;
            set { _kind = value; Content = value == PackIconKind.Menu ? "\u2630" : "\u2190"; }
        }

        public PackIcon()
        {
            Background = Brushes.Transparent;
            FontSize = 24;
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
        }
    }

    public class SnackbarMessageQueue
    {
        public SnackbarMessageQueue(TimeSpan messageDuration) { }
    }

    /// <summary>The program gives it a queue but enqueues nothing, so it shows nothing.</summary>
    public class Snackbar : Control
    {
        public SnackbarMessageQueue MessageQueue { get; set; }
    }
}
