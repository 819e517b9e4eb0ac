// Stand-in for the Optris.Icons.Avalonia icon package, which no registry serves: only the members
// this project calls. The drawing is handed on to Material.Icons.Avalonia.
using System;
using Avalonia;
using Material.Icons;
using Material.Icons.Avalonia;

namespace Optris.Icons.Avalonia.MaterialDesign;

/// <summary>
/// Material Design Icons by their "mdi-" names: "mdi-clock-outline" is MaterialIconKind.ClockOutline.
/// </summary>
public class MaterialDesignIconProvider : IIconProvider
{
    public void Attach(Application application) => application.Styles.Add(new MaterialIconStyles(null));

    public MaterialIconKind? Find(string name) =>
        name.StartsWith("mdi-", StringComparison.OrdinalIgnoreCase)
        && Enum.TryParse<MaterialIconKind>(name[4..].Replace("-", ""), true, out var kind)
            ? kind
            : null;
}
