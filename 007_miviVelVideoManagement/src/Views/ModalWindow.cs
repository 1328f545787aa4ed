/*
 * Base for dialogs that choose an owner window when constructed and are shown modally through
 * DoShow.
 */
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    public abstract class ModalWindow : BaseWindow
    {
        protected ModalWindow(bool ownerIsMainWindow = true, Window ownerWindow = null)
        {
            // With ownerIsMainWindow, the owner is UploadWonderfulCaseWindow.Instance when
            // AppManager.Instance.IsUploadWonderful is true, otherwise MainWindow.Instance; in
            // either case it is only set when that window exists and is visible, else the dialog
            // has no owner.
            if (ownerIsMainWindow)
            {
                if (AppManager.Instance.IsUploadWonderful)
                {
                    UploadWonderfulCaseWindow caseWindow =  UploadWonderfulCaseWindow.Instance;
                    if ((caseWindow != null) && caseWindow.IsVisible)
                    {
                        Owner = caseWindow;
                    }
                }
                else
                {
                    MainWindow mainWindow = MainWindow.Instance;
                    if ((mainWindow != null) && mainWindow.IsVisible)
                    {
                        Owner = mainWindow;
                    }
                }
            }
            else
            {
                if (ownerWindow != null)
                {
                    Owner = ownerWindow;
                }             
            }
        }

        protected override void DoShow()
        {
            // ShowDialog blocks the caller until this window closes.
            ShowDialog();
        }
    }
}
