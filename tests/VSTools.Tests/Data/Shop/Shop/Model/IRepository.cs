/*
 * Declares the single storage operation an order uses: saving an order.
 */
namespace Shop.Model
{
    public interface IRepository
    {
        void Save(Order order);
    }
}
