using System.Collections.Generic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API;
using VALNEVIK.Huxley.Services.API.Validation;

namespace VALNEVIK.Huxley.ValidationFramework
{
    /// <summary>
    /// Contract for a single check against one property or a whole object. The manager identifies
    /// rules by Name when applying policy settings, so names should be unique within a region and
    /// edition.
    /// </summary>
    public interface IBusinessRule
    {
        /// <summary>
        /// Gets the name of the business rule.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the name of the affected property.
        /// </summary>
        string PropertyName { get; }

        /// <summary>
        /// Gets the rules Parameters.
        /// </summary>
        IEnumerable<RuleParameter> Parameters { get; }

        /// <summary>
        /// Gets the type of the Rule.
        /// </summary>
        RuleType RuleType { get; }

        /// <summary>
        /// Gets the tag for the rule.
        /// </summary>
        string RuleTag { get; }

        /// <summary>
        /// Gets the severity of the rule.
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// Validates a business object.
        /// </summary>
        /// <param name="businessObject">The business object.</param>
        /// <returns></returns>
        IEnumerable<IValidationResult> ValidateRule(object businessObject);

        /// <summary>
        /// Validates a business object.
        /// </summary>
        /// <param name="businessObject">The business object.</param>
        /// <param name="companyFile">The company file.</param>
        /// <param name="dataSession">The data session for Server-Dependent Validations.</param>
        /// <returns></returns>
        /// <remarks>Only use the DataSession for Validations marked with ServerDependentValidation.</remarks>
        IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession);
        
        /// <summary>
        /// Validates a business object
        /// </summary>
        /// <param name="businessObject">The business object.</param>
        /// <param name="companyFile">The company file.</param>
        /// <param name="dataSession">The data session</param>
        /// <param name="context">Additional context relative to the current request</param>
        /// <returns></returns>
        IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession, IValidationContext context);
        
        /// <summary>
        /// Gets a value indicating whether a rule is active or not.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets a value indicating whether [is server independent].
        /// </summary>
        /// <value><c>true</c> if [is server independent]; otherwise, <c>false</c>.</value>
        bool IsServerIndependent { get; }

        /// <summary>
        /// Gets the validation code failed for an ValidateRule method
        /// </summary>
        ValidationCodes ValidationCode { get; }
    }
}
