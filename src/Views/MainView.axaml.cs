using Avalonia.Controls;

namespace Client.Views;

public partial class MainView : UserControl
{
    public MainView()
    {
        // Loads the AXAML markup; named controls exist only after this call.
        InitializeComponent();
    }
}
