/*
 * Describes a holder of business rules for one object type. Rules are added first, then either a
 * whole object or one named property is checked, with an optional data session and context, giving
 * a sequence of validation results. Type reports the object type served, and ProductProfile
 * exposes the profile from the policy.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.ValidationFramework
{
    public interface IValidationManager
    {
        void AddBusinessRule(IBusinessRule newRule);

        void AddBusinessRules(IEnumerable<IBusinessRule> rules);

        IEnumerable<IBusinessRule> Rules { get; }

        IEnumerable<IValidationResult> ValidateObject(IDomainObject businessObject, IDataSession dataSession = null, Services.API.Validation.IValidationContext context = null);
        
        IEnumerable<IValidationResult> ValidateProperty(IDomainObject businessObject, string propertyName, IDataSession dataSession = null, Services.API.Validation.IValidationContext context = null);

        Type Type { get; }

        IProductProfile ProductProfile { get; }
    }
}
