using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Oblano.Collector.Client.Views
{
    /// <summary>
    /// Wraps an entity for binding; a property set through it writes the entity and tells the subscriber given
    /// at construction.
    /// </summary>
    internal abstract class Holder<T> : ViewModelBase, IHolder<T>
    {
        protected Holder(T entity)
        {
            Entity = entity;
        }

        protected Holder(T entity, PropertyChangedEventHandler subscriber) : this(entity)
        {
            PropertyChanged += subscriber;
        }

        /// <summary>
        /// Replacing the entity (with the one the service returns) tells no one, so it is not saved again.
        /// </summary>
        public T Entity { get; set; }

        protected void SetProperty<TValue>(TValue value, Action<TValue, T> setter, string propertyName)
        {
            setter(value, Entity);
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// A holder with the holders of its children, for the trees.
    /// </summary>
    internal abstract class HierarchicalHolder<T, TItem> : Holder<T>
    {
        private ObservableCollection<TItem> items = new ObservableCollection<TItem>();

        protected HierarchicalHolder(T entity) : base(entity)
        {
        }

        protected HierarchicalHolder(T entity, PropertyChangedEventHandler subscriber) : base(entity, subscriber)
        {
        }

        public ObservableCollection<TItem> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }
    }
}
