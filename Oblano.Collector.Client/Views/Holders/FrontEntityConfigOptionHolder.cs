/*
 * Wraps a FrontEntityConfigOption whose Value is kept as text on the entity and shown to bindings
 * as a nullable Guid.
 */
using System;
using System.ComponentModel;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Отдельная конфигурация для фронт-объекта
    /// </summary>
    class FrontEntityConfigOptionHolder : Holder<FrontEntityConfigOption>
    {
        #region Construct and init

        public FrontEntityConfigOptionHolder(FrontEntityConfigOption obj, PropertyChangedEventHandler subs) : base(obj, subs)
        {
        }

        #endregion

        public Guid Id
        {
            get => Entity.Id;
            set => SetProperty(value, (o, d) => d.Id = o, nameof(Id));
        }

        public Guid? Value
        {
            // Null or empty text reads as no value, and other text goes through Guid.Parse, which
            // throws FormatException for non-Guid text. The setter writes the Guid's default
            // string form or null.
            get => string.IsNullOrEmpty(Entity.Value) ? (Guid?)null : Guid.Parse(Entity.Value);
            set => SetProperty(value, (o, d) => d.Value = o.HasValue ? o.Value.ToString() : null, nameof(Value));
        }
    }
}
