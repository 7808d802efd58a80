/*
 * Holds a fixed snapshot of a business rule's name, tag, property, parameters and server
 * independence, plus the object type it applies to. One constructor reads these from a rule; the
 * other copies another descriptor but swaps in a new type and property name.
 */
namespace VALNEVIK.Huxley.ValidationFramework
{
    using System;
    using System.Collections.Generic;

    using VALNEVIK.Huxley.API.Core.Validation;

    [Serializable]
    public class BusinessRuleDescriptor : IBusinessRuleDescriptor
    {
        public string RuleName { get; private set; }

        public Type ObjectType { get; private set; }

        public string PropertyName { get; private set; }

        public string RuleTag { get; private set; }

        public IEnumerable<RuleParameter> Parameters { get; private set; }

        public bool IsServerIndependent { get; private set; }

        public BusinessRuleDescriptor(Type type, IBusinessRule rule)
        {
            RuleName = rule.Name;
            ObjectType = type;
            PropertyName = rule.PropertyName;
            RuleTag = rule.RuleTag;
            // Copying into a new list means later additions to the rule's parameter list do not
            // show here; a null sequence makes the List constructor throw.
            Parameters = new List<RuleParameter>(rule.Parameters);
            IsServerIndependent = rule.IsServerIndependent;
        }

        public BusinessRuleDescriptor(IBusinessRuleDescriptor other, Type type, string propertyName)
        {
            RuleName = other.RuleName;
            // Only the type and property name come from the arguments; every other value is copied
            // from the source descriptor.
            ObjectType = type;
            PropertyName = propertyName;
            RuleTag = other.RuleTag;
            Parameters = new List<RuleParameter>(other.Parameters);
            IsServerIndependent = other.IsServerIndependent;
        }

    }
}
