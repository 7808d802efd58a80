namespace VALNEVIK.Huxley.ValidationFramework
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using VALNEVIK.Huxley.API.Core;

    /// <summary>
    /// Uniform type interface for describing rules
    /// </summary>
    public class TypedRuleCollection
    {
        #region Properties

        /// <summary>
        /// Gets or sets the type name
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the name of the service
        /// </summary>
        [XmlIgnore]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets the list of rules.
        /// </summary>
        [XmlArray("Rules"), XmlArrayItem("Rule", typeof(BusinessRule))]
        public List<BusinessRule> Rules
        {
            // Getter only: the XML serializer fills the Rules list already created here instead of
            // replacing it.
            get
            {
                return _rules;
            }
        }

        /// <summary>
        /// Created eagerly so that deserialization and callers never see a null list.
        /// </summary>
        private readonly List<BusinessRule> _rules = new List<BusinessRule>();
        #endregion
    }
}
