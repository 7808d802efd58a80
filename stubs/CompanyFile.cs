// Stand-in for the company-file server, which is not in this repo: an in-memory company file that
// holds what it is given and serves it through the interfaces that the validation framework calls.
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Services.API;
using VALNEVIK.Huxley.Services.API.Configuration;

namespace VALNEVIK.Huxley.Stubs
{
    public class ProductProfile : IProductProfile
    {
        public ProductProfile(ComplianceRegion complianceRegion, ProductCode productCode)
        {
            ComplianceRegion = complianceRegion;
            ProductCode = productCode;
        }

        public ComplianceRegion ComplianceRegion { get; private set; }

        public ProductCode ProductCode { get; private set; }
    }

    public class User : IUser
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// A company file in memory. Its application hands out the services of the company file that it
    /// is given; the company-preferences, user-preferences and default-account services are the
    /// company file itself.
    /// </summary>
    public class CompanyFile : IIntCompanyFile, ICompanyPreferencesService, IUserPreferencesService, IDefaultAccountSettingsService
    {
        private readonly List<IAggregateRoot> _entities = new List<IAggregateRoot>();
        private readonly object[] _services;

        public CompanyFile(IProductProfile productProfile, int currentUserId = 1)
        {
            ProductProfile = productProfile;
            RulePolicy = new RulePolicy(productProfile);
            CurrentUser = new User { Id = currentUserId };
            _services = new object[]
            {
                new AccountService(_entities), new CardService(_entities), new JobService(_entities),
                new CategoryService(_entities), new TaxCodeService(_entities), this
            };
        }

        public IProductProfile ProductProfile { get; private set; }

        public RulePolicy RulePolicy { get; private set; }

        public object BRVPolicy
        {
            get { return RulePolicy; }
        }

        public IApplication Application { get; } = new Application();

        public IUser CurrentUser { get; private set; }

        public IAccountingProperties AccountingProperties { get; set; }

        public IDefaultAccountSettingsService DefaultAccountSettingsService
        {
            get { return this; }
        }

        public IIntCompanyPreferences Preferences { get; set; }

        public Dictionary<int, IUserPreferences> UserPreferences { get; } = new Dictionary<int, IUserPreferences>();

        public List<IDefaultAccountSetting> DefaultAccounts { get; } = new List<IDefaultAccountSetting>();

        /// <summary>
        /// Stores an entity, which the entity services then find by its kind and id.
        /// </summary>
        public void Add(IAggregateRoot entity)
        {
            _entities.Add(entity);
        }

        public object GetPreferences()
        {
            return Preferences;
        }

        public IUserPreferences GetPreferences(int userId)
        {
            return UserPreferences.TryGetValue(userId, out var preferences) ? preferences : null;
        }

        public IEnumerable<IDefaultAccountSetting> GetDefaultAccounts()
        {
            return DefaultAccounts;
        }

        internal TService GetService<TService>()
        {
            foreach (var service in _services)
            {
                if (service is TService found)
                {
                    return found;
                }
            }

            throw new NotSupportedException("The company file has no service " + typeof(TService).Name);
        }
    }

    public class Application : IApplication
    {
        public TService CreateService<TService>(ICompanyFile companyFile)
        {
            return ((CompanyFile) companyFile).GetService<TService>();
        }
    }

    /// <summary>
    /// Rule settings by rule name and type name. A rule that is not listed is active and has no
    /// parameters.
    /// </summary>
    public class RulePolicy : ISAPIBRVPolicy, IPolicyResourceSet
    {
        private readonly Dictionary<Tuple<string, string>, RuleInfo> _rules = new Dictionary<Tuple<string, string>, RuleInfo>();

        public RulePolicy(IProductProfile productProfile)
        {
            ProductProfile = productProfile;
        }

        public IProductProfile ProductProfile { get; private set; }

        public IPolicyResourceSet PolicyResourceSet
        {
            get { return this; }
        }

        public void SetRule(string ruleName, string typeName, bool isActive, params RuleParameter[] parameters)
        {
            _rules[Tuple.Create(ruleName, typeName)] = new RuleInfo(isActive, parameters.Length == 0 ? null : parameters);
        }

        public IRuleInfo GetRuleInfo(string ruleName, string typeName)
        {
            return _rules.TryGetValue(Tuple.Create(ruleName, typeName), out var ruleInfo) ? ruleInfo : new RuleInfo(true, null);
        }

        private class RuleInfo : IRuleInfo
        {
            public RuleInfo(bool isActive, IEnumerable<RuleParameter> parameters)
            {
                IsActive = isActive;
                Parameters = parameters;
            }

            public bool IsActive { get; private set; }

            public IEnumerable<RuleParameter> Parameters { get; private set; }
        }
    }
}
