namespace VALNEVIK.Huxley.ValidationFramework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.Services.API.Validation;

    /// <summary>
    /// Business rule event arguments 
    /// </summary>
    public class BusinessRuleArgs : EventArgs, IBusinessRuleArgs
    {
        #region Get Public Methods

        /// <summary>
        /// Gets the session that the rule was run in.
        /// </summary>
        public IDataSession DataSession { get; private set; }

        /// <summary>
        /// Gets the company file that the data session was running in (optional)
        /// </summary>
        public ICompanyFile CompanyFile { get; private set; }

        /// <summary>
        /// Gets the optionally supplied validation context
        /// </summary>
        public IValidationContext Context { get; private set; }

        /// <summary>
        /// Gets the rule definition
        /// </summary>
        public IBusinessRule Rule { get; private set; }

        /// <summary>
        /// Gets the validation result
        /// </summary>
        public IValidationResult Result
        {
            // Never null on a fresh instance, since Results is seeded with one entry; it becomes
            // null only if a handler clears the list.
            get { return Results.FirstOrDefault(); }
        }

        /// <summary>
        /// Gets the validation results
        /// </summary>
        public IList<IValidationResult> Results { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BusinessRuleArgs class
        /// </summary>
        public BusinessRuleArgs(IBusinessRule businessRule, ICompanyFile companyFile, IDataSession dataSession, IValidationContext context = null)
        {
            // The context is stored as given; it is null when called directly with the default
            // value, while ValidateRule always supplies one.
            Rule = businessRule;
            CompanyFile = companyFile;
            DataSession = dataSession;
            Context = context;
            // Seeded with one blank ValidationResult so that handlers can write to Result without
            // first adding one; ValidateRule then stamps it with object, field and severity.
            Results = new List<IValidationResult> { new ValidationResult() };
        }
        #endregion
    }
}
