/*
 * Checks BusinessRule from the outside with xUnit. It covers what one ValidateRule call returns,
 * how a rule's name, tag and server independence are formed, and which exceptions a missing or
 * throwing handler raises. It also checks how GetPropertyValue finds properties and when a
 * handler's own severity is kept. Base and Derived supply public, inherited and explicitly
 * implemented properties, and the two static handlers stand in for rule methods.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    public class BusinessRuleTests
    {
        private interface IHasCode
        {
            string Code { get; }
        }

        private class Base : IHasCode
        {
            public string Title { get; set; } = "base title";

            /// <summary>
            /// Explicit, so Code is not a public property of Base, yet the Code case below expects
            /// GetPropertyValue to find it.
            /// </summary>
            string IHasCode.Code
            {
                get { return "explicit code"; }
            }
        }

        private class Derived : Base
        {
            public string Own { get; set; } = "own";

            // A non-public write-only property has no getter for the explicit-property fallback.
            private string Note { set { } }
        }

        /// <summary>
        /// Sets a Warning on the result, so the last test can see whether the rule keeps it or puts
        /// back its own Error.
        /// </summary>
        private static bool SetsWarning(object businessObject, BusinessRuleArgs e)
        {
            e.Result.Code = ValidationCodes.UpperCaseRequired;
            e.Result.Severity = Severity.Warning;
            return false;
        }

        private static bool ThrowsNullReference(object businessObject, BusinessRuleArgs e)
        {
            throw new NullReferenceException();
        }

        [Fact]
        public void RuleFromCommonBusinessRulesValidatesAnObject()
        {
            var rule = new BusinessRule(CommonBusinessRules.StringRequired, Severity.Warning, "Name", "Name is required", default(RuleType));
            var customer = new Customer { Name = "" };

            var failure = Assert.Single(rule.ValidateRule(customer));
            Assert.Equal(ValidationCodes.BusinessRuleStringRequired, failure.Code);
            Assert.Same(customer, failure.BusinessObject);
            Assert.Equal("Name", failure.PropertyName);
            Assert.Equal(Severity.Warning, failure.Severity);

            // A pass still gives exactly one result, with the code None, not an empty sequence.
            Assert.Equal(ValidationCodes.None, Assert.Single(rule.ValidateRule(new Customer { Name = "Ann" })).Code);

            // The name joins the property and the handler method, Name and StringRequired, while
            // the tag joins the class and the method.
            Assert.Equal("Name_StringRequired", rule.Name);
            Assert.Equal("CommonBusinessRules.StringRequired", rule.RuleTag);
            Assert.True(rule.IsServerIndependent);
            Assert.False(new BusinessRule(CommonBusinessRules.AccountIdExists, "AccountId", "").IsServerIndependent);
        }

        [Fact]
        public void RuleWithoutHandlerThrows()
        {
            // Assert.Throws needs exactly this type, and it must come from the call itself, with
            // no enumeration of the results.
            var exception = Assert.Throws<HuxleyApplicationException>(() => new BusinessRule().ValidateRule(new Customer()));
            Assert.Equal(ExceptionCodes.InvalidBusinessRuleException, exception.Code);
        }

        [Fact]
        public void NullReferenceInHandlerNamesTheRule()
        {
            var rule = new BusinessRule(ThrowsNullReference, "Name", "");

            var exception = Assert.Throws<NullReferenceException>(() => rule.ValidateRule(new Customer()).ToList());
            // The message has to name the rule, here Name_ThrowsNullReference.
            Assert.Contains("Name_ThrowsNullReference", exception.Message);
        }
    
        [Theory]
        [InlineData("Own", "own")]
        [InlineData("Title", "base title")]
        [InlineData("Code", "explicit code")]
        public void GetPropertyValueReadsPublicInheritedAndExplicitProperties(string propertyName, string value)
        {
            Assert.Equal(value, new Derived().GetPropertyValue(propertyName));
        }

        [Fact]
        public void GetPropertyValueOfMissingPropertyThrows()
        {
            // An unknown property name gives a NullReferenceException rather than a framework
            // exception.
            Assert.Throws<NullReferenceException>(() => new Derived().GetPropertyValue("Missing"));
        }

        [Theory]
        [InlineData(true, Severity.Warning)]
        [InlineData(false, Severity.Error)]
        public void HandlerSeverityKeptOnlyWithUseFunctionSeverity(bool useFunctionSeverity, Severity severity)
        {
            var rule = new BusinessRule(SetsWarning, Severity.Error, "Name", "", default(RuleType), ValidationCodes.None, useFunctionSeverity);

            // With the flag the handler's Warning survives; without it the rule's Error replaces
            // it.
            Assert.Equal(severity, Assert.Single(rule.ValidateRule(new Customer())).Severity);
        }
    }
}
