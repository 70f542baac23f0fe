namespace Oblano.Resto.Proxy.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using global::Resto.CashServer.Services;
    using global::Resto.CashServer.Services.Data;
    using global::Resto.Data;

    using Shared.Contracts.Data.Resto;
    using Shared.Contracts.Resto;

    /// <summary>
    /// PerSession gives each client session its own instance. Exception details go back to the
    /// caller in faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = false)]
    internal class AssortmentService : IFrontAssortmentService
    {
        /// <summary>
        /// Получение дерева каталога
        /// </summary>
        /// <returns>Элементы верхнего уровня дерева с вложенной структурой</returns>
        public Task<IEnumerable<FrontGroupEntity>> GetCatalogStructure()
        {
            // The tree is lazy. Group queries, child groups and product lists run only when the
            // caller enumerates them, for example during serialization.
            return Task.FromResult(GetCategoryStructure());
        }

        /// <summary>
        /// Получение содержимого указанной категории каталога
        /// </summary>
        /// <param name="category">Идентификатор категории</param>
        /// <returns>Содержимое категории каталога</returns>
        public Task<IEnumerable<FrontProductEntity>> GetCategoryContent(Guid category)
        {
            // An unknown category id gives a null product group, so the task result is null, not
            // an empty list.
            var productGroup = ServiceFactory.Instance.ServerEntities.TryGet<IProductGroup>(category);

            // Unlike the tree, this uses ChildProducts directly and does not filter out deleted
            // products. Those products are reported with Allowed set to false.
            return Task.FromResult(productGroup?.ChildProducts.Select(ToProduct));
        }

        /// <summary>
        /// Получение товара по идентификатору
        /// </summary>
        /// <param name="id">Идентификатор товара</param>
        /// <returns>Товар</returns>
        public Task<FrontProductEntity> GetFrontProduct(Guid id)
        {
            var product = ServiceFactory.Instance.ServerEntities.TryGet<IProduct>(id);

            return Task.FromResult(product == null ? null : ToProduct(product));
        }

        /// <summary>
        /// Получение структуры категорий
        /// </summary>
        /// <param name="parent">Идентификатор родительской категории</param>
        /// <returns>Доступные категории по указанному родителю из корня дерева</returns>
        private static IEnumerable<FrontGroupEntity> GetCategoryStructure(Guid? parent = null)
        {
            // A null parent selects root groups, meaning groups whose Parent is null. Each level
            // recurses through child ids, so every group fetches all not-deleted groups and
            // products again.
            return ServiceFactory.Instance.ServerEntities
                                 .GetAllNotDeleted<IProductGroup>()
                                 .Where(x => parent == null ? x.Parent == null : x.Parent?.Id == parent)
                                 .Select(x => new FrontGroupEntity
                                                  {
                                                      Id = x.Id,

                                                      Name = x.Name,

                                                      Groups = GetCategoryStructure(x.Id),

                                                      Products = GetProductCategoryContent(x.Id)
                                                  });
        }

        /// <summary>
        /// Получение товаров категории
        /// </summary>
        /// <param name="parent">Идентификатор родительской категории</param>
        /// <returns>Товары, принадлежащие указанной категории или корню дерева</returns>
        private static IEnumerable<FrontProductEntity> GetProductCategoryContent(Guid? parent = null)
        {
            return ServiceFactory.Instance.ServerEntities
                                 .GetAllNotDeleted<IProduct>()
                                 .Where(x => parent == null ? x.Parent == null : x.Parent?.Id == parent)
                                 .Select(ToProduct);
        }

        /// <summary>
        /// Получение объекта продукта фронта из объекта продукта iiko
        /// </summary>
        /// <param name="product">Продукт iiko</param>
        /// <returns>Продукт фронта</returns>
        private static FrontProductEntity ToProduct(IProduct product)
        {
            // Price and Quantity are narrowed from decimal to float, so precision can be lost.
            // Allowed reflects the Deleted flag only, not the stop list.
            return new FrontProductEntity
                       {
                           Id = product.Id,

                           Name = product.Name,

                           Price = (float)GetPrice(product),

                           Barcodes = product.Barcodes.Select(pair => pair.First),

                           Type = GetEntityType(product),

                           Allowed = !product.Deleted,

                           Description = product.Description,

                           Measure = product.MeasuringUnit.Name,

                           Tax = product.TaxCategory?.VatPercent ?? 0M,

                           Quantity = (float)GetProductAmount(product)
                       };
        }

        /// <summary>
        /// Получение типа товара фронта по типу товара iiko
        /// </summary>
        /// <param name="product">Продукт iiko</param>
        /// <returns>Тип товара</returns>
        private static FrontProductEntityType GetEntityType(IProduct product)
        {
            // Any product type not listed here is reported as Goods.
            if (product.Type == ProductType.DISH)
            {
                return FrontProductEntityType.Dish;
            }

            if (product.Type == ProductType.GOODS)
            {
                return FrontProductEntityType.Good;
            }

            if (product.Type == ProductType.MODIFIER)
            {
                return FrontProductEntityType.Modifier;
            }

            if (product.Type == ProductType.SERVICE)
            {
                return FrontProductEntityType.Service;
            }

            return FrontProductEntityType.Good;
        }

        /// <summary>
        /// Получение остатка позиции меню по внутреннему идентификатору
        /// </summary>
        /// <param name="product">Продукт iiko</param>
        /// <returns>Остаток на складе</returns>
        private static decimal GetProductAmount(IProduct product)
        {
            // The whole stop list is fetched and turned into a dictionary for every product.
            // ToDictionary throws if two entries share a product id.
            var stopList = ServiceFactory.Instance.StopList.GetStopList()
                                         .ToDictionary(x => x.Key.Id, x => x.Value.Amount);

            // A product missing from the stop list reports 0. The value is the stop-list amount,
            // not general warehouse stock.
            return !stopList.ContainsKey(product.Id) ? 0M : stopList[product.Id];
        }

        /// <summary>
        /// Получение цены продукта с учётом прайс-листа по текущему времени
        /// </summary>
        /// <param name="product">Продук iiko</param>
        /// <returns>Цена позиции меню</returns>
        private static decimal GetPrice(IProduct product)
        {
            // The price comes from the price list as of the current moment, so repeated calls can
            // differ.
            return ServiceFactory.Instance.PriceList.GetPrice(product);
        }
    }
}
