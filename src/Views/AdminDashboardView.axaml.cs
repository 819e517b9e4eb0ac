/*
 * Supplies code-built item templates for the admin dashboard and wires two of them into its lists
 * once the markup has loaded. Each template builds a fresh control tree per item. Plain bindings
 * read the item itself, while command, tooltip and placeholder bindings climb to the nearest
 * ancestor UserControl and read its DataContext, because inside a template the DataContext is just
 * the item. Foreground colours come from resource observables, so they follow resource changes.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Client.ViewModels;
using Optris.Icons.Avalonia;

namespace Client.Views;

public partial class AdminDashboardView : UserControl
{
    public AdminDashboardView()
    {
        // Must come first: the markup load creates SubjectsList and ColorSwatches, so assigning
        // their templates earlier would find those fields unset.
        InitializeComponent();
        // Internal templates can't be named by {x:Static} in the markup, so they are handed on here.
        SubjectsList.ItemTemplate = EntryCardTemplate;
        ColorSwatches.ItemTemplate = ColorSwatchTemplate;
    }

    // Coloured status dot, name and an optional bracketed detail.
    public static FuncDataTemplate<object> StatusItemTemplate { get; } = new((_, _) =>
    {
        // Runs once per realised item; the (_, _) parameters are ignored because every value
        // arrives through bindings on the item.
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };

        var dot = new Border
        {
            Width = 8,
            Height = 8,
            CornerRadius = new CornerRadius(4),
            VerticalAlignment = VerticalAlignment.Center
        };
        // ColorCode is bound straight to Background, so it must be a value the binding can convert
        // to a brush, such as a colour name or hex string.
        dot.Bind(Border.BackgroundProperty, new Binding("ColorCode"));
        panel.Children.Add(dot);

        var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        panel.Children.Add(name);

        var detail = new TextBlock
        {
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center
        };
        // StringFormat wraps the value in brackets, so a ClassTimeString of 9:00 shows as (9:00).
        detail.Bind(TextBlock.TextProperty, new Binding("ClassTimeString") { StringFormat = "({0})" });
        // Items whose HasClassTime is false show only the dot and the name.
        detail.Bind(Visual.IsVisibleProperty, new Binding("HasClassTime"));
        // A resource observable rather than a fixed brush, so the colour tracks the SubtleText
        // resource if it changes, for example on a theme switch.
        detail.Bind(TextBlock.ForegroundProperty, detail.GetResourceObservable("SubtleText"));
        panel.Children.Add(detail);

        return panel;
    });

    // Editable label / address row with a remove button.
    public static FuncDataTemplate<object> LinkEntryTemplate { get; } = new((_, _) =>
    {
        // Columns are a fixed 95-pixel label box, an address box that takes the remaining width,
        // and a remove button sized to its content.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("95,*,Auto"),
            Margin = new Thickness(0, 0, 0, 6)
        };

        var key = new TextBox();
        Grid.SetColumn(key, 0);
        key.Classes.Add("CleanInput");
        key.Bind(TextBox.TextProperty, new Binding("Title"));
        // The placeholder text belongs to the view, not the item, so it is read through FromView.
        key.Bind(TextBox.PlaceholderTextProperty, FromView("KeyPlaceholder"));
        grid.Children.Add(key);

        var url = new TextBox
        {
            PlaceholderText = "https://...",
            Margin = new Thickness(6, 0, 0, 0)
        };
        Grid.SetColumn(url, 1);
        url.Classes.Add("CleanInput");
        // TextBox.Text binds two-way by default, so edits to Title and Url write back into the
        // item.
        url.Bind(TextBox.TextProperty, new Binding("Url"));
        grid.Children.Add(url);

        var remove = new Button { Margin = new Thickness(4, 0, 0, 0) };
        Grid.SetColumn(remove, 2);
        remove.Classes.Add("DangerGhostIcon");
        // The command lives on the view's DataContext, while the empty Binding on the next line
        // passes the row's own item, so the handler knows which link to remove.
        remove.Bind(Button.CommandProperty, FromView("RemoveLinkCommand"));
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
    /// Builds a binding to DataContext.property on the nearest ancestor UserControl. If the
    /// template is hosted inside a nested UserControl, that inner control's DataContext is the one
    /// read.
    /// </summary>
    private static Binding FromView(string property) =>
        new("DataContext." + property)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        };

    /// <summary>
    /// Each item is the swatch itself: the empty bindings use it as the background, the command
    /// parameter and the tooltip, so it must be convertible to a brush.
    /// </summary>
    internal static readonly FuncDataTemplate<object> ColorSwatchTemplate = new((_, _) =>
    {
        var button = new Button
        {
            Margin = new Thickness(0, 0, 8, 8)
        };
        button.Classes.Add("ColorSwatchBtn");
        button.Bind(Button.BackgroundProperty, new Binding());
        button.Bind(Button.CommandProperty, ViewModelBinding("SelectColorCommand"));
        button.Bind(Button.CommandParameterProperty, new Binding());
        button.Bind(ToolTip.TipProperty, new Binding());
        return button;
    });

    /// <summary>
    /// Builds a card with a colour dot, the name with an optional clock and time beneath it, and a
    /// delete button. The middle column takes the spare width, and long names are trimmed with an
    /// ellipsis.
    /// </summary>
    internal static readonly FuncDataTemplate<object> EntryCardTemplate = new((_, _) =>
    {
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 8),
            Padding = new Thickness(12, 10, 12, 10)
        };
        card.Classes.Add("CleanCard");

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
        };
        card.Child = grid;

        var colorDot = new Border
        {
            Width = 12,
            Height = 12,
            CornerRadius = new CornerRadius(6),
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(colorDot, 0);
        colorDot.Bind(Border.BackgroundProperty, new Binding("ColorCode"));
        grid.Children.Add(colorDot);

        var textPanel = new StackPanel
        {
            Spacing = 2,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(textPanel, 1);
        grid.Children.Add(textPanel);

        var title = new TextBlock
        {
            FontSize = 13,
            FontWeight = FontWeight.SemiBold,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Bind(TextBlock.TextProperty, new Binding("Name"));
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("AppForeground"));
        textPanel.Children.Add(title);

        var timePanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        // The clock icon and time hide together when HasClassTime is false.
        timePanel.Bind(Visual.IsVisibleProperty, new Binding("HasClassTime"));
        textPanel.Children.Add(timePanel);

        var clockIcon = new Icon
        {
            Value = "mdi-clock-outline",
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        clockIcon.Bind(Icon.ForegroundProperty, clockIcon.GetResourceObservable("SubtleText"));
        timePanel.Children.Add(clockIcon);

        var timeText = new TextBlock
        {
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Unlike ClassTimeString in the status template, ClassTimeFormatted is shown as given,
        // with no extra format.
        timeText.Bind(TextBlock.TextProperty, new Binding("ClassTimeFormatted"));
        timeText.Bind(TextBlock.ForegroundProperty, timeText.GetResourceObservable("SubtleText"));
        timePanel.Children.Add(timeText);

        var deleteButton = new Button
        {
            VerticalAlignment = VerticalAlignment.Center,
            Content = new Icon
            {
                Value = "mdi-trash-can-outline",
                FontSize = 16
            }
        };
        Grid.SetColumn(deleteButton, 2);
        deleteButton.Classes.Add("DangerGhostIcon");
        // DeleteItemCommand receives the card's item as its parameter. DeleteTooltip also serves
        // as the automation name, so screen readers can announce this icon-only button.
        deleteButton.Bind(Button.CommandProperty, ViewModelBinding("DeleteItemCommand"));
        deleteButton.Bind(Button.CommandParameterProperty, new Binding());
        deleteButton.Bind(ToolTip.TipProperty, ViewModelBinding("DeleteTooltip"));
        deleteButton.Bind(AutomationProperties.NameProperty, ViewModelBinding("DeleteTooltip"));
        grid.Children.Add(deleteButton);

        return card;
    });

    /// <summary>
    /// Uses the same ancestor lookup and path as FromView, here for the internal templates.
    /// </summary>
    private static Binding ViewModelBinding(string property) =>
        new($"DataContext.{property}")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        };
}
