/*
 * Mutable options for an open-file dialog: selection mode, extension handling, existence checks,
 * filter, starting folder, title, and the chosen file name or names.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.OpenFileDialog
{
    public interface IOpenFileDialogSettings
    {
        bool FileMultiSelect { get; set; }
        bool AddExtension { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        string DefaultExtension { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; set; }
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string DialogTitle { get; set; }
    }
}
