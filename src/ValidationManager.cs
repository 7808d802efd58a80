using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API;
using VALNEVIK.Huxley.Services.API.Configuration;
using VALNEVIK.Huxley.Services.API.Validation;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.ValidationFramework
{
    /// <summary>
    /// Holds the business rules for one domain type T and runs them, applying activation flags and
    /// parameters from the BRV policy.
    /// </summary>
    public class ValidationManager<T> : IValidationManager where T : class, IDomainObject
    {
        //note: data in this static becomes stale if the brv policy on server changes while this object is still alive.
        private static ConcurrentDictionary<Tuple<ComplianceRegion, ProductCode, string>, BusinessRule> _rulesCache =
            new ConcurrentDictionary<Tuple<ComplianceRegion, ProductCode, string>, BusinessRule>();

        private readonly ICompanyFile _companyFile;
        private readonly IList<IBusinessRule> _ruleList = new List<IBusinessRule>();
        private readonly object _lockingObj = new object();

        protected ISAPIBRVPolicy BrvPolicy { get; private set; }

        protected IList<IBusinessRule> RuleList
        {
            get { return _ruleList; }
        }

        public ValidationManager(ISAPIBRVPolicy policy)
        {
            BrvPolicy = policy;
        }

        internal ValidationManager(ICompanyFile companyFile, ConcurrentDictionary<Tuple<ComplianceRegion, ProductCode, string>, BusinessRule> cacheDictionary) : this(companyFile)
        {
            // Replaces the static cache for every instance of this T, not only for this one.
            _rulesCache = cacheDictionary;
        }

        /// <summary>
        /// With a null company file, both the rule cache and the policy are skipped, and rules keep
        /// their default activation.
        /// </summary>
        public ValidationManager(ICompanyFile companyFile)
        {
            _companyFile = companyFile;

            if (companyFile != null)
            {
                BrvPolicy = (ISAPIBRVPolicy) companyFile.BRVPolicy;
            }

        }

        /// <summary>
        /// Adds the collection of BusinessRules to the manager.
        /// </summary>
        /// <param name="rules">The rules.</param>
        public void AddBusinessRules(IEnumerable<IBusinessRule> rules)
        {
            _ruleList.AddRange(rules);
        }

        /// <summary>
        /// Adds a BusinessRule to the manager.
        /// </summary>
        /// <param name="newRule">The rule.</param>
        public void AddBusinessRule(IBusinessRule newRule)
        {
            _ruleList.Add(newRule);
        }

        public IEnumerable<IBusinessRule> Rules
        {
            get
            {
                // Policy settings have to be applied before the IsActive filter, otherwise rules
                // would be filtered on stale flags.
                UpdateAllRulesWithParams();
                return RuleList.Where(r => r.IsActive);
            }
        }

        /// <summary>
        /// Validates an object against all of it's business rules.
        /// </summary>
        /// <param name="businessObject">The object to check.</param>
        /// <param name="dataSession">The server connection.</param>
        /// <param name="context">The business rule validation context.</param>
        /// <returns>A collection of <see cref="IValidationResult">ValidationResults</see>. >The collection may be empty.</returns> 
        /// <exception cref="IncorrectTypeException">Thrown if the object is not correct type for this ValidationManager.</exception>
        public IEnumerable<IValidationResult> ValidateObject(IDomainObject businessObject, IDataSession dataSession = null, IValidationContext context = null)
        {
            // A wrong object type throws InvalidCastException at this cast.
            return ValidateBusinessRules((T)businessObject, dataSession, context);
        }

        /// <summary>
        /// Validates a property against all of it's business rules.
        /// </summary>
        /// <param name="businessObject">The object with the property to check.</param>
        /// <param name="propertyName">The property being checked</param>
        /// <param name="dataSession">The server connection. Leave null if data connection is unavailable</param>
        /// <param name="context">The business rule validation context.</param>
        /// <returns>A collection of <see cref="IValidationResult">ValidationResults</see>. The collection may be empty.</returns>
        /// <exception cref="IncorrectTypeException">Thrown if the object is not correct type for this ValidationManager.</exception>
        public IEnumerable<IValidationResult> ValidateProperty(IDomainObject businessObject, string propertyName, IDataSession dataSession = null, IValidationContext context = null)
        {
            return ValidateBusinessRule((T)businessObject, propertyName, dataSession, context);
        }

        public Type Type
        {
            get { return typeof (T); }
        }

        /// <summary>
        /// Validates an object against all of it's business rules.
        /// </summary>
        /// <param name="businessObject"></param>
        /// <param name="dataSession">The server connection.</param>
        /// <param name="context">The business rule validation context.</param>
        /// <returns>A collection of <see cref="IValidationResult">ValidationResults</see>. The collection may be empty.</returns>
        public IEnumerable<IValidationResult> ValidateBusinessRules(T businessObject, IDataSession dataSession, IValidationContext context)
        {
            // An empty property name means every active rule runs.
            return ValidateBusinessRule(businessObject, string.Empty, dataSession, context);
        }

        /// <summary>
        /// Validates an object's property against a business rule.
        /// </summary>
        /// <param name='businessObject'>The Object that the property is attached to.</param>
        /// <param name="propertyName">The business rule being checked</param>
        /// <param name="dataSession">The server connection.</param>
        /// <param name="context">The business rule validation context.</param>
        /// <returns>A collection of <see cref="IValidationResult">ValidationResults</see>. The collection may be empty.</returns> 
        /// <exception cref="IncorrectTypeException">Thrown if the object is not correct type for this ValidationManager.</exception>
        public IEnumerable<IValidationResult> ValidateBusinessRule(T businessObject, string propertyName, IDataSession dataSession, IValidationContext context)
        {
            if (businessObject == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.NullReference);
            }

            // The fallback context gets a null company file if _companyFile does not implement
            // IIntCompanyFile.
            context ??= new ValidationContext(_companyFile as IIntCompanyFile);

            // 1 - Allow caller to specify a rule OR specify all rules, e.g. when saving
            // Filter rules by property name, this will be blank when saving so all rules will run
            var rulesList = !string.IsNullOrEmpty(propertyName) ? Rules.Where(r => r.PropertyName == propertyName) : Rules;
            
            // 2 - Filter - if ignoring warnings, select on errors only and discard warnings
            if (context.IgnoreWarnings)
            {
                rulesList = rulesList.Where(r => r.Severity != Severity.Warning);
            }

            // 3 - Validate each rule and grab results where one or more ValidationCodes are non-zero
            //     and where, if ignoring warnings, the result isn't a warning
            var resultList = new List<IValidationResult>();
            foreach (var rule in rulesList)
            {
                // Results are filtered a second time because a rule that is not a warning can
                // still return warning results.
                var ruleResults = rule.ValidateRule(businessObject, _companyFile, dataSession, context).
                              Where(r => r.Code != ValidationCodes.None && ! (context.IgnoreWarnings && r.Severity == Severity.Warning));
                
                resultList.AddRange(ruleResults);
            }

            return resultList;
        }

        /// <summary>
        /// Returns the <see cref="IProductProfile">ProductProfile</see> from the BrvPolicy.
        /// </summary>
        public IProductProfile ProductProfile
        {
            get { return BrvPolicy.PolicyResourceSet.ProductProfile; }
        }

        /// <summary>
        /// Updates just the given rule with its params.
        /// </summary>
        protected void UpdateRuleWithParams(IBusinessRule rule)
        {
            BusinessRule cachedRule;

            Tuple<ComplianceRegion, ProductCode, string> key = null;

            if (_companyFile != null)
            {
                key = new Tuple<ComplianceRegion, ProductCode, string>(
                    _companyFile.ProductProfile.ComplianceRegion, _companyFile.ProductProfile.ProductCode,
                        rule.Name);

                if (_rulesCache.TryGetValue(key, out cachedRule))
                {
                    // Assumes every rule derives from BusinessRule; any other IBusinessRule
                    // implementation throws here.
                    var ruleToUpdate = (BusinessRule) rule;
                    ruleToUpdate.IsActive = cachedRule.IsActive;
                    // The cached Params list is shared by reference between rule instances, not
                    // copied.
                    ruleToUpdate.Params = cachedRule.Params;

                    return;
                }
            }

            if (BrvPolicy != null)
            {
                cachedRule = (BusinessRule) rule;
                // Looked up by rule name and the short type name of T.
                var ruleInfo = BrvPolicy.GetRuleInfo(rule.Name, typeof(T).Name);
                cachedRule.IsActive = ruleInfo.IsActive;

                if (ruleInfo.Parameters != null)
                {
                    // Parameters are appended. Calling this twice on the same rule adds them
                    // twice, which the once-only flag in UpdateAllRulesWithParams prevents.
                    cachedRule.Params.AddRange(ruleInfo.Parameters);

                    if (key != null)
                    {
                        // Only rules that have parameters are cached. Rules without parameters
                        // query the policy again in every new manager.
                        _rulesCache[key] = cachedRule;
                    }
                }
            }
        }

        /// <summary>
        /// All business rule parameters are only updated from the policy once per validation manager instance.
        /// </summary>
        protected virtual void UpdateAllRulesWithParams()
        {
            // The lock stops two threads from applying parameters at the same time and adding them
            // twice.
            lock (_lockingObj)
            {
                if (!_rulesUpdatedWithParameters)
                {
                    foreach (var rule in RuleList)
                    {
                        UpdateRuleWithParams(rule);
                    }

                    _rulesUpdatedWithParameters = true;
                }
            }
        }

        private bool _rulesUpdatedWithParameters;
    }
}
