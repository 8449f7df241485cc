/*
 * Holds two constructors and nullable, list and dictionary members, whose types GeneratorTests
 * checks the generated names and defaults against; the constructors keep nothing, IsPaid returns
 * false and Note returns an empty string.
 */
using System.Collections.Generic;

namespace Shop.Model.Sales
{
    public class Invoice
    {
        public Invoice(List<Order> orders, string note, bool? paid)
        {
        }

        public Invoice(IRepository repository, double rate, long count)
        {
        }

        public int? Count { get; set; }

        public IList<Order> Orders { get; private set; }

        public Dictionary<string, Order> Lines { get; set; }

        public bool IsPaid()
        {
            return false;
        }

        public string Note()
        {
            return "";
        }
    }
}
