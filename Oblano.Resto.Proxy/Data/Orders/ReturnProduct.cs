/*
 * Immutable holder for one returned dish line. The constructor stores the dish, price, amount, Nds
 * and sum once, and the IReturnProductData getters return them unchanged.
 */
using Resto.CashServer.Services.Data;

namespace Oblano.Resto.Proxy.Data.Orders
{
    /// <summary>
    /// Represents returned dish item
    /// </summary>
    public class ReturnProduct : IReturnProductData
    {
        /// <summary>
        /// No value is checked or derived here, so Sum is kept exactly as passed and is not
        /// computed from Price and Amount.
        /// </summary>
        public ReturnProduct(IProduct dish, decimal price, decimal amount, decimal nds, decimal sum)
        {
            Dish = dish;
            Price = price;
            Amount = amount;
            Nds = nds;
            Sum = sum;
        }

        #region IReturnProductData Members

        public IProduct Dish { get; }

        public decimal Price { get; }

        public decimal Amount { get; }

        public decimal Nds { get; }

        public decimal Sum { get; }

        #endregion
    }
}
