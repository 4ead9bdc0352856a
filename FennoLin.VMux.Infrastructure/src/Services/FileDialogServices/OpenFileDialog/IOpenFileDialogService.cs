/*
 * Wraps an open-file dialog that takes its settings through Initialize and returns a nullable
 * bool.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.OpenFileDialog
{
    public interface IOpenFileDialogService
    {
        bool? ShowDialog();

        void Initialize(IOpenFileDialogSettings settings);
    }
}
