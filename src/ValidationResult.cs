using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using System.Text;

namespace VALNEVIK.Huxley.ValidationFramework
{
    /// <summary>
    /// Result of one rule check. Code None means the check passed, and the manager drops such
    /// results.
    /// </summary>
    public class ValidationResult : IValidationResult
    {
        /// <summary>
        /// A default result has code None and severity Error, so it counts as a pass.
        /// </summary>
        public ValidationResult()
            : this(ValidationCodes.None)
        { 
             
        }

        public ValidationResult(ValidationCodes code, Severity severity = Severity.Error)
        {
            Code = code;
            Severity = severity;
        }

        /// <summary>
        /// Gets or sets the results severity.
        /// </summary>
        /// <value>The severity.</value>
        public Severity Severity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the business object the validation failures apply to.
        /// </summary>
        public object BusinessObject
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the the property the validation failures apply to.
        /// </summary>
        public string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public ValidationCodes Code
        {
            get; 
            set;
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public object[] Parameters
        {
            get; 
            set;
        }

        /// <summary>
        /// Text for diagnostics; null members show as empty.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append("Severity: " + Severity.ToString());
            sb.Append(", Object: " + BusinessObject);
            sb.Append(", PropertyName: " + PropertyName);
            sb.Append(", Code: " + Code.ToString());
            if (Parameters != null)
            {
                foreach (var param in Parameters)
                {
                    sb.Append(", Parameter: " + param);
                }
            }
            
            return sb.ToString();
        }
    }
}
