using System;
using FennoLin.Common.HelperClasses;

namespace FennoLin.VMux.Infrastructure.Helperclasses
{
    public class CommandHandler : ActionCommand
    {
        public CommandHandler(Action action, bool canExecute) : base(o => action(), o => canExecute)
        {
        }
    }
}
