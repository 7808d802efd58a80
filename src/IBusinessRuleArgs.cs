using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.ValidationFramework
{
    /// <summary>
    /// Arguments handed to a rule hook: the rule, its single result and its result list.
    /// </summary>
    public interface IBusinessRuleArgs
    {
        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <value>The rule.</value>
        IBusinessRule Rule
        {
            get;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        IValidationResult Result { get; }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>The results.</value>
        IList<IValidationResult> Results { get; }
    }
}
