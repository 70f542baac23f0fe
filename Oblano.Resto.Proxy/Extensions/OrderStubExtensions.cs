/*
 * Turns front-order positions into product entities by looking up each position's Product
 * reference through the server entities manager, one position at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Oblano.Shared.Contracts.Data.Resto;
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data;

namespace Oblano.Resto.Proxy.Extensions
{
    public static class OrderStubExtensions
    {
        public static IProduct ToProduct(this FrontOrderPosition orderPosition, IServerEntitiesManager entManager)
        {
            return entManager.TryGet<IProduct>(orderPosition.Product);
        }

        public static IEnumerable<IProduct> ToProducts(this IEnumerable<FrontOrderPosition> positions, IServerEntitiesManager entManager)
        {
            // Select is deferred, so the lookups run only when the result is enumerated, and again
            // on each enumeration.
            return positions.Select(x => x.ToProduct(entManager));
        }
    }
}
