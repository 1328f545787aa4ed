/*
 * Holds a shortcut's icon, name and fill color, and turns ShowCommand into a call of the action
 * passed at construction; a null action makes the command do nothing.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class ShortCutsViewModel 
    {
        private Action _action;

        public string Icon { get; set; }
        public string Name { get; set; }

        public global::System.Drawing.Color FillColor { get; set; }

        public ICommand ShowCommand { get; set; }

        public ShortCutsViewModel(Action action)
        {
            _action = action;
            ShowCommand = new ButtonCommand(OnShow);
        }

        private void OnShow(object obj)
        {
            _action?.Invoke();
        }
    }
}
