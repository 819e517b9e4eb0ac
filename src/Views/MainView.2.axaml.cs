using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Client.Views
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Loads the layout from MainView.axaml; must run before touching named controls.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
