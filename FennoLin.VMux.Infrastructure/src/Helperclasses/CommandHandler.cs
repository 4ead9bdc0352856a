using System;
using FennoLin.Common.HelperClasses;

namespace FennoLin.VMux.Infrastructure.Helperclasses
{
    /// <summary>
    /// A command that runs an action without parameter, enabled or not from the start.
    /// </summary>
    public class CommandHandler : ActionCommand
    {
        public CommandHandler(Action action, bool canExecute) : base(o => action(), o => canExecute)
        {
        }
    }
}
