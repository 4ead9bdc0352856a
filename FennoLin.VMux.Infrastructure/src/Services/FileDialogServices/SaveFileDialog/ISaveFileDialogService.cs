/*
 * Wraps a save-file dialog that is configured through Initialize and shown by ShowDialod.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.SaveFileDialog
{
    public interface ISaveFileDialogService
    {
        void Initialize(ISaveFileDialogSettings settings);
        bool? ShowDialod();
    }
}
