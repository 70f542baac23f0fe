// Stand-in of the POS front's Resto.* entity API (the host program of the plug-in, not rebuilt here):
// only the entity types and members that the plug-in calls, over the in-memory model of Model.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Resto.CashServer.Services.Data.Documents;
using Resto.CashServer.Services.Data.Discounts;
using Resto.CashServer.Services.Data.Orders;
using Resto.CashServer.Services.Payments;
using Resto.Data;
using Resto.Framework.Common;

namespace Resto.Data
{
    public enum ProductType { GOODS, DISH, MODIFIER, SERVICE }

    public enum TaxationSystem { COMMON }
}

namespace Resto.Framework.Common
{
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second) { First = first; Second = second; }
        public TFirst First { get; }
        public TSecond Second { get; }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Resto.CashServer.Services.Data.Documents
{
    public enum DocumentType { None, CashReceipt }
}

namespace Resto.CashServer.Services.Data.Discounts
{
    public enum DiscountSource { Custom }

    public interface IDiscountItem
    {
        IBaseDiscountType Type { get; }
        decimal Sum { get; }
    }

    public interface ISimpleDiscountItem : IDiscountItem
    {
        void SetSum(decimal sum);
    }
}

namespace Resto.CashServer.Services.Data
{
    public interface IEntity
    {
        Guid Id { get; }
        string Name { get; }
        bool Deleted { get; }
    }

    public interface IMeasuringUnit { string Name { get; } }

    public interface ITaxCategory { decimal VatPercent { get; } }

    public interface IProductGroup : IEntity
    {
        IProductGroup Parent { get; }
        IEnumerable<IProduct> ChildProducts { get; }
    }

    public interface IProduct : IEntity
    {
        IProductGroup Parent { get; }
        IEnumerable<Pair<string, IMeasuringUnit>> Barcodes { get; }
        ProductType Type { get; }
        string Description { get; }
        IMeasuringUnit MeasuringUnit { get; }
        ITaxCategory TaxCategory { get; }
        decimal SalePrice { get; }
    }

    public interface IUser : IEntity
    {
        string Pin { get; }
        bool IsEmployee { get; }
        string MainRole { get; }
    }

    public interface ICashRegister : IEntity
    {
        string FriendlyName { get; }
    }

    public interface IPaymentType : IEntity { }

    public interface IConfigurablePaymentType : IPaymentType
    {
        DocumentType DocumentType { get; }
    }

    public interface IBaseDiscountType : IEntity
    {
        IDiscountItem CreateDiscountItem(DiscountSource source, IAuthData auth);
    }

    public interface IRemovalType : IEntity { }

    public interface IOrderType : IEntity { }

    public interface ITable : IEntity
    {
        int Num { get; }
    }

    public interface IRestaurantSection : IEntity
    {
        IEnumerable<ITable> Tables { get; }
    }

    public interface ITerminal { string Name { get; } }

    public interface IReturnProductData
    {
        IProduct Dish { get; }
        decimal Price { get; }
        decimal Amount { get; }
        decimal Nds { get; }
        decimal Sum { get; }
    }

    /// <summary>Base of the model's entities, read from the model file.</summary>
    public class Entity : IEntity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Deleted { get; set; }
    }

    public class MeasuringUnit : IMeasuringUnit { public string Name { get; set; } }

    public class TaxCategory : ITaxCategory { public decimal VatPercent { get; set; } }

    public class ProductGroup : Entity, IProductGroup
    {
        [JsonProperty("parent")] public Guid? ParentId { get; set; }
        [JsonIgnore] public IProductGroup Parent => ParentId == null ? null : ServiceFactory.Model.Get<IProductGroup>(ParentId.Value);
        [JsonIgnore] public IEnumerable<IProduct> ChildProducts => ServiceFactory.Model.Products.Where(x => x.ParentId == Id);
    }

    public class Product : Entity, IProduct
    {
        [JsonProperty("parent")] public Guid? ParentId { get; set; }
        [JsonIgnore] public IProductGroup Parent => ParentId == null ? null : ServiceFactory.Model.Get<IProductGroup>(ParentId.Value);
        [JsonProperty("barcodes")] public List<string> BarcodeList { get; set; } = new List<string>();
        [JsonIgnore] public IEnumerable<Pair<string, IMeasuringUnit>> Barcodes => BarcodeList.Select(x => new Pair<string, IMeasuringUnit>(x, MeasuringUnit));
        public ProductType Type { get; set; }
        public string Description { get; set; }
        [JsonProperty("measure")] public string Measure { get; set; }
        [JsonIgnore] public IMeasuringUnit MeasuringUnit => new MeasuringUnit { Name = Measure };
        [JsonProperty("vat")] public decimal? Vat { get; set; }
        [JsonIgnore] public ITaxCategory TaxCategory => Vat == null ? null : new TaxCategory { VatPercent = Vat.Value };
        /// <summary>The price list's price; zero when the product is not in the price list.</summary>
        public decimal Price { get; set; }
        public decimal SalePrice { get; set; }
        /// <summary>The stop-list amount; null when the product is not on the stop list.</summary>
        public decimal? Stop { get; set; }
    }

    public class User : Entity, IUser
    {
        public string Pin { get; set; }
        [JsonProperty("employee")] public bool IsEmployee { get; set; }
        [JsonProperty("role")] public string MainRole { get; set; }
    }

    public class CashRegister : Entity, ICashRegister
    {
        [JsonIgnore] public string FriendlyName => Name;
        public bool Default { get; set; }
        public bool Virtual { get; set; }
        public bool ZeroCashOnClose { get; set; }
    }

    public class PaymentType : Entity, IConfigurablePaymentType
    {
        public bool PayOnWaiter { get; set; }
        public bool Cash { get; set; }
        public DocumentType DocumentType { get; set; }
    }

    public class DiscountType : Entity, IBaseDiscountType
    {
        public IDiscountItem CreateDiscountItem(DiscountSource source, IAuthData auth) => new SimpleDiscountItem { Type = this };
    }

    public class SimpleDiscountItem : ISimpleDiscountItem
    {
        public IBaseDiscountType Type { get; set; }
        public decimal Sum { get; private set; }
        public void SetSum(decimal sum) => Sum = sum;
    }

    public class RemovalType : Entity, IRemovalType { }

    public class OrderType : Entity, IOrderType { }

    public class Table : Entity, ITable
    {
        public int Num { get; set; }
    }

    public class RestaurantSection : Entity, IRestaurantSection
    {
        [JsonProperty("tables")] public List<Table> TableList { get; set; } = new List<Table>();
        [JsonIgnore] public IEnumerable<ITable> Tables => TableList;
    }

    public class Terminal : ITerminal { public string Name { get; set; } }
}
