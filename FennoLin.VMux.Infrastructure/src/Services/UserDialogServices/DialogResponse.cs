/*
 * Button a user picked; Yes, not None, is the default value.
 */
namespace FennoLin.VMux.Infrastructure.Services.UserDialogServices
{
    public enum DialogResponse
    {
        Yes,
        Ok,
        None,
        No,
        Cancel
    }
}
