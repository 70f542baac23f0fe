/*
 * Exposes the wrapped entity of a holder that raises property-change notifications.
 */
using System.ComponentModel;

namespace Oblano.Collector.Client.Views
{
    internal interface IHolder<T> : INotifyPropertyChanged
    {
        T Entity { get; }
    }
}
