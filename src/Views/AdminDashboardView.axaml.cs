using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Miralor.Icons.Avalonia;

namespace Client.Views;

public partial class AdminDashboardView : UserControl
{
    public AdminDashboardView()
    {
        InitializeComponent();
    }

    // Coloured status dot, name and an optional bracketed detail.
    public static FuncDataTemplate<object> StatusItemTemplate { get; } = new((_, _) =>
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };

        // The corner radius is half of the 8-pixel side, so the border draws a circle.
        var dot = new Border
        {
            Width = 8,
            Height = 8,
            CornerRadius = new CornerRadius(4),
            VerticalAlignment = VerticalAlignment.Center
        };
        dot.Bind(Border.BackgroundProperty, new Binding("StatusBrush"));
        panel.Children.Add(dot);

        var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        panel.Children.Add(name);

        var detail = new TextBlock
        {
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center
        };
        detail.Bind(TextBlock.TextProperty, new Binding("Detail") { StringFormat = "({0})" });
        // Hides the bracketed text entirely when the entry has no detail.
        detail.Bind(Visual.IsVisibleProperty, new Binding("HasDetail"));
        // A resource observable follows later changes to the resource, such as a theme switch.
        detail.Bind(TextBlock.ForegroundProperty, detail.GetResourceObservable("SubtleText"));
        panel.Children.Add(detail);

        return panel;
    });

    // Editable label / address row with a remove button.
    public static FuncDataTemplate<object> LinkEntryTemplate { get; } = new((_, _) =>
    {
        // The label column is a fixed 95 pixels, the button takes its own width and the address
        // fills what remains.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("95,*,Auto"),
            Margin = new Thickness(0, 0, 0, 6)
        };

        var key = new TextBox();
        Grid.SetColumn(key, 0);
        key.Classes.Add("CleanInput");
        key.Bind(TextBox.TextProperty, new Binding("Key"));
        key.Bind(TextBox.PlaceholderTextProperty, FromView("KeyPlaceholder"));
        grid.Children.Add(key);

        var url = new TextBox
        {
            PlaceholderText = "https://...",
            Margin = new Thickness(6, 0, 0, 0)
        };
        Grid.SetColumn(url, 1);
        url.Classes.Add("CleanInput");
        url.Bind(TextBox.TextProperty, new Binding("Url"));
        grid.Children.Add(url);

        var remove = new Button { Margin = new Thickness(4, 0, 0, 0) };
        Grid.SetColumn(remove, 2);
        remove.Classes.Add("DangerGhostIcon");
        remove.Bind(Button.CommandProperty, FromView("RemoveLinkCommand"));
        // An empty binding passes the row item itself, telling the command which entry to remove.
        remove.Bind(Button.CommandParameterProperty, new Binding());
        remove.Bind(ToolTip.TipProperty, FromView("RemoveLinkText"));

        var icon = new Icon
        {
            Value = "mdi-close",
            FontSize = 14
        };
        icon.Bind(TemplatedControl.ForegroundProperty, icon.GetResourceObservable("SubtleText"));
        remove.Content = icon;
        grid.Children.Add(remove);

        return grid;
    });

    /// <summary>
    /// The template content's DataContext is the row item, so page-level members are read from the
    /// nearest ancestor UserControl's DataContext instead.
    /// </summary>
    private static Binding FromView(string property) =>
        new("DataContext." + property)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        };
}
