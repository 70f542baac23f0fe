/*
 * Reads the front's catalog through the plug-in's catalog channel and sets Exportable on each
 * returned group and product from the CatalogItem ticks kept here. Each public call loads the set
 * of ticked ids once; an id without an exportable CatalogItem comes back unticked.
 * GetCatalogStructure marks the whole tree recursively, while the other methods mark only what
 * they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data;
using Oblano.Documents.Collector.Data;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// The front's catalog through the plug-in, with the export ticks kept here.
    /// </summary>
    internal class AssortmentService : IService
    {
        public async Task<IEnumerable<FrontGroupEntity>> GetCatalogStructure()
        {
            var groups = (await ServiceContext.Remote.Catalog.GetCatalogStructure())?.ToList() ?? new List<FrontGroupEntity>();
            MarkExportable(groups, Exportable());
            return groups;
        }

        public async Task<IEnumerable<FrontProductEntity>> GetCategoryContent(Guid category)
        {
            // A null reply stays null here, while a null tree in GetCatalogStructure becomes an
            // empty list.
            var products = (await ServiceContext.Remote.Catalog.GetCategoryContent(category))?.ToList();
            var exportable = Exportable();
            products?.ForEach(x => x.Exportable = exportable.Contains(x.Id));
            return products;
        }

        public async Task<FrontProductEntity> GetFrontProductItem(Guid id)
        {
            var product = await ServiceContext.Remote.Catalog.GetFrontProduct(id);
            if (product != null)
                product.Exportable = Exportable().Contains(id);
            return product;
        }

        private static void MarkExportable(IEnumerable<FrontGroupEntity> groups, ICollection<Guid> exportable)
        {
            foreach (var group in groups)
            {
                group.Exportable = exportable.Contains(group.Id);
                // ToList materializes each child sequence before marking, so if it was lazy the
                // flags land on the very objects the tree keeps.
                group.Products = group.Products?.ToList();
                foreach (var product in group.Products ?? Enumerable.Empty<FrontProductEntity>())
                    product.Exportable = exportable.Contains(product.Id);
                group.Groups = group.Groups?.ToList();
                MarkExportable(group.Groups ?? Enumerable.Empty<FrontGroupEntity>(), exportable);
            }
        }

        /// <summary>
        /// A HashSet keeps each Contains lookup constant-time during the tree walk.
        /// </summary>
        private static ICollection<Guid> Exportable()
        {
            using (var provider = new RepositoryProvider())
                return new HashSet<Guid>(provider.GetRepository<CatalogItem>().Find(x => x.Exportable).Select(x => x.Id));
        }
    }
}
