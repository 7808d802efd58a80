/*
 * Builds in-memory company files holding a few accounts and cards, then checks three paths that
 * consult them. ValidationManager runs existence rules whose ids are looked up in the file. It
 * also applies the file's rule policy while rules are added and reports the file's product
 * profile. ValidationContext reads objects, existence answers and user preferences from the file,
 * lets callers inject objects and existence answers that take precedence, and offers a key-value
 * cache.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Services.API;
using VALNEVIK.Huxley.Services.API.EntityServices;
using VALNEVIK.Huxley.Stubs;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    /// <summary>
    /// The jobs that reach the company file: existence checks, the rule policy and the validation context.
    /// </summary>
    public class CompanyFileTests
    {
        /// <summary>
        /// Empty preferences type; the tests only compare instances by reference, so it needs no
        /// members.
        /// </summary>
        private class UserPreferences : IUserPreferences
        {
        }

        [Fact]
        public void ExistenceChecksAskTheCompanyFile()
        {
            var companyFile = new CompanyFile(new ProductProfile(ComplianceRegion.Australia, ProductCode.Accounting));
            companyFile.Add(new Account { Id = 7 });
            companyFile.Add(new Card { Id = 3 });
            var manager = new ValidationManager<Customer>(companyFile);
            // Existence rules carry only the property name; the ids are checked against the
            // company file the manager was built with.
            manager.AddBusinessRule(new BusinessRule(CommonBusinessRules.AccountIdExists, "AccountId", ""));
            manager.AddBusinessRule(new BusinessRule(CommonBusinessRules.CardIdExists, "CardId", ""));

            Assert.Empty(manager.ValidateObject(new Customer { AccountId = 7, CardId = 3 }));
            // The test expects a null account id and a zero card id to pass, so empty ids are not
            // reported as missing.
            Assert.Empty(manager.ValidateObject(new Customer { AccountId = null, CardId = 0 }));

            // Swapping the ids makes both lookups miss: the file holds account 7 and card 3 only,
            // so account 3 and card 7 each yield one failure, listed in the order the rules were
            // added.
            var failures = manager.ValidateObject(new Customer { AccountId = 3, CardId = 7 }).ToList();
            Assert.Equal(new[] { "AccountId", "CardId" }, failures.Select(x => x.PropertyName));
            Assert.All(failures, x => Assert.Equal(ValidationCodes.EntityIdDoesNotExist, x.Code));
        }

        [Fact]
        public void RulePolicyTurnsRulesOffAndGivesParameters()
        {
            var profile = new ProductProfile(ComplianceRegion.NewZealand, ProductCode.Basics);
            var companyFile = new CompanyFile(profile);
            // Policy entries are keyed by rule name, formed as property name, underscore and rule
            // method name, together with the type name; false turns StringRequired off for
            // Customer.
            companyFile.RulePolicy.SetRule("Name_StringRequired", "Customer", false);
            // This entry stays active and supplies a Length parameter of "3", given as a string.
            companyFile.RulePolicy.SetRule("Name_StringMaxLength", "Customer", true, new RuleParameter { Name = "Length", Value = "3" });
            var maxLength = new BusinessRule(CommonBusinessRules.StringMaxLength, "Name", "");
            var manager = new ValidationManager<Customer>(companyFile);
            // The policy is applied while rules are added, so the test expects the disabled rule
            // to be left out and the kept rule object to receive the parameter.
            manager.AddBusinessRules(new[] { new BusinessRule(CommonBusinessRules.StringRequired, "Name", ""), maxLength });

            Assert.Same(maxLength, Assert.Single(manager.Rules));
            // Reading Rules a second time yields the same single rule.
            Assert.Same(maxLength, Assert.Single(manager.Rules));
            Assert.Single(maxLength.Params);
            // An empty name now passes: the required rule is gone and a length of 0 is within 3.
            Assert.Empty(manager.ValidateObject(new Customer { Name = "" }));
            // "Annie" has 5 characters, over the limit of 3, so exactly one failure results.
            var failure = Assert.Single(manager.ValidateObject(new Customer { Name = "Annie" }));
            Assert.Equal(ValidationCodes.BusinessRuleStringMaxLength, failure.Code);
            // The string parameter "3" comes back on the result as the integer 3.
            Assert.Equal(new object[] { 3 }, failure.Parameters);
            Assert.Same(profile, manager.ProductProfile);
        }

        [Fact]
        public void ValidationContextLooksUpAndCaches()
        {
            // The second argument, 5, matches the UserPreferences key whose entry the context
            // later returns; the entry under 6 shows that other keys are not picked.
            var companyFile = new CompanyFile(new ProductProfile(ComplianceRegion.Australia, ProductCode.Basics), 5);
            var stored = new Account { Id = 7 };
            companyFile.Add(stored);
            companyFile.Add(new Card { Id = 4 });
            var preferences = new UserPreferences();
            companyFile.UserPreferences[5] = preferences;
            companyFile.UserPreferences[6] = new UserPreferences();

            var context = new ValidationContext(companyFile);
            // With nothing injected, the lookup passes a null service and finds the object stored
            // in the company file.
            Assert.Same(stored, context.GetObjectById<ISAPIAccountService, IAccount>(null, 7));
            Assert.Same(preferences, context.UserPreferences);

            context = new ValidationContext(companyFile);
            var injected = new Account { Id = 7 };
            context.InjectObjectIntoContext<IAccount>(injected);
            // The injected account has the same id 7 as the stored one, and the test expects the
            // injected one to be returned instead.
            Assert.Same(injected, context.GetObjectById<ISAPIAccountService, IAccount>(null, 7));

            context.InjectObjectExistsIntoContext<ICard>(3, true);
            // Card 4 is in the company file, yet ItemExists reports the injected false; card 3 is
            // absent from the file but reported as present.
            context.InjectObjectExistsIntoContext<ICard>(4, false);
            Assert.True(context.ItemExists<ISAPICardService, ICard>(null, 3));
            Assert.False(context.ItemExists<ISAPICardService, ICard>(null, 4));

            // The cache hands back the value stored under the same key.
            context.SaveInCache("key", 42);
            Assert.True(context.TryGetFromCache("key", out var cached));
            Assert.Equal(42, cached);
        }
    }
}
