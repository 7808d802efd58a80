/*
 * Counts a result sequence as failed when any entry has Error or Warning severity, so warnings
 * block just like errors; an empty sequence passes.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.ValidationFramework.Assertions
{
    public class TreatWarningsAsErrorsStrategy : ICheckValidationResults
    {
        public bool Failed(IEnumerable<IValidationResult> results)
        {
            return results.Any(x => x.Severity.In(new[] { Severity.Error, Severity.Warning }));
        }
    }
}
