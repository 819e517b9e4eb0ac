/*
 * Main application window; its constructor only loads the markup.
 */
using Avalonia.Controls;

namespace Client.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
