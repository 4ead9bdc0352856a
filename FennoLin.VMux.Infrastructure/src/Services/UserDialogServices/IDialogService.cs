/*
 * Shows exceptions with an Error icon by default, and messages with an Ok button and an
 * Information icon by default; both return the user's response.
 */
namespace FennoLin.VMux.Infrastructure.Services.UserDialogServices
{
    public interface IDialogService
    {
        DialogResponse ShowException(string message, DialogImage image = DialogImage.Error);

        DialogResponse ShowMessage(string message, string caption, DialogButton button = DialogButton.Ok, DialogImage image = DialogImage.Information);
    }
}
