/*
 * Wraps a ServiceDevice for the device list, pairing the entity with a configuration holder that
 * is kept beside it, not inside the entity.
 */
using System.ComponentModel;
using Oblano.Shared.Contracts.Data.Service;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер кассового устройства
    /// </summary>
    internal class ServiceDeviceHolder : Holder<ServiceDevice>
    {
        #region Construct and init

        public ServiceDeviceHolder(ServiceDevice obj, PropertyChangedEventHandler subs) : base(obj, subs)
        {
        }

        #endregion

        private FrontEntityConfigHolder _configHolder;

        public bool Exportable
        {
            // Exportable is the device's Active flag under another name, and both reading and
            // writing go to Entity.Active.
            get => Entity.Active;
            set => SetProperty(value, (o, d) => d.Active = o, nameof(Exportable));
        }

        public string Name
        {
            get => Entity.Name;
            set => SetProperty(value, (val, obj) => obj.Name = val, nameof(Name));
        }

        public FrontEntityConfigHolder Config
        {
            get => _configHolder;
            set => SetProperty(ref _configHolder, value);
        }
    }
}
