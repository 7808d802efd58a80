/*
 * Declares one check that decides whether a sequence of validation results counts as failed.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.ValidationFramework.Assertions
{
    public interface ICheckValidationResults
    {
        bool Failed(IEnumerable<IValidationResult> results);
    }
}
