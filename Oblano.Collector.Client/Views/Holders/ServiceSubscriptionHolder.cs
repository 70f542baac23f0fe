/*
 * Wraps a service subscription for the tree and the editor. Each setter writes the entity and
 * raises PropertyChanged, which reaches the handler passed to the constructor.
 */
using System;
using System.ComponentModel;
using Oblano.Shared.Contracts.Data.Service;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер подписки с её магазинами
    /// </summary>
    internal class ServiceSubscriptionHolder : HierarchicalHolder<ServiceSubscription, ServiceStoreHolder>
    {
        public ServiceSubscriptionHolder(ServiceSubscription obj, PropertyChangedEventHandler subs) : base(obj, subs)
        {
        }

        public string Name
        {
            get => Entity.Name;
            // The lambda takes the new value first and the entity second, as Holder.SetProperty
            // passes them. Unlike ViewModelBase.SetProperty, it notifies even when the value is
            // unchanged.
            set => SetProperty(value, (o, d) => d.Name = o, nameof(Name));
        }

        public Guid Token
        {
            get => Entity.Token;
            set => SetProperty(value, (o, d) => d.Token = o, nameof(Token));
        }

        /// <summary>
        /// The export flag maps to the subscription's Active field.
        /// </summary>
        public bool Exportable
        {
            get => Entity.Active;
            set => SetProperty(value, (o, d) => d.Active = o, nameof(Exportable));
        }
    }
}
