/*
 * Button sets a message dialog can offer; Ok is the default.
 */
namespace FennoLin.VMux.Infrastructure.Services.UserDialogServices
{
    public enum DialogButton
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
