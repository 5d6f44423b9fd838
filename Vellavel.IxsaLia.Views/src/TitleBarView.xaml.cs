/*
 * Title bar code-behind that only loads its XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace Vellavel.IxsaLia.Views
{
    public partial class TitleBarView : UserControl
    {
        public TitleBarView()
        {
            InitializeComponent();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
