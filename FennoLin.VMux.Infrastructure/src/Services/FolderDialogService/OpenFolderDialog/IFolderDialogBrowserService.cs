/*
 * Folder picker contract that returns a Windows Forms DialogResult, unlike the file dialogs'
 * nullable bool.
 */
using System.Windows.Forms;

namespace FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog
{
    public interface IFolderDialogBrowserService
    {
        DialogResult ShowDialog();

        void Initialize(IFolderDialogBrowserSettings settings);
    }
}
