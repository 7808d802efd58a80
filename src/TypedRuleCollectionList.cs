namespace VALNEVIK.Huxley.ValidationFramework
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Deserialized List of Collections
    /// </summary>
    [XmlRoot("BusinessRules")]
    public class TypedRuleCollectionList
    {
        /// <summary>
        /// Gets the list of rules
        /// </summary>
        [XmlElement("Type")]
        public List<TypedRuleCollection> Collections
        {
            // Without a setter, each Type element is appended to this preconstructed list during
            // deserialization.
            get { return _collections; }
        }

        private readonly List<TypedRuleCollection> _collections = new List<TypedRuleCollection>();
    }
}
