// Stand-in of the POS front's data (the host program of the plug-in, not rebuilt here): the in-memory model that
// the front stand-in's services work on, read from a JSON file (see sample-front.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.OperationalCash;
using Resto.CashServer.Services.Data.Orders;

namespace Resto.CashServer.Services
{
    public class FrontModel
    {
        public List<ProductGroup> Groups { get; set; } = new List<ProductGroup>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<User> Users { get; set; } = new List<User>();
        public List<CashRegister> CashRegisters { get; set; } = new List<CashRegister>();
        public List<PaymentType> PaymentTypes { get; set; } = new List<PaymentType>();
        public List<DiscountType> DiscountTypes { get; set; } = new List<DiscountType>();
        public List<RemovalType> RemovalTypes { get; set; } = new List<RemovalType>();
        public List<OrderType> OrderTypes { get; set; } = new List<OrderType>();
        public List<RestaurantSection> Sections { get; set; } = new List<RestaurantSection>();
        public bool MainCash { get; set; } = true;
        public bool ExplicitOperationalDay { get; set; }

        [JsonIgnore] public DateTime? OperationalDayOpened { get; set; }
        [JsonIgnore] public List<Order> Orders { get; } = new List<Order>();
        [JsonIgnore] public List<CafeSession> Sessions { get; } = new List<CafeSession>();
        [JsonIgnore] public HashSet<Guid> PersonalSessions { get; } = new HashSet<Guid>();
        [JsonIgnore] public List<Storno> Stornos { get; } = new List<Storno>();
        [JsonIgnore] public List<XElement> Printed { get; } = new List<XElement>();
        [JsonIgnore] public int XReportsPrinted { get; set; }

        [JsonIgnore]
        public IEnumerable<Entity> Entities => Groups.Cast<Entity>().Concat(Products).Concat(Users).Concat(CashRegisters).Concat(PaymentTypes)
            .Concat(DiscountTypes).Concat(RemovalTypes).Concat(OrderTypes).Concat(Sections).Concat(Sections.SelectMany(x => x.TableList));

        public T Get<T>(Guid id) where T : class => Entities.FirstOrDefault(x => x.Id == id) as T;

        public static FrontModel Read(string path) => JsonConvert.DeserializeObject<FrontModel>(File.ReadAllText(path));
    }
}
