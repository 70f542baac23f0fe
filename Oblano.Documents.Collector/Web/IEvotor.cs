/*
 * Declares the cloud API as a RestEase interface, together with the JSON shapes it sends and
 * receives, each property bound to its wire name by JsonProperty. The collector uses the search
 * routes to mirror stores and devices, the product routes to push and delete catalog items per
 * store, and the documents route to pull receipts for a time window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestEase;

namespace Oblano.Documents.Collector.Web
{
    /// <summary>
    /// The cloud API's v1 routes that the collector calls; the subscription token goes in the X-Authorization header.
    /// </summary>
    [BasePath("api/v1/inventories")]
    public interface IEvotor
    {
        /// <summary>
        /// Every request carries this value in the header, so one proxy serves one subscription.
        /// </summary>
        [Header("X-Authorization")]
        Guid ApiKey { get; set; }

        [Get("stores/search")]
        Task<List<EvotorStore>> GetStores();

        [Get("devices/search")]
        Task<List<EvotorDevice>> GetDevices();

        [Post("stores/{store}/products")]
        Task PushProducts([Path] Guid store, [Body] IEnumerable<EvotorProduct> products);

        /// <summary>
        /// The ids go out as repeated query parameters; for two products that is ?id=A&amp;id=B.
        /// </summary>
        [Delete("stores/{store}/products")]
        Task DeleteProducts([Path] Guid store, [Query("id")] IEnumerable<Guid> products);

        [Get("stores/{store}/products")]
        Task<List<EvotorProduct>> GetProducts([Path] Guid store);

        /// <summary>
        /// since and until are Unix seconds, as DocumentsExchangeService computes them from its
        /// DateTime window.
        /// </summary>
        [Get("stores/{store}/documents")]
        Task<List<EvotorDocument>> GetDocuments([Path] Guid store, [Query("since")] long since, [Query("until")] long until);
    }

    public class EvotorStore
    {
        [JsonProperty("uuid")] public Guid Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("address")] public string Address { get; set; }
    }

    public class EvotorDevice
    {
        [JsonProperty("uuid")] public Guid Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("store_id")] public Guid StoreId { get; set; }
    }

    public class EvotorProduct
    {
        [JsonProperty("uuid")] public Guid Id { get; set; }
        [JsonProperty("group")] public bool Group { get; set; }
        [JsonProperty("parent_id")] public Guid? ParentId { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("price")] public float Price { get; set; }
        [JsonProperty("quantity")] public float Quantity { get; set; }
        [JsonProperty("measure_name")] public string Measure { get; set; }
        [JsonProperty("allow_to_sell")] public bool AllowToSell { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("barcodes")] public IEnumerable<string> Barcodes { get; set; }
    }

    public class EvotorDocument
    {
        [JsonProperty("uuid")] public Guid Id { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("number")] public string Number { get; set; }
        [JsonProperty("device_id")] public Guid DeviceId { get; set; }
        [JsonProperty("close_date")] public DateTime CloseDate { get; set; }
        [JsonProperty("result_sum")] public float ResultSum { get; set; }
        [JsonProperty("positions")] public List<EvotorPosition> Positions { get; set; } = new List<EvotorPosition>();
        [JsonProperty("payments")] public List<EvotorPayment> Payments { get; set; } = new List<EvotorPayment>();
    }

    public class EvotorPosition
    {
        /// <summary>
        /// A position need not refer to a product, so ProductId may be null and is stored that way.
        /// </summary>
        [JsonProperty("product_id")] public Guid? ProductId { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("quantity")] public float Quantity { get; set; }
        [JsonProperty("price")] public float Price { get; set; }
        [JsonProperty("sum")] public float Sum { get; set; }
        [JsonProperty("result_sum")] public float ResultSum { get; set; }
    }

    public class EvotorPayment
    {
        /// <summary>
        /// This is kept as a string here, and DocumentsExchangeService maps it to PaymentType when
        /// storing.
        /// </summary>
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("sum")] public float Sum { get; set; }
    }
}
