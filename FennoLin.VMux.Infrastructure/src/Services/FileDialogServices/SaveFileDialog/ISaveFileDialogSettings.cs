/*
 * Mutable options for a save-file dialog. Compared with the open-file settings, it adds
 * CreatePrompt and OverwritePropmpt but has no multi-select flag.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.SaveFileDialog
{
    public interface ISaveFileDialogSettings
    {
        bool CreatePrompt { get; set; }
        bool OverwritePropmpt { get; set; }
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
