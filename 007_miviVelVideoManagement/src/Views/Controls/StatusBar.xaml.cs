/*
 * Code-behind for a user control: the constructor loads its XAML markup, and the class declares no
 * other members.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Log;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// StatusBar.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
        }

    }
}
