/*
 * Models an order with a number and an injected repository; Save hands the order itself to that
 * repository.
 */
using System;

namespace Shop.Model
{
    public class Order
    {
        private readonly IRepository _Repository;

        public Order(int number, IRepository repository)
        {
            Number = number;
            _Repository = repository;
        }

        public int Number { get; set; }

        public decimal Total(decimal price, int count)
        {
            return price * count;
        }

        public void Save()
        {
            _Repository.Save(this);
        }

        /// <summary>
        /// Private, so GeneratorTests expects the generated test never to mention it.
        /// </summary>
        private void Audit()
        {
        }
    }
}
