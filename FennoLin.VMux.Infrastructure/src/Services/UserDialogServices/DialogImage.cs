/*
 * Message dialog icons; Asterisk, not None, is the default value because it comes first.
 */
namespace FennoLin.VMux.Infrastructure.Services.UserDialogServices
{
    public enum DialogImage
    {
        Asterisk,
        Error,
        Exclamanation,
        Hand,
        Information,
        None,
        Question,
        Stop,
        Warning
    }
}
