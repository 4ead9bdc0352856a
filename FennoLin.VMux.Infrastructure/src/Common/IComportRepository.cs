/*
 * Defines a disposable lookup of communication ports by name that exposes them as an observable
 * collection and raises Update when that set changes.
 */
using FennoLin.VMux.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FennoLin.VMux.Infrastructure.Common
{
    public interface IComportRepository : IDisposable
    {
        ICommunication GetComPort(string name);

        ObservableCollection<ICommunication> ComPorts { get; }

        IEnumerable<string> GetComportNames();

        event EventHandler<ComportCollectionChangedArgs> Update;
    }
}
