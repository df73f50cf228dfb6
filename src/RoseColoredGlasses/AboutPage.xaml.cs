/*
 * Code-behind for a phone page whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace RoseColoredGlasses
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
