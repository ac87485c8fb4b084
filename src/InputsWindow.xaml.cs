/*
 * A user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace XSpliteS
{
    public partial class InputsWindow : UserControl
    {
        public InputsWindow()
        {
            this.InitializeComponent();

            
        }
    }
}
