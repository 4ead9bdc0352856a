namespace FennoLin.VMux.Infrastructure.Services.UserDialogServices
{
    using System;
    using System.Windows;
    using FennoLin.VMux.Protocols.Globals;

    /// <summary>
    /// Service for user dialogs.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Caption for an error dialog
        /// </summary>
        private readonly string errorCaption;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogService"/> class.
        /// </summary>
        public DialogService()
        {
            // The caption is read once at construction; an instance keeps the value it read then.
            this.errorCaption = DialogserviceGlobals.ErrorCaptionString;
        }

        /// <summary>
        /// Show an exception information
        /// </summary>
        /// <param name="message">message to the user</param>
        /// <param name="image">Image the image to be loaded for the dialog</param>
        /// <returns>DialogResponse enum</returns>
        public DialogResponse ShowException(string message, DialogImage image = DialogImage.Error)
        {
            // The message box result is discarded; only OK is offered, so Ok is always returned.
            MessageBox.Show(message, this.errorCaption, MessageBoxButton.OK, ConvertToMessageBoxImage(image));
            return DialogResponse.Ok;
        }

        /// <summary>
        /// Show a dialog message to the user.
        /// </summary>
        /// <param name="message">message to the user</param>
        /// <param name="caption">caption above the message body</param>
        /// <param name="button">Button the buttons to be loaded for the dialog</param>
        /// <param name="image">Image the image to be loaded for the dialog</param>
        /// <returns>DialogResponse enum</returns>
        public DialogResponse ShowMessage(string message, string caption, DialogButton button = DialogButton.Ok, DialogImage image = DialogImage.Information)
        {
            // The defaults give a single OK button with the information icon.
            MessageBoxResult dialogResult = MessageBox.Show(message, caption, ConvertToMessageBoxButton(button), ConvertToMessageBoxImage(image));

            // ConvertToDialogResponse throws for any result other than None, OK, Cancel, Yes or
            // No.
            return ConvertToDialogResponse(dialogResult);
        }

        /// <summary>
        /// Maps <see cref="DialogButton"/> to <see cref="MessageBoxButton"/>.
        /// </summary>
        /// <param name="dialogButton">The dialog button.</param>
        /// <returns>The message box button converted from the dialog button.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">If passed dialog button is wrong.</exception>
        private static MessageBoxButton ConvertToMessageBoxButton(DialogButton dialogButton)
        {
            // Only the four DialogButton values are mapped; any other value throws
            // ArgumentOutOfRangeException.
            switch (dialogButton)
            {
                case DialogButton.Ok:
                    return MessageBoxButton.OK;
                case DialogButton.OkCancel:
                    return MessageBoxButton.OKCancel;
                case DialogButton.YesNo:
                    return MessageBoxButton.YesNo;
                case DialogButton.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                default:
                    // The reported parameter name is "button", the name used by ShowMessage rather
                    // than by this method.
                    throw new ArgumentOutOfRangeException("button", dialogButton, null);
            }
        }

        /// <summary>
        /// Maps <see cref="DialogImage"/> to <see cref="MessageBoxImage"/>.
        /// </summary>
        /// <param name="dialogImage">The dialog image.</param>
        /// <returns>The message box image converted from the dialog button.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">If passed dialog button is wrong.</exception>
        private static MessageBoxImage ConvertToMessageBoxImage(DialogImage dialogImage)
        {
            // Several DialogImage values share one icon: Error, Hand and Stop map to Hand,
            // Information and Asterisk map to Asterisk, and Warning and Exclamanation map to
            // Exclamation.
            switch (dialogImage)
            {
                case DialogImage.Asterisk:
                    return MessageBoxImage.Asterisk;
                case DialogImage.Error:
                    return MessageBoxImage.Hand;
                case DialogImage.Exclamanation:
                    return MessageBoxImage.Exclamation;
                case DialogImage.Hand:
                    return MessageBoxImage.Hand;
                case DialogImage.Information:
                    return MessageBoxImage.Asterisk;
                case DialogImage.None:
                    return MessageBoxImage.None;
                case DialogImage.Question:
                    return MessageBoxImage.Question;
                case DialogImage.Stop:
                    return MessageBoxImage.Hand;
                case DialogImage.Warning:
                    return MessageBoxImage.Exclamation;
                default:
                    // The reported parameter name is "image", as in the public methods.
                    throw new ArgumentOutOfRangeException("image", dialogImage, null);
            }
        }

        /// <summary>
        /// Maps <see cref="MessageBoxResult"/> to <see cref="DialogResponse"/>.
        /// </summary>
        /// <param name="messageBoxResult">The message box result.</param>
        /// <returns>The dialog response.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">If passed messageBoxResult is wrong.</exception>
        private static DialogResponse ConvertToDialogResponse(MessageBoxResult messageBoxResult)
        {
            // The result from MessageBox.Show is mapped one to one, and unknown values throw.
            switch (messageBoxResult)
            {
                case MessageBoxResult.None:
                    return DialogResponse.None;
                case MessageBoxResult.OK:
                    return DialogResponse.Ok;
                case MessageBoxResult.Cancel:
                    return DialogResponse.Cancel;
                case MessageBoxResult.Yes:
                    return DialogResponse.Yes;
                case MessageBoxResult.No:
                    return DialogResponse.No;
                default:
                    throw new ArgumentOutOfRangeException("response", messageBoxResult, null);
            }
        }
    }
}
