/*
 * Validates one customer, read from the command line, against four rules and prints the outcome.
 * Main builds an in-memory company file with accounts 7 and 8 and a 10-character limit on Customer
 * names. It then hands that file to a ValidationManager, adds the CustomerRules, validates the
 * customer and prints each result followed by Blocked or Passed.
 */
using System;
using System.Globalization;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Stubs;
using VALNEVIK.Huxley.ValidationFramework.Assertions;

namespace VALNEVIK.Huxley.ValidationFramework.Example
{
    /// <summary>
    /// A caller's domain type.
    /// </summary>
    public class Customer : IBusinessObject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal CreditLimit { get; set; }

        public int? AccountId { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CustomerRules : BusinessRuleCollection<Customer>
    {
        public CustomerRules()
        {
            Add(new BusinessRule(CommonBusinessRules.StringRequired, "Name", "A customer has a name"));
            Add(new BusinessRule(CommonBusinessRules.StringMaxLength, "Name", "The name fits the policy's length"));
            Add(new BusinessRule(CommonBusinessRules.DecimalMinValue, "CreditLimit", "The credit limit is not negative"));
            Add(new BusinessRule(CommonBusinessRules.AccountIdExists, "AccountId", "The account is in the company file"));
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            decimal creditLimit = 0;
            int accountId = 0;
            // The credit limit is parsed with the invariant culture and NumberStyles.Number, so
            // 1,500.25 reads as 1500.25 on any machine; the account id is parsed with the current
            // culture.
            if (args.Length != 3 || !decimal.TryParse(args[1], NumberStyles.Number, CultureInfo.InvariantCulture, out creditLimit)
                || !int.TryParse(args[2], out accountId))
            {
                Console.WriteLine("Usage: dotnet run --project example -- NAME CREDIT_LIMIT ACCOUNT_ID");
                return 1;
            }

            // The stand-in company file holds accounts 7 and 8 and limits names to 10 characters.
            var companyFile = new CompanyFile(new ProductProfile(ComplianceRegion.Australia, ProductCode.Accounting));
            companyFile.Add(new Account { Id = 7 });
            companyFile.Add(new Account { Id = 8 });
            // The policy is keyed by rule name and type name, here Customer, and a rule with no
            // entry stays active with no parameters.
            companyFile.RulePolicy.SetRule("Name_StringMaxLength", nameof(Customer), true, new RuleParameter { Name = "Length", Value = "10" });

            var manager = new ValidationManager<Customer>(companyFile);
            manager.AddBusinessRules(new CustomerRules().Rules);

            var customer = new Customer { Name = args[0], CreditLimit = creditLimit, AccountId = accountId };
            // Listed once so that the same results are both printed and passed to Failed.
            var results = manager.ValidateObject(customer).ToList();
            foreach (var result in results)
            {
                Console.WriteLine(result);
            }

            Console.WriteLine(ValidationStrategyFactory.Create(false).Failed(results) ? "Blocked" : "Passed");
            // Returns 0 whether the customer passed or was blocked; only a usage error gives 1.
            return 0;
        }
    }
}
