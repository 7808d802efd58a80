/*
 * Reports failure only when some result has Error severity; warnings alone, or an empty sequence,
 * pass.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.ValidationFramework.Assertions
{
    public class CheckForErrorsOnlyStrategy : ICheckValidationResults
    {
        public bool Failed(IEnumerable<IValidationResult> results)
        {
            return results.Any(x => x.Severity == Severity.Error);
        }
    }
}
