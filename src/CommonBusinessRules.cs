#region

using System;
using System.Data.SqlTypes;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.API.EntityServices;

#endregion

namespace VALNEVIK.Huxley.ValidationFramework
{
  /// <summary>
  /// Each rule reads one property named by the rule, returns false on failure and then sets
  /// e.Result.Code, and sometimes sets the limit in e.Result.Parameters. Passing rules leave the
  /// result untouched.
  /// </summary>
  public static class CommonBusinessRules
  {
    public static bool StringRequired(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string) businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Empty fails but whitespace-only passes. StringRequiredNotWhitespace rejects that too.
      if (string.IsNullOrEmpty(stringValue))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringRequired);
        return false;
      }

      return true;
    }

    public static bool StringRequiredNotWhitespace(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string) businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (string.IsNullOrWhiteSpace(stringValue))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringRequiredNotWhitespace);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Validates that a property value can satisfy a string has no numeric characters check.  For it to fail, 
    /// a number must be present
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>False if the string satisfies the string contains numeric rule, true otherwise</returns>
    public static bool StringNoNumericCharacters(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (!string.IsNullOrEmpty(stringValue))
      {
        foreach (char c in stringValue)
        {
          // Char.IsNumber also matches non-ASCII digits and numeric symbols such as fractions, not
          // only 0 to 9.
          if (Char.IsNumber(c))
          {
            e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringNoNumericCharacters);
            return false;
          }
        }        
      }

      return true;
    }

    /// <summary>
    /// Validates that a property value can satisfy a string does not begin with a space check.  For it to fail, 
    /// the first character of the string must be a space.
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>False if the string does not satisfy the string does not start with a space rule, true otherwise</returns>
    public static bool StringNoLeadingSpaces(object businessObject, BusinessRuleArgs e)
    {
      var passCheck = true;

      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (!string.IsNullOrEmpty(stringValue))
      {
        // Any Char.IsWhiteSpace character counts, not only the space character. Null and empty
        // pass.
        if (Char.IsWhiteSpace(stringValue[0]))
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringNoLeadingSpaces);
          passCheck = false;
        }
      }

      return passCheck;
    }

    /// <summary>
    /// Validates that a property value can satisfy a string cannot contain any spaces between characters
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>False if the string does not satisfy the string does not contain any spaces rule, true otherwise</returns>
    public static bool StringNoSpacesWithin(object businessObject, BusinessRuleArgs e)
    {
      var passCheck = true;

      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (!string.IsNullOrEmpty(stringValue))
      {
        stringValue = stringValue.Trim();
        // Trim runs first, so only whitespace between other characters counts. Tabs and other
        // Char.IsWhiteSpace characters fail as well as spaces.
        if (stringValue.Count(c => Char.IsWhiteSpace(c)) > 0)
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringNoSpacesWithin);
          passCheck = false;
        }
      }

      return passCheck;
    }

    /// <summary>
    /// Validates that a property value can satisfy a string does not end with a space check.  For it to fail, 
    /// the last character of the string must be a space.
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>False if the string does not satisfy the string does not end with a space rule, true otherwise</returns>
    public static bool StringNoTrailingSpaces(object businessObject, BusinessRuleArgs e)
    {
      var passCheck = true;

      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (!string.IsNullOrEmpty(stringValue))
      {
        // Any Char.IsWhiteSpace character counts, including a trailing newline. Null and empty
        // pass.
        if (Char.IsWhiteSpace(stringValue[stringValue.Length - 1]))
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringNoTrailingSpaces);
          passCheck = false;
        }
      }

      return passCheck;
    }

    /// <summary>
    /// Validates that a property value can satisfy a string maximum length check.  For it to pass, 
    /// the string must be no longer than a value determined by the rule argument
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>True if the string satisfies the string max length rule, false otherwise</returns>
    public static bool StringMaxLength(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Null and empty pass before the parameters are read, so a malformed rule goes unnoticed
      // until a non-empty value is validated.
      if (string.IsNullOrEmpty(stringValue))
      {
        return true;
      }

      // Every failure in this block, including a missing parameter, a non-integer value, a
      // negative length or a missing "Length" name, is rethrown as InvalidNumberOfRuleParameters.
      // A bad rule definition is therefore reported as an exception rather than a validation
      // result.
      try
      {
        // We must have a rule (parsed successfully) that has one paramater called length
        var parameterCount = e.Rule.Parameters.Count();
        if (parameterCount < 1)
        {
          throw new Exception();
        }

        // A single parameter is used whatever its name. With several, the one named "Length"
        // (case-insensitive) is used, and First throws if none has that name.
        var lengthParameter = parameterCount == 1 ? e.Rule.Parameters.First() : e.Rule.Parameters.First(x => string.Compare(x.Name, "Length", true) == 0);

        var maxLength = int.Parse(lengthParameter.Value);
        if (maxLength < 0)
          throw new Exception();

        if (stringValue.Length > maxLength)
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringMaxLength);
          e.Result.Parameters = new object[] { maxLength };
          return false;
        }

        return true;
      }
      catch
      {
        throw new HuxleyApplicationException(ExceptionCodes.InvalidNumberOfRuleParameters, "StringMaxLength: Invalid number of rule parameters.");
      }
    }

    /// <summary>
    /// Validates that a property value can satisfy a string exact length check.  For it to pass, 
    /// the string must be exactly the value determined by the rule argument
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>True if the string satisfies the string required length rule, false otherwise</returns>
    public static bool StringRequiredLength(object businessObject, BusinessRuleArgs e)
    {
      // Unlike the min and max length rules, null is not passed early here, so a required length
      // above zero fails a null or empty string.
      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      try
      {
        // We must have a rule (parsed successfully) that has one paramater called length
        if (e.Rule.Parameters.Count() < 1)
        {
          throw new Exception();
        }

        // Only the first parameter is read, whatever its name.
        var requiredLength = int.Parse(e.Rule.Parameters.First().Value);
        if (requiredLength < 0)
          throw new Exception();

        // A required length of 0 turns the check off and any string passes, including a non-empty
        // one.
        if (requiredLength != 0)
        {
          if (string.IsNullOrEmpty(stringValue) || stringValue.Length != requiredLength)
          {
            e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.StringRequiredLength);
            e.Result.Parameters = new object[] { requiredLength };
            return false;
          }
        }

        return true;
      }
      catch
      {
        throw new HuxleyApplicationException(ExceptionCodes.InvalidNumberOfRuleParameters, "StringRequiredLength: Invalid number of rule parameters.");
      }
    }

    /// <summary>
    /// Validates that a property value can satisfy a string minimum length check.  For it to pass, 
    /// the string must be no shorter than a value determined by the rule argument
    /// </summary>
    /// <param name="businessObject">The business object being validated</param>
    /// <param name="e">The BusinessRuleArgs</param>
    /// <returns>True if the string satisfies the string min length rule, false otherwise</returns>
    public static bool StringMinLength(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Empty strings pass, so the IsNullOrEmpty test further down can never be true. Combine this
      // with StringRequired to reject blanks.
      if (string.IsNullOrEmpty(stringValue))
      {
        return true;
      }

      try
      {
        // We must have a rule (parsed successfully) that has one paramater called length
        if (e.Rule.Parameters.Count() < 1)
        {
          throw new Exception();
        }

        var requiredLength = int.Parse(e.Rule.Parameters.First().Value);
        if (requiredLength < 0)
          throw new Exception();

        // A minimum of 0 passes every string.
        if (requiredLength > 0)
        {
          if (string.IsNullOrEmpty(stringValue) || stringValue.Length < requiredLength)
          {
            e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringMinLength);
            e.Result.Parameters = new object[] {requiredLength};
            return false;
          }
        }

        return true;
      }
      catch
      {
        throw new HuxleyApplicationException(ExceptionCodes.InvalidNumberOfRuleParameters, "StringMinLength: Invalid number of rule parameters.");
      }
    }

    /// <summary>
    /// Method to validate that a integer property value does not exceed a maximum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool IntegerMaxValue(object businessObject, BusinessRuleArgs e)
    {
      // An unboxing cast requires the property to be exactly int. A boxed short, long or null
      // throws InvalidCastException. The same holds for the other non-nullable casts in this
      // class.
      var intValue = (int)businessObject.GetPropertyValue(e.Rule.PropertyName);

      // With anything but exactly one parameter, or an unparsable one, TryParse leaves the limit
      // at 0. The same default applies to every Min and Max rule below.
      var maxValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }     

      if (intValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a long property value does not exceed a maximum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool LongMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var longValue = (long)businessObject.GetPropertyValue(e.Rule.PropertyName);

      long maxValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        long.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (longValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleLongMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value does not exceed a maximum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The _businessRuleArgs.</param>
    /// <returns></returns>
    public static bool NullableIntegerMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);
      if (objvalue == null) return true;

      int intValue;
      var maxValue = 0;
      // The value goes through ToString and TryParse, so any numeric type is accepted. A value
      // that does not parse, such as an out-of-range long, is compared as 0.
      int.TryParse(objvalue.ToString(), out intValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (intValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a integer property value is not less than a minimum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool IntegerMinValue(object businessObject, BusinessRuleArgs e)
    {
      var intValue = (int) businessObject.GetPropertyValue(e.Rule.PropertyName);

      var minValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (intValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a long property value is not less than a minimum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool LongMinValue(object businessObject, BusinessRuleArgs e)
    {
      var longValue = (long) businessObject.GetPropertyValue(e.Rule.PropertyName);

      long minValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        long.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (longValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleLongMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value is not less than a minimum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The _businessRuleArgs.</param>
    /// <returns></returns>
    public static bool NullableIntegerMinValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);
      if (objvalue == null) return true;

      int intValue;
      var minValue = 0;
      int.TryParse(objvalue.ToString(), out intValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (intValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a double property value does not exceed a maximum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool DoubleMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var doubleValue = (double)businessObject.GetPropertyValue(e.Rule.PropertyName);

      double maxValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        double.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (doubleValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDoubleMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value does not exceed a maximum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The A business rule argument.</param>
    /// <returns></returns>
    public static bool NullableDoubleMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);
      if (objvalue == null) return true;

      double doubleValue;
      var maxValue = 0d;
      // Parsing uses the current culture, the same culture that ToString used, so the round trip
      // keeps the separator consistent.
      double.TryParse(objvalue.ToString(), out doubleValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        double.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (doubleValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDoubleMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a double property value is not less than a minimum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool DoubleMinValue(object businessObject, BusinessRuleArgs e)
    {
      var doubleValue = (double) businessObject.GetPropertyValue(e.Rule.PropertyName);

      double minValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        double.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (doubleValue < minValue)
      {
        // This non-nullable rule reports the NullableDoubleMinValue code, the same code as its
        // nullable counterpart.
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.NullableDoubleMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value is not less than a minimum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The _businessRuleArgs.</param>
    /// <returns></returns>
    public static bool NullableDoubleMinValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objvalue == null)
        return true;

      double doubleValue;
      double minValue = 0;

      double.TryParse(objvalue.ToString(), out doubleValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        double.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (doubleValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.NullableDoubleMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a decimal property value does not exceed a maximum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool DecimalMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var objValue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // A null value makes the lifted comparison below false, so null passes.
      decimal? decimalValue = (decimal?) objValue;

      decimal maxValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        decimal.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      // For example, with the parameter "100.00", a value of 100.01 fails and the result carries
      // 100.00 as its parameter.
      if (decimalValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalMaxValue);
        e.Result.Parameters = new object[] { maxValue };
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value does not exceed a maximum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The A business rule argument.</param>
    /// <returns></returns>
    public static bool NullableDecimalMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);
      if (objvalue == null) return true;

      decimal decimalValue;
      decimal maxValue = 0;
      decimal.TryParse(objvalue.ToString(), out decimalValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        decimal.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (decimalValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a decimal property value is not less than a minimum value
    /// </summary>
    /// <param name="businessObject"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool DecimalMinValue(object businessObject, BusinessRuleArgs e)
    {
      var objTestValue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // An IAmount is compared by its Value. Any other type must be a boxed decimal or null, and
      // null passes because the lifted comparison is false.
      decimal? decimalValue = objTestValue is IAmount ? ((IAmount) objTestValue).Value : (decimal?) objTestValue;

      decimal minValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        decimal.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (decimalValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalMinValue);
        e.Result.Parameters = new object[]{minValue};
        return false;
      }

      return true;
    }

    /// <summary>
    /// Method to validate that a property value is not less than a minimum value.
    /// </summary>
    /// <param name="businessObject">The business object.</param>
    /// <param name="e">The A business rule argument.</param>
    /// <returns></returns>
    public static bool NullableDecimalMinValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objvalue == null)
        return true;

      decimal decimalValue;
      decimal minValue = 0;

      decimal.TryParse(objvalue.ToString(), out decimalValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        decimal.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (decimalValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    public static bool RegularExpressionMatch(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Unlike RegularExpressionDoesNotMatch, a missing or extra pattern parameter throws instead
      // of defaulting.
      if (e.Rule.Parameters.Count() != 1)
      {
        throw new ArgumentException("Business Rule does not have correct parameters.", "e");
      }

      string pattern = e.Rule.Parameters.First().Value;

      //we only check the reg exp is the string says so.  Fixes issues when checking Int's being null, or blank strings etc.
      if (string.IsNullOrEmpty(value as string)) 
      {
        return true;
      }

      // IsMatch succeeds on a partial match, so the pattern needs ^ and $ anchors to constrain the
      // whole value.
      if (!System.Text.RegularExpressions.Regex.IsMatch(value.ToString(), pattern))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleRegularExpressionMatch);
        return false;
      }

      return true;
    }

    public static bool RegularExpressionDoesNotMatch(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      string pattern = string.Empty;

      // Without exactly one parameter the pattern stays empty. An empty pattern matches any input,
      // so every non-empty string then fails.
      if (e.Rule.Parameters.Count() == 1)
      {
         pattern = e.Rule.Parameters.ElementAt(0).Value;
      }

      //we only check the reg exp is the string says so.  Fixes issues when checking Int's being null, or blank strings etc.
      if (string.IsNullOrEmpty(value as string)) 
      {
        return true;
      }

      if (System.Text.RegularExpressions.Regex.IsMatch(value.ToString(), pattern))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleRegularExpressionMatchNotIncluded);
        return false;
      }

      return true;
    }

    public static bool IntegerNotZero(object businessObject, BusinessRuleArgs e)
    {
      var value = (int)businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (value == 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.IntegerNotZero);
        return false;
      }

      return true;
    }

    public static bool NullableIntegerNotZero(object businessObject, BusinessRuleArgs e)
    {
      var objValue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objValue != null)
      {
        var value = (int) objValue;

        if (value == 0)
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.IntegerNotZero);
          return false;
        }
      }

      return true;
    }

    public static bool DecimalNotZero(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Null fails here, unlike NullableDecimalNotZero. The cast requires a boxed decimal.
      if (value == null || ((decimal) value).CompareTo(0.0m) == 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalNotZero);
        return false;
      }

      return true;
    }

    public static bool DecimalGreaterThanZero(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Null and negative values fail as well as zero.
      if (value == null || ((decimal) value).CompareTo(0.0m) <= 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.DecimalGreaterThanZero);
        return false;
      }

      return true;
    }

    public static bool DoubleGreaterThanZero(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (value == null || ((double) value).CompareTo(0.0) <= 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.DoubleGreaterThanZero);
        return false;
      }

      return true;
    }

    public static bool IntegerGreaterThanZero(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Null fails. A property that is not exactly int or short throws when unboxed.
      if (value == null || (int) value <= 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.IntegerGreaterThanZero);
        return false;
      }

      return true;
    }

    public static bool ShortGreaterThanZero(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (value == null || (short) value <= 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.ShortGreaterThanZero);
        return false;
      }

      return true;
    }

    public static bool NullableDecimalNotZero(object businessObject, BusinessRuleArgs e)
    {
      var objValue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objValue != null)
      {
        var value = (decimal) objValue;

        // CompareTo treats 0.00 and 0 as equal, so any scale of zero fails.
        if (value.CompareTo(0.0m) == 0)
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalNotZero);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Checks that a decimal or IAmount property has no more decimal places than the single rule
    /// parameter, counted in the current culture's format.
    /// </summary>
    public static bool DecimalPrecision(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (value is decimal)
      {
        // Truncate before ToString so that trailing zeros stored in the decimal's scale are not
        // counted as decimal places.
        value = GetTruncatedValue((decimal)value);
      }

      if (value is IAmount)
      {
        // An IAmount is unwrapped to its decimal, so ToString below works on the number and not on
        // the wrapper.
        value = GetTruncatedValue(((IAmount)value).Value);
      }

      // The value must be non-null here, because ToString is called on it without a check. Use
      // NullableDecimalPrecision for optional values.
      var stringValue = value.ToString();

      var maxValue = 0;
      // With anything but exactly one parameter, or an unparsable one, the limit stays 0, so any
      // fractional part fails.
      if (e.Rule.Parameters.Count() == 1)
      {
        int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      // Use the specific decimal separator that this app uses for all numbers, otherwise it uses '.' and not ',' for a French version
      var decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
      var indexOfDecimalSeparator = stringValue.IndexOf(decimalSeparator);
      // Decimal places are the characters after the separator. For "12,345" with separator "," the
      // index is 2, and 6 - (2 + 1) = 3 places, which fails a limit of 2. A value with no
      // separator always passes, and the separator length is used because some cultures use more
      // than one character.
      if (indexOfDecimalSeparator != -1 && (stringValue.Length - (indexOfDecimalSeparator + decimalSeparator.Length) > maxValue))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalPrecision);
        e.Result.Parameters = new object[] { maxValue };
        return false;
      }

      return true;
    }
    /// <summary>
    /// Some huxley core type conversions round using banker's rounding.  So doing stringified comparisons will
    /// not work if the 29th digit rounds up.  So we need to truncate the decimal prior to string comparions
    /// </summary>
    /// <param name="rawDecimal"></param>
    /// <returns></returns>
    private static decimal GetTruncatedValue(decimal rawDecimal){
      // Dividing by one leaves the amount unchanged but strips trailing zeros from its scale, so
      // 2.500 becomes 2.5. The precision rules then count only significant decimal places and do
      // not reject 2.500 against a limit of 1. The divisor literal has more places than decimal
      // can hold and is taken as exactly one.
      return (rawDecimal / 1.000000000000000000000000000000000m);
    }
    /// <summary>
    /// Same check as DecimalPrecision, except that null passes. An IAmount is not unwrapped here,
    /// so it is checked through its own ToString.
    /// </summary>
    public static bool NullableDecimalPrecision(object businessObject, BusinessRuleArgs e)
    {
      var value = businessObject.GetPropertyValue(e.Rule.PropertyName);
      var maxValue = 0;

      if (value != null)
      {
        if (value is decimal)
        {
          value = GetTruncatedValue((decimal)value);
        }

        var stringValue = value.ToString();

        if (e.Rule.Parameters.Count() == 1)
        {
          int.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
        }

        // Use the specific decimal separator that this app uses for all numbers, otherwise it uses '.' and not ',' for a French version
        var decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        var indexOfDecimalSeparator = stringValue.IndexOf(decimalSeparator);
        if (indexOfDecimalSeparator != -1 && (stringValue.Length - (indexOfDecimalSeparator + decimalSeparator.Length) > maxValue))
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDecimalPrecision);
          e.Result.Parameters = new object[] { maxValue };
          return false;
        }
      }

      return true;
    }

    public static bool DoubleNotZero(object businessObject, BusinessRuleArgs e)
    {
      var value = (double)businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Exact equality, so a tiny non-zero result such as 1e-17 passes.
      if (value == 0.0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.DoubleNotZero);
        return false;
      }

      return true;
    }

    public static bool NullableDoubleNotZero(object businessObject, BusinessRuleArgs e)
    {
      var objValue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objValue != null)
      {
        var value = (double)objValue;

        if (value == 0.0)
        {
          e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.DoubleNotZero);
          return false;
        }
      }

      return true;
    }

    public static bool ShortMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var shortValue = (short) businessObject.GetPropertyValue(e.Rule.PropertyName);

      short maxValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        short.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      // The short rules report the integer min and max codes, so callers cannot tell them apart by
      // code.
      if (shortValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    public static bool NullableShortMaxValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);
      if (objvalue == null) return true;

      short shortValue;
      short maxValue = 0;
      // A value outside the short range fails TryParse and is compared as 0.
      short.TryParse(objvalue.ToString(), out shortValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        short.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxValue);
      }

      if (shortValue > maxValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMaxValue);
        e.Result.Parameters = new object[] {maxValue};
        return false;
      }

      return true;
    }

    public static bool ShortMinValue(object businessObject, BusinessRuleArgs e)
    {
      var shortValue = (short) businessObject.GetPropertyValue(e.Rule.PropertyName);

      short minValue = 0;
      if (e.Rule.Parameters.Count() == 1)
      {
        short.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (shortValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    public static bool NullableShortMinValue(object businessObject, BusinessRuleArgs e)
    {
      var objvalue = businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (objvalue == null)
        return true;

      short shortValue;
      short minValue = 0;

      short.TryParse(objvalue.ToString(), out shortValue);

      if (e.Rule.Parameters.Count() == 1)
      {
        short.TryParse(e.Rule.Parameters.ElementAt(0).Value, out minValue);
      }

      if (shortValue < minValue)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleIntegerMinValue);
        e.Result.Parameters = new object[] {minValue};
        return false;
      }

      return true;
    }

    public static bool StringNotNull(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string)businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Only null fails. An empty string passes.
      if (stringValue == null)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleStringNotNull);
        return false;
      }

      return true;
    }

    public static bool ItemRequired(object businessObject, BusinessRuleArgs e)
    {
      // The property must be int? or int. null fails and 0 passes, unlike ForeignKeyRequired.
      var itemValue = (int?) businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (itemValue.HasValue == false)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleItemRequired);
        return false;
      }

      return true;
    }

    public static bool DateTimeRequired(object businessObject, BusinessRuleArgs e)
    {
      var dateValue = (DateTime?) businessObject.GetPropertyValue(e.Rule.PropertyName);

      if (dateValue.HasValue == false)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDateTimeRequired);
        return false;
      }

      return true;
    }

    public static bool DateTimeInvalid(object businessObject, BusinessRuleArgs e)
    {
      var dateValue = (DateTime?) businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Null passes. Only a present date with a year before 1753, the first year that SqlDateTime
      // holds, fails.
      if (dateValue.HasValue && dateValue.Value.Year < SqlDateTime.MinValue.Value.Year)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleDateTimeInvalid);
        return false;
      }

      return true;
    }

    public static bool ForeignKeyRequired(object businessObject, BusinessRuleArgs e)
    {
      var item = (int?) businessObject.GetPropertyValue(e.Rule.PropertyName);

      // Zero is treated the same as no reference.
      if (item == null || item == 0)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.BusinessRuleForeignKeyRequired);
        return false;
      }

      return true;
    }

    public static bool UpperCaseRequired(object businessObject, BusinessRuleArgs e)
    {
      var stringValue = (string) businessObject.GetPropertyValue(e.Rule.PropertyName);

      // ToUpper uses the current culture. Strings with no letters, and null, pass.
      if (stringValue != null && stringValue.ToUpper().Equals(stringValue) == false)
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.UpperCaseRequired);
        return false;
      }

      return true;
    }

    /// <summary>
    /// The rule's own configured code wins. The method's default code is used only when the rule
    /// leaves its code as Invalid.
    /// </summary>
    private static ValidationCodes SetResultCode(ValidationCodes newCode, ValidationCodes originalCode)
    {
      return newCode == ValidationCodes.Invalid ? originalCode : newCode;
    }

    #region Unifier Validation

    [ServerDependentValidation]
    public static bool AccountIdExists(object businessObject, BusinessRuleArgs e)
    {
      return EntityIdExists<ISAPIAccountService, IAccount>(businessObject, e);
    }

    [ServerDependentValidation]
    public static bool CardIdExists(object businessObject, BusinessRuleArgs e)
    {
      return EntityIdExists<ISAPICardService, ICard>(businessObject, e);
    }

    [ServerDependentValidation]
    public static bool JobIdExists(object businessObject, BusinessRuleArgs e)
    {
      return EntityIdExists<ISAPIJobService, IJob>(businessObject, e);
    }

    [ServerDependentValidation]
    public static bool CategoryIdExists(object businessObject, BusinessRuleArgs e)
    {
      return EntityIdExists<ISAPICategoryService, ICategory>(businessObject, e);
    }

    [ServerDependentValidation]
    public static bool TaxCodeIdExists(object businessObject, BusinessRuleArgs e)
    {
      return EntityIdExists<ISAPITaxCodeService, ITaxCode>(businessObject, e);
    }

    #endregion

    #region DSDK Validation

    /// <summary>
    /// Looks up the id only when it is neither null nor 0. A missing or zero id passes here, so
    /// pair this with ForeignKeyRequired when the reference is mandatory.
    /// </summary>
    private static bool EntityIdExists<TService, TObject>(object businessObject, BusinessRuleArgs e)
      where TService : IBusinessObjectService<TObject>, IIntBusinessObjectService<TObject>
      where TObject : class, IAggregateRoot
    {
      var idValue = (int?) businessObject.GetPropertyValue(e.Rule.PropertyName);
      // GetValueOrDefault turns null into 0, so idValue.Value is read only when a value is
      // present.
      if (idValue.GetValueOrDefault() != 0 && !e.Context.ItemExists<TService, TObject>(e.DataSession, idValue.Value))
      {
        e.Result.Code = SetResultCode(e.Rule.ValidationCode, ValidationCodes.EntityIdDoesNotExist);
        return false;
      }

      return true;
    }

    #endregion
  }
}
