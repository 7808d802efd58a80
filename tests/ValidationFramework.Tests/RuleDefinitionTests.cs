/*
 * Checks how business rule definitions move between XML and objects. A TypedRuleCollectionList
 * holds one TypedRuleCollection per type name, each with a list of rules. The shared XmlSerializer
 * reads a hand-written document into that shape, then writes a list built in code and reads it
 * back. BusinessRuleDescriptor takes a snapshot of a rule's name, tag, property, parameters and
 * target type, and can be retargeted to another type and property.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VALNEVIK.Huxley.API.Core.Validation;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    public class RuleDefinitionTests
    {
        /// <summary>
        /// The first rule sets every element; the second gives only name and property so the
        /// defaults for IsActive and IsServerIndependent can be checked. Each Type element's name
        /// attribute becomes the collection's TypeName, and param elements inside Parameters become
        /// rule parameters.
        /// </summary>
        private const string Document = @"<BusinessRules>
  <Type name=""Customer"">
    <Rules>
      <Rule>
        <Name>Name_StringMaxLength</Name>
        <PropertyName>Name</PropertyName>
        <ValidationCode>UpperCaseRequired</ValidationCode>
        <Parameters><param><Name>Length</Name><Value>10</Value></param></Parameters>
        <IsActive>false</IsActive>
        <IsServerIndependent>true</IsServerIndependent>
      </Rule>
    </Rules>
  </Type>
  <Type name=""Supplier"">
    <Rules>
      <Rule><Name>AccountId_AccountIdExists</Name><PropertyName>AccountId</PropertyName></Rule>
    </Rules>
  </Type>
</BusinessRules>";

        /// <summary>
        /// One serializer for the list type serves every test; both reading and writing go through
        /// it.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(TypedRuleCollectionList));

        [Fact]
        public void RuleDefinitionsReadFromXml()
        {
            var list = (TypedRuleCollectionList) Serializer.Deserialize(new StringReader(Document));

            Assert.Equal(new[] { "Customer", "Supplier" }, list.Collections.Select(x => x.TypeName));
            var rule = Assert.Single(list.Collections[0].Rules);
            Assert.Equal("Name_StringMaxLength", rule.Name);
            Assert.Equal("Name", rule.PropertyName);
            // The ValidationCode text is parsed to the enum member of the same name.
            Assert.Equal(ValidationCodes.UpperCaseRequired, rule.ValidationCode);
            var parameter = Assert.Single(rule.Parameters);
            Assert.Equal(("Length", "10"), (parameter.Name, parameter.Value));
            Assert.False(rule.IsActive);
            Assert.True(rule.IsServerIndependent);
            var other = Assert.Single(list.Collections[1].Rules);
            // Omitted elements leave IsActive true and IsServerIndependent false.
            Assert.Equal(("AccountId_AccountIdExists", "AccountId", true, false), (other.Name, other.PropertyName, other.IsActive, other.IsServerIndependent));
        }

        [Fact]
        public void RuleDefinitionsWrittenFromCodeReadBack()
        {
            // The long constructor takes severity, property, an empty string, rule type and
            // validation code; a non-default code lets the round trip show the value survives.
            var rule = new BusinessRule(CommonBusinessRules.StringMaxLength, Severity.Error, "Name", "", default(RuleType), ValidationCodes.UpperCaseRequired);
            rule.Params.Add(new RuleParameter { Name = "Length", Value = "10" });
            var collection = new TypedRuleCollection { TypeName = "Customer" };
            collection.Rules.Add(rule);
            var list = new TypedRuleCollectionList();
            list.Collections.Add(collection);
            var writer = new StringWriter();

            Serializer.Serialize(writer, list);
            // Writes the list to text and parses it straight back, expecting one collection with
            // one rule.
            var read = Assert.Single(Assert.Single(((TypedRuleCollectionList) Serializer.Deserialize(new StringReader(writer.ToString()))).Collections).Rules);

            // Name, property, code and both flags must come back unchanged.
            Assert.Equal((rule.Name, rule.PropertyName, rule.ValidationCode, rule.IsActive, rule.IsServerIndependent),
                (read.Name, read.PropertyName, read.ValidationCode, read.IsActive, read.IsServerIndependent));
            // The parameter added through Params comes back with its value as the string "10".
            Assert.Equal("10", Assert.Single(read.Params).Value);
        }

        [Fact]
        public void DescriptorSnapshotsARule()
        {
            var rule = new BusinessRule(CommonBusinessRules.StringMaxLength, "Name", "");
            rule.Params.Add(new RuleParameter { Name = "Length", Value = "10" });

            // The descriptor copies the parameter list when built, so the parameter added on the
            // next line does not appear in it.
            var descriptor = new BusinessRuleDescriptor(typeof(Customer), rule);
            rule.Params.Add(new RuleParameter { Name = "Other", Value = "1" });

            // RuleName joins the property and the method name, RuleTag names the declaring class
            // and method, and a rule built with the short constructor counts as server
            // independent.
            Assert.Equal(("Name_StringMaxLength", "CommonBusinessRules.StringMaxLength", "Name", true, typeof(Customer)),
                (descriptor.RuleName, descriptor.RuleTag, descriptor.PropertyName, descriptor.IsServerIndependent, descriptor.ObjectType));
            Assert.Equal("10", Assert.Single(descriptor.Parameters).Value);

            // Retargeting keeps name and tag but takes the new type and property, so the rule name
            // still reads Name_StringMaxLength.
            var retargeted = new BusinessRuleDescriptor(descriptor, typeof(string), "Title");
            Assert.Equal(("Name_StringMaxLength", "CommonBusinessRules.StringMaxLength", "Title", typeof(string)),
                (retargeted.RuleName, retargeted.RuleTag, retargeted.PropertyName, retargeted.ObjectType));
            // The parameter objects themselves are shared between the two descriptors, not copied.
            Assert.Same(descriptor.Parameters.Single(), retargeted.Parameters.Single());
        }
    }
}
