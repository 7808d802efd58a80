/*
 * Exercises ValidationManager through its untyped IValidationManager interface, together with the
 * strategies that decide whether results block. CustomerRules registers three rules on Customer,
 * one with a handler that lowers its own result to a warning. The tests check which failures come
 * back, in what order and severity, and how a single property or a context ignoring warnings
 * narrows them. They also check which inputs throw.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ValidationFramework.Assertions;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    public class ValidationManagerTests
    {
        /// <summary>
        /// A domain object that is not a Customer, used to show the typed manager rejects other
        /// types.
        /// </summary>
        private class Other : IDomainObject
        {
        }

        /// <summary>
        /// An error rule whose handler reports a warning of its own.
        /// </summary>
        private static bool WarnsOnLowerCase(object businessObject, BusinessRuleArgs e)
        {
            // Setting the result's severity before delegating overrides the Error severity the
            // rule was registered with, as the expectations below show.
            e.Result.Severity = Severity.Warning;
            return CommonBusinessRules.UpperCaseRequired(businessObject, e);
        }

        private class CustomerRules : BusinessRuleCollection<Customer>
        {
            public CustomerRules()
            {
                Add(new BusinessRule(CommonBusinessRules.StringRequired, "Name", ""));
                // Registered as Error with ValidationCodes.None and a final true flag; its
                // effective severity comes from the handler.
                Add(new BusinessRule(WarnsOnLowerCase, Severity.Error, "Name", "", default(RuleType), ValidationCodes.None, true));
                // No minimum is given; the failure text below reports Parameter: 0, so -1 fails
                // and 5 passes.
                Add(new BusinessRule(CommonBusinessRules.DecimalMinValue, Severity.Warning, "CreditLimit", "", default(RuleType)));
            }
        }

        [Fact]
        public void ManagerValidatesObjectsAndProperties()
        {
            // A null company file suffices because none of these rules look anything up.
            var typed = new ValidationManager<Customer>((ICompanyFile) null);
            typed.AddBusinessRules(new CustomerRules().Rules);
            IValidationManager manager = typed;

            Assert.Empty(manager.ValidateObject(new Customer { Name = "ANN", CreditLimit = 5 }));

            var customer = new Customer { Name = "", CreditLimit = -1 };
            // An empty name fails the required rule but raises nothing from the upper-case rule;
            // failures come back in rule order.
            var failures = manager.ValidateObject(customer).ToList();
            Assert.Equal(new[] { ValidationCodes.BusinessRuleStringRequired, ValidationCodes.BusinessRuleDecimalMinValue },
                failures.Select(x => x.Code));
            Assert.Equal("Severity: Warning, Object: " + customer + ", PropertyName: CreditLimit, Code: BusinessRuleDecimalMinValue, Parameter: 0",
                failures[1].ToString());

            // Only rules on CreditLimit run, so the name failure is not repeated.
            Assert.Equal(new[] { "CreditLimit" }, manager.ValidateProperty(customer, "CreditLimit").Select(x => x.PropertyName));

            customer.Name = "ann";
            // "ann" now passes the required rule but draws the handler's warning, alongside the
            // credit limit warning.
            Assert.Equal(new[] { Severity.Warning, Severity.Warning }, manager.ValidateObject(customer).Select(x => x.Severity));
            var context = new ValidationContext(null) { IgnoreWarnings = true };
            // IgnoreWarnings drops both warnings, leaving no results.
            Assert.Empty(manager.ValidateObject(customer, null, context));

            // A null object is reported as an application exception with the NullReference code,
            // while a wrong type fails with a cast exception.
            Assert.Equal(ExceptionCodes.NullReference, Assert.Throws<HuxleyApplicationException>(() => manager.ValidateObject(null)).Code);
            Assert.Throws<InvalidCastException>(() => manager.ValidateObject(new Other()));
        }

        [Fact]
        public void StrategyDecidesWhetherResultsBlock()
        {
            // Results built without a severity act as errors in the checks below.
            var warning = new[] { new ValidationResult(ValidationCodes.UpperCaseRequired, Severity.Warning) };
            var error = new[] { new ValidationResult(ValidationCodes.UpperCaseRequired) };

            // Create(true) lets warnings through but still fails on errors; Create(false) fails on
            // both.
            Assert.False(ValidationStrategyFactory.Create(true).Failed(warning));
            Assert.True(ValidationStrategyFactory.Create(true).Failed(error));
            Assert.True(ValidationStrategyFactory.Create(false).Failed(warning));
            Assert.True(ValidationStrategyFactory.Create(false).Failed(error));
        }
    }
}
