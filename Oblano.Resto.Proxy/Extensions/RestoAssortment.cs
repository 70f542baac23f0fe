/*
 * Gets a product's price from the shared price list and falls back to the product's own sale
 * price.
 */
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data;

namespace Oblano.Resto.Proxy.Extensions
{
    internal static class RestoAssortment
    {
        internal static decimal GetPrice(this IProduct product)
        {
            var resultPrice = ServiceFactory.Instance.PriceList.GetPrice(
                product,
                null,
                null,
                null,
                null,
                true);

            // A zero from the price list counts as no price, so a product priced at zero there
            // still gets SalePrice.
            return resultPrice != default(decimal) ? resultPrice : product.SalePrice;
        }
    }
}
