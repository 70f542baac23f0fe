/*
 * Wraps a front-system product for the export tree, exposing its Exportable flag, a readable type
 * label and its barcodes in one string. Barcodes joins each value followed by "; ", so "123" and
 * "456" give "123; 456; ". Null barcodes give null, and an empty list gives an empty string.
 */
using System;
using System.Linq;
using System.Text;
using Oblano.Shared.Contracts.Data.Resto;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер товара из фронт-системы
    /// </summary>
    class FrontProductHolder : Holder<FrontProductEntity>
    {
        #region Fields

        /// <summary>
        /// Not created here; it stays null until a command is assigned through
        /// OnProductEntityChecked.
        /// </summary>
        private RelayCommand _entitycheckedCommand;

        #endregion

        #region Construct and init

        public FrontProductHolder(FrontProductEntity obj) : base(obj)
        {
        }

        #endregion

        internal FrontGroupHolder Group { get; set; }

        public bool Exportable
        {
            get => Entity.Exportable;
            set => SetProperty(value, (o, d) => d.Exportable = o, nameof(Exportable));
        }

        public string Type => ResolveType(Entity.Type);

        /// <summary>
        /// Строка всех штрихкодов
        /// </summary>
        public string Barcodes => Entity.Barcodes?.Aggregate(new StringBuilder(), (builder, s) => builder.Append(s + "; "), builder => builder.ToString());

        public RelayCommand OnProductEntityChecked { get => _entitycheckedCommand; set => SetProperty(ref _entitycheckedCommand, value); }

        /// <summary>
        /// Получает описание типа
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string ResolveType(FrontProductEntityType type)
        {
            // Maps each known product type to its Russian display label, and any value not listed
            // gets the default label.
            switch (type)
            {
                case FrontProductEntityType.Good:
                    return "Товар";
                case FrontProductEntityType.Dish:
                    return "Блюдо";
                case FrontProductEntityType.Service:
                    return "Услуга";
                case FrontProductEntityType.Modifier:
                    return "Модификатор";
                default:
                    return "Неизвестно";
            }
        }
    }
}
