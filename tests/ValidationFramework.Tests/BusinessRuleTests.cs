using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    public class BusinessRuleTests
    {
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

            Assert.Equal(ValidationCodes.None, Assert.Single(rule.ValidateRule(new Customer { Name = "Ann" })).Code);

            Assert.Equal("Name_StringRequired", rule.Name);
            Assert.Equal("CommonBusinessRules.StringRequired", rule.RuleTag);
            Assert.True(rule.IsServerIndependent);
            Assert.False(new BusinessRule(CommonBusinessRules.AccountIdExists, "AccountId", "").IsServerIndependent);
        }

        [Fact]
        public void RuleWithoutHandlerThrows()
        {
            var exception = Assert.Throws<HuxleyApplicationException>(() => new BusinessRule().ValidateRule(new Customer()));
            Assert.Equal(ExceptionCodes.InvalidBusinessRuleException, exception.Code);
        }

        [Fact]
        public void NullReferenceInHandlerNamesTheRule()
        {
            var rule = new BusinessRule(ThrowsNullReference, "Name", "");

            var exception = Assert.Throws<NullReferenceException>(() => rule.ValidateRule(new Customer()).ToList());
            Assert.Contains("Name_ThrowsNullReference", exception.Message);
        }
    }
}
