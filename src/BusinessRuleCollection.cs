namespace VALNEVIK.Huxley.ValidationFramework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;

    /// <summary>
    /// A collection of rules
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BusinessRuleCollection<T> : List<BusinessRule> where T : IBusinessObject
    {
        /// <summary>
        /// Retrieves the ValidationRuleInfoList's CompanyClassType
        /// </summary>
        public Type Type { get { return typeof(T); } }

        /// <summary>
        /// Gets a list of the actual rules.
        /// </summary>
        public IEnumerable<IBusinessRule> Rules
        {
            get
            {
                // Safe cast, since every element is a BusinessRule, which implements
                // IBusinessRule; the sequence is lazy and reflects later changes to the list.
                return this.Cast<IBusinessRule>();
            }
        }
    }
}
