/*
 * Folder picker options: prompt text, new-folder button, the selected path, and a RootFolder taken
 * from Environment.SpecialFolder.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog
{
    public interface IFolderDialogBrowserSettings
    {
        string Description { get; set; }
        bool ShowNewFolderButton { get; set; }
        string SelectedPath { get; set; }
        Environment.SpecialFolder RootFolder { get; set; }
    }
}
