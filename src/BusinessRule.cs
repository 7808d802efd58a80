namespace VALNEVIK.Huxley.ValidationFramework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Serialization;

    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.Services.API.Validation;
    using VALNEVIK.Huxley.Utilities;
    using VALNEVIK.Huxley.Utilities.Attributes;

    /// <summary>
    /// Business Rule
    /// </summary>
    public class BusinessRule : IBusinessRule
    {
        /// <summary> Whether to use Severity determined by rule function or Rule's Severity
        /// </summary>
        private readonly bool _useFunctionSeverity;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessRule"/> class.
        /// </summary>
        public BusinessRule() : this(null, string.Empty, string.Empty) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessRule"/> class.
        /// </summary>
        /// <param name="ruleHandler"> The rule handler. </param>
        /// <param name="propertyName"> The property name. </param>
        /// <param name="ruleDescription"> The rule description. </param>
        public BusinessRule(BusinessRuleHandler ruleHandler, string propertyName, string ruleDescription) :
            this(ruleHandler, default(Severity), propertyName, ruleDescription, default(RuleType)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessRule"/> class.
        /// </summary>
        /// <param name="ruleHandler"> The rule handler. </param>
        /// <param name="severity"> The rule type severity. </param>
        /// <param name="propertyName"> The property name. </param>
        /// <param name="ruleDescription"> The rule description. </param>
        /// <param name="type"> The rule type. </param>
        public BusinessRule(BusinessRuleHandler ruleHandler, Severity severity, string propertyName, string ruleDescription, RuleType type)
            : this(ruleHandler, severity, propertyName, ruleDescription, type, ValidationCodes.None) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessRule"/> class.
        /// </summary>
        /// <param name="ruleHandler"> The rule handler. </param>
        /// <param name="severity"> The rule type severity. </param>
        /// <param name="propertyName"> The property name. </param>
        /// <param name="ruleDescription"> The rule description. </param>
        /// <param name="type"> The rule type. </param>
        /// <param name="useFunctionSeverity"> Whether to use Severity determined by rule function. 
        /// Otherwise, use the rule's Severity </param>
        /// <param name="validationCode"> A unique validation code for this instance of the business rule</param>
        public BusinessRule(BusinessRuleHandler ruleHandler, Severity severity, string propertyName, string ruleDescription, RuleType type,
            ValidationCodes validationCode, bool useFunctionSeverity = false)
        {
            // A null handler leaves Name, RuleTag and IsServerIndependent unset, so the
            // parameterless constructor yields a rule that IsRuleValid rejects until the XML
            // serializer or a derived class fills them in.
            if (ruleHandler != null)
            {
                var methodInfo = ruleHandler.Method;
                var methodName = methodInfo.Name;

                // Name joins property and handler method, e.g. property "Amount" with method
                // "CheckRange" gives "Amount_CheckRange".
                Name = string.Concat(propertyName, "_", methodName);

              
                // ReflectedType is the type the delegate's method was taken from; only handlers
                // from CommonBusinessRules get a class-qualified tag, so tags from other classes
                // can collide if method names match.
                var ruleClassType = methodInfo.ReflectedType;
                RuleTag = ruleClassType == typeof(CommonBusinessRules) ? ruleClassType.Name + "." + methodName : methodName;
                // A rule counts as server independent only when it comes from CommonBusinessRules
                // and its method, including inherited attributes, carries no
                // ServerDependentValidationAttribute.
                IsServerIndependent = ruleClassType == typeof(CommonBusinessRules)
                    && !methodInfo.GetAttributes<ServerDependentValidationAttribute>(true).Any();
            }

            // Params always starts empty and non-null, so Parameters never returns null unless the
            // setter is given null.
            Params = new List<RuleParameter>();
            RuleHandler = ruleHandler;
            Severity = severity;
            PropertyName = propertyName;
            Description = ruleDescription;
            RuleType = type;
            IsActive = true;
            ValidationCode = validationCode;
            // When false, the rule's own Severity overwrites whatever the handler set on untouched
            // results in ValidateRule.
            _useFunctionSeverity = useFunctionSeverity;
        }

        /// <summary>
        /// A short description of the rule's function
        /// </summary>
        [XmlIgnore]
        [ReadOnly(true)]       
        public virtual string Description { get; private set; }

        #region Properties

        /// <summary>
        /// Validated property's name
        /// </summary>
        [ReadOnly(true)]
        public string PropertyName { get; set; }

        /// <summary>
        /// The validation delegate that is assigned to ValidationHandler
        /// </summary>
        [XmlIgnore]
        public BusinessRuleHandler RuleHandler { get; private set; }

        #endregion

        #region RuleType
        /// <summary>
        /// Used in conjunction with RuleDescriptor to generate an appropriate rule description
        /// </summary>
        [XmlIgnore]
        public RuleType RuleType { get; private set; }

        #endregion

        #region Rule Parameters

        /// <summary>
        /// Sets or returns an array of parameters to pass to the rule
        /// </summary>
        [XmlArray(ElementName = "Parameters"), XmlArrayItem(ElementName = "param")]
        public List<RuleParameter> Params { get; set; }

        /// <summary>
        /// Gets the result Severity
        /// </summary>
        [XmlIgnore]
        public Severity Severity { get; protected set; }

        #endregion

        /// <summary>
        /// Gets a value indicating whether IsActive.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this rule can be run on machines that do not have a connection to the server
        /// ServerIndependent means that it has no dependencies on server logic or data
        /// </summary>
        public bool IsServerIndependent { get; set; }

        /// <summary>
        /// Gets or sets a truly unique code for this rule.
        /// </summary>
        [ReadOnly(true)]
        public ValidationCodes ValidationCode { get; set; }

        #region Get Name

        /// <summary>
        /// Property name must not contain spaces
        /// </summary>
        [ReadOnly(true)]
        public virtual string Name { get; set; }

        #endregion

        #region Get Rule Tag

        /// <summary>
        /// The unique tag for each rule
        /// </summary>
        [XmlIgnore]
        public string RuleTag { get; private set; }

        /// <summary>
        /// Gets the parameters
        /// </summary>
        [XmlIgnore]
        public IEnumerable<RuleParameter> Parameters
        {
            get
            {
                // Returns the live list, not a copy, so callers can cast and change the rule's
                // parameters.
                return Params;
            }
        }
        #endregion

        #region RuleIsValid

        /// <summary>
        /// Performs a check to check if the rule is valid,
        /// </summary>
        /// <returns> True if the rule is valid. </returns>
        private bool IsRuleValid()
        {
            // Check values are valid
            if (!string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(PropertyName) && RuleHandler != null)
            {
                // Name, PropertyName and handler are all required; any one missing makes
                // ValidateRule throw.
                return true;
            }

            return false;
        }

        #endregion

        #region ValidateRule

        /// <summary>
        /// Executes the rule on the object passed through.
        /// </summary>
        /// <param name="businessObject"> The business object being validated. </param>
        /// <param name="companyFile"> The company file. </param>
        /// <param name="dataSession"> The data session. </param>
        /// <returns> A result with the rules validation result and other info. </returns>
        
        public IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession)
        {
            // Passing a null context makes the full overload build a default one from the company
            // file.
            return ValidateRule(businessObject, companyFile, dataSession, null);
        }

        /// <summary>
        /// Executes the rule on the object passed through.
        /// </summary>
        /// <param name="businessObject"> The business object being validated. </param>
        /// <param name="companyFile"> The company file. </param>
        /// <param name="dataSession"> The data session. </param>
        /// <param name="context"></param>
        /// <returns> A result with the rules validation result and other info. </returns>
        /// 
        public IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession,
                                                    IValidationContext context)
        {
            // Checked on every call so that a half-built rule fails with a named exception instead
            // of a bare null dereference inside the handler.
            if (!IsRuleValid())
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidBusinessRuleException,
                                                     "Invalid Business Rule: " + Name);
            }

            if (context == null)
            {
                // If companyFile does not implement IIntCompanyFile, the context is built with
                // null.
                context = new ValidationContext(companyFile as IIntCompanyFile);
            }

            // The args start with one empty result, so a handler that reports nothing still yields
            // one result.
            var businessRuleArgs = new BusinessRuleArgs(this, companyFile, dataSession, context);

            try
            {
                // Only NullReferenceException is rewrapped; any other exception from the handler
                // passes through unchanged.
                RuleHandler(businessObject, businessRuleArgs);
            }
            catch (NullReferenceException nullRefException)
            {
                string errorDetails;
                try
                {
                    // Passing true asks for file and line information, which is only present when
                    // symbol files are available.
                    var trace = new StackTrace(nullRefException, true);
                    // Takes at most the three innermost frames, nearest to where the null was
                    // dereferenced.
                    var frames = ExceptionStackFrameHelper.GetInnerMostFrames(trace, 3);
                    errorDetails = "Uncaught null reference exception in BusinessRule.ValidateRule. Rule Name: " +
                                            Name + " Description: " + Description + " " +
                                            string.Format("ValidationCode: {0} ", ValidationCode) + "Source Info :";
                    
                    foreach (var f in frames)
                    {
                        errorDetails += "File: " + f.GetFileName() + " " + string.Format("Line Number: {0}", f.GetFileLineNumber());
                    }
                }                
                catch (Exception e)
                {
                    // Building the details must not itself throw, or the rule's name would be lost
                    // from the rethrown exception.
                    errorDetails = "Could not get error details " + e.Message;
                }

                // The new exception carries only the message; the original exception and its stack
                // trace are not kept as inner exception.
                throw new NullReferenceException(errorDetails);
            }
            
            foreach (var validationResult in businessRuleArgs.Results)
            {
                // Associated given business object, property, severity with any results
                if (validationResult.BusinessObject == null)
                {
                    validationResult.BusinessObject = businessObject;
                    validationResult.PropertyName = PropertyName;
                    if (!_useFunctionSeverity)
                    {
                        validationResult.Severity = Severity;
                    }
                }
            }

            // Returns the args' own list, so the results stay open to change by the caller.
            return businessRuleArgs.Results;
        }

        /// <summary>
        /// Executes the rule on the object passed through.
        /// </summary>
        /// <param name="businessObject"> The business object being validated. </param>
        /// <returns> A result with the rules validation result and other info. </returns>
        /// 
        public IEnumerable<IValidationResult> ValidateRule(object businessObject)
        {
            // Without a company file or data session, handlers that need them will see nulls in
            // the args.
            return ValidateRule(businessObject, null, null, null);
        }
        #endregion

        #region ToString

        /// <summary>
        /// Retrieves a string containing a textual description of the object.
        /// </summary>
        /// <returns>
        /// A string containing a textual description of the object.
        /// </returns>
        public override string ToString()
        {
            // e.g. "BusinessRule- Amount_CheckRange"; Name is empty when no handler was given.
            return string.Format("{0}- {1}", GetType().Name, Name);
        }
        #endregion
    }
}
