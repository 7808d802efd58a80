using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    /// <summary>
    /// A caller's domain type that the tests validate.
    /// </summary>
    public class Customer : IBusinessObject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal CreditLimit { get; set; }

        public int? AccountId { get; set; }

        public int? CardId { get; set; }
    }
}
