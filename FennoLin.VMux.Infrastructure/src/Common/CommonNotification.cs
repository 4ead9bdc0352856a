/*
 * Gives view models property change notification and makes every subclass implement Dispose.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FennoLin.VMux.Infrastructure.Annotations;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Base class for commonly used gui elements, e.g. view models
    /// </summary>
    public abstract class CommonNotification : INotifyPropertyChanged, IDisposable
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null reference.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        ///<inheritdoc/>
        public abstract void Dispose();
    }
}
