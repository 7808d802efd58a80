/*
 * Runs the handlers of CommonBusinessRules one at a time against a Holder whose Value property
 * takes any type. Rule builds a BusinessRule on Value from a handler found by method name and adds
 * at most one parameter. Each row of Cases gives the method, the value, that parameter, the
 * expected code and the limit that a failing result should carry, and RuleGivesCodeAndLimit checks
 * every row. The remaining tests cover a rule's own code, length rules without a usable length and
 * a regular-expression rule without a pattern.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using Xunit;

namespace VALNEVIK.Huxley.ValidationFramework.Tests
{
    public class CommonBusinessRulesTests
    {
        /// <summary>
        /// Value is typed object so that one property, Value, can hold the strings, numbers, dates,
        /// Amount objects and nulls of every case.
        /// </summary>
        private class Holder
        {
            public object Value { get; set; }
        }

        /// <summary>
        /// The cases expect DecimalMinValue and DecimalPrecision to read an IAmount's Value: 4.99
        /// is below a minimum of 5, and 2.55 has more than one decimal place.
        /// </summary>
        private class Amount : IAmount
        {
            public decimal Value { get; set; }
        }

        /// <summary>
        /// A rule on Holder.Value from the named CommonBusinessRules method, with one parameter
        /// unless it is null.
        /// </summary>
        private static BusinessRule Rule(string method, string parameter)
        {
            // Type.GetMethod by name alone finds the public method but throws
            // AmbiguousMatchException if the name is overloaded, and CreateDelegate throws if the
            // method's signature does not fit BusinessRuleHandler.
            var handler = (BusinessRuleHandler) Delegate.CreateDelegate(typeof(BusinessRuleHandler), typeof(CommonBusinessRules).GetMethod(method));
            var rule = new BusinessRule(handler, "Value", "");
            // A null parameter adds nothing to Params, which is how the length tests below present
            // a missing length.
            if (parameter != null)
            {
                // Every parameter goes in under the name Length, even a pattern, a bound or a
                // number of decimal places, and the cases still expect it to take effect.
                rule.Params.Add(new RuleParameter { Name = "Length", Value = parameter });
            }

            return rule;
        }

        /// <summary>
        /// Rule method, value, its one parameter (or null), the code that comes back (None for a
        /// pass) and the limit that the result carries.
        /// </summary>
        public static TheoryData<string, object, string, ValidationCodes, object> Cases => new TheoryData<string, object, string, ValidationCodes, object>
        {
            { "StringRequiredNotWhitespace", " ", null, ValidationCodes.BusinessRuleStringRequiredNotWhitespace, null },
            { "StringRequiredNotWhitespace", "a", null, ValidationCodes.None, null },
            { "StringNoLeadingSpaces", " a", null, ValidationCodes.BusinessRuleStringNoLeadingSpaces, null },
            { "StringNoLeadingSpaces", "a ", null, ValidationCodes.None, null },
            { "StringNoTrailingSpaces", "a\t", null, ValidationCodes.BusinessRuleStringNoTrailingSpaces, null },
            { "StringNoTrailingSpaces", " a", null, ValidationCodes.None, null },
            { "StringNoSpacesWithin", "a b", null, ValidationCodes.BusinessRuleStringNoSpacesWithin, null },
            { "StringNoSpacesWithin", " ab ", null, ValidationCodes.None, null },
            { "StringNoNumericCharacters", "a1", null, ValidationCodes.BusinessRuleStringNoNumericCharacters, null },
            { "StringNoNumericCharacters", "ab", null, ValidationCodes.None, null },
            { "StringNotNull", null, null, ValidationCodes.BusinessRuleStringNotNull, null },
            { "StringNotNull", "", null, ValidationCodes.None, null },
            { "StringMaxLength", "abcd", "3", ValidationCodes.BusinessRuleStringMaxLength, 3 },
            { "StringMaxLength", "abc", "3", ValidationCodes.None, null },
            { "StringMinLength", "ab", "3", ValidationCodes.BusinessRuleStringMinLength, 3 },
            { "StringMinLength", "", "3", ValidationCodes.None, null },
            { "StringRequiredLength", null, "3", ValidationCodes.StringRequiredLength, 3 },
            { "StringRequiredLength", "abcd", "3", ValidationCodes.StringRequiredLength, 3 },
            { "StringRequiredLength", "abc", "3", ValidationCodes.None, null },
            { "StringRequiredLength", "abcd", "0", ValidationCodes.None, null },
            { "UpperCaseRequired", "aB", null, ValidationCodes.UpperCaseRequired, null },
            { "UpperCaseRequired", "AB1", null, ValidationCodes.None, null },
            { "IntegerMaxValue", 6, "5", ValidationCodes.BusinessRuleIntegerMaxValue, 5 },
            { "IntegerMaxValue", 5, "5", ValidationCodes.None, null },
            { "IntegerMinValue", 4, "5", ValidationCodes.BusinessRuleIntegerMinValue, 5 },
            { "IntegerMinValue", 5, "5", ValidationCodes.None, null },
            { "NullableIntegerMaxValue", 6, "5", ValidationCodes.BusinessRuleIntegerMaxValue, 5 },
            { "NullableIntegerMaxValue", null, "5", ValidationCodes.None, null },
            { "NullableIntegerMinValue", 4, "5", ValidationCodes.BusinessRuleIntegerMinValue, 5 },
            { "NullableIntegerMinValue", null, "5", ValidationCodes.None, null },
            { "LongMaxValue", 6L, "5", ValidationCodes.BusinessRuleLongMaxValue, 5L },
            { "LongMaxValue", 5L, "5", ValidationCodes.None, null },
            { "LongMinValue", 4L, "5", ValidationCodes.BusinessRuleLongMinValue, 5L },
            { "LongMinValue", 5L, "5", ValidationCodes.None, null },
            { "ShortMaxValue", (short) 6, "5", ValidationCodes.BusinessRuleIntegerMaxValue, (short) 5 },
            { "ShortMaxValue", (short) 5, "5", ValidationCodes.None, null },
            { "ShortMinValue", (short) 4, "5", ValidationCodes.BusinessRuleIntegerMinValue, (short) 5 },
            { "ShortMinValue", (short) 5, "5", ValidationCodes.None, null },
            { "NullableShortMaxValue", (short) 6, "5", ValidationCodes.BusinessRuleIntegerMaxValue, (short) 5 },
            { "NullableShortMaxValue", null, "5", ValidationCodes.None, null },
            { "NullableShortMinValue", (short) 4, "5", ValidationCodes.BusinessRuleIntegerMinValue, (short) 5 },
            { "NullableShortMinValue", null, "5", ValidationCodes.None, null },
            { "DoubleMaxValue", 5.5, "5", ValidationCodes.BusinessRuleDoubleMaxValue, 5.0 },
            { "DoubleMaxValue", 5.0, "5", ValidationCodes.None, null },
            { "DoubleMinValue", 4.5, "5", ValidationCodes.NullableDoubleMinValue, 5.0 },
            { "DoubleMinValue", 5.0, "5", ValidationCodes.None, null },
            { "NullableDoubleMaxValue", 5.5, "5", ValidationCodes.BusinessRuleDoubleMaxValue, 5.0 },
            { "NullableDoubleMaxValue", null, "5", ValidationCodes.None, null },
            { "NullableDoubleMinValue", 4.5, "5", ValidationCodes.NullableDoubleMinValue, 5.0 },
            { "NullableDoubleMinValue", null, "5", ValidationCodes.None, null },
            { "DecimalMaxValue", 5.01m, "5", ValidationCodes.BusinessRuleDecimalMaxValue, 5m },
            { "DecimalMaxValue", null, "5", ValidationCodes.None, null },
            { "DecimalMinValue", new Amount { Value = 4.99m }, "5", ValidationCodes.BusinessRuleDecimalMinValue, 5m },
            { "DecimalMinValue", 5m, "5", ValidationCodes.None, null },
            { "DecimalMinValue", null, "5", ValidationCodes.None, null },
            { "NullableDecimalMaxValue", 5.01m, "5", ValidationCodes.BusinessRuleDecimalMaxValue, 5m },
            { "NullableDecimalMaxValue", null, "5", ValidationCodes.None, null },
            { "NullableDecimalMinValue", 4.99m, "5", ValidationCodes.BusinessRuleDecimalMinValue, 5m },
            { "NullableDecimalMinValue", null, "5", ValidationCodes.None, null },
            { "IntegerNotZero", 0, null, ValidationCodes.IntegerNotZero, null },
            { "IntegerNotZero", -1, null, ValidationCodes.None, null },
            { "NullableIntegerNotZero", 0, null, ValidationCodes.IntegerNotZero, null },
            { "NullableIntegerNotZero", null, null, ValidationCodes.None, null },
            { "DecimalNotZero", 0.00m, null, ValidationCodes.BusinessRuleDecimalNotZero, null },
            { "DecimalNotZero", null, null, ValidationCodes.BusinessRuleDecimalNotZero, null },
            { "DecimalNotZero", -1m, null, ValidationCodes.None, null },
            { "NullableDecimalNotZero", 0.00m, null, ValidationCodes.BusinessRuleDecimalNotZero, null },
            { "NullableDecimalNotZero", null, null, ValidationCodes.None, null },
            { "DoubleNotZero", 0.0, null, ValidationCodes.DoubleNotZero, null },
            { "DoubleNotZero", 1e-17, null, ValidationCodes.None, null },
            { "NullableDoubleNotZero", 0.0, null, ValidationCodes.DoubleNotZero, null },
            { "NullableDoubleNotZero", null, null, ValidationCodes.None, null },
            { "IntegerGreaterThanZero", 0, null, ValidationCodes.IntegerGreaterThanZero, null },
            { "IntegerGreaterThanZero", null, null, ValidationCodes.IntegerGreaterThanZero, null },
            { "IntegerGreaterThanZero", 1, null, ValidationCodes.None, null },
            { "ShortGreaterThanZero", (short) 0, null, ValidationCodes.ShortGreaterThanZero, null },
            { "ShortGreaterThanZero", (short) 1, null, ValidationCodes.None, null },
            { "DecimalGreaterThanZero", -1m, null, ValidationCodes.DecimalGreaterThanZero, null },
            { "DecimalGreaterThanZero", 0.01m, null, ValidationCodes.None, null },
            { "DoubleGreaterThanZero", null, null, ValidationCodes.DoubleGreaterThanZero, null },
            { "DoubleGreaterThanZero", 0.5, null, ValidationCodes.None, null },
            { "RegularExpressionMatch", "xbc", "^a", ValidationCodes.BusinessRuleRegularExpressionMatch, null },
            { "RegularExpressionMatch", "abc", "^a", ValidationCodes.None, null },
            { "RegularExpressionMatch", "", "^a", ValidationCodes.None, null },
            { "RegularExpressionDoesNotMatch", "abc", "^a", ValidationCodes.BusinessRuleRegularExpressionMatchNotIncluded, null },
            { "RegularExpressionDoesNotMatch", "xbc", "^a", ValidationCodes.None, null },
            { "DecimalPrecision", 2.500m, "1", ValidationCodes.None, null },
            { "DecimalPrecision", 2.55m, "1", ValidationCodes.BusinessRuleDecimalPrecision, 1 },
            { "DecimalPrecision", new Amount { Value = 2.55m }, "1", ValidationCodes.BusinessRuleDecimalPrecision, 1 },
            { "DecimalPrecision", 3m, "0", ValidationCodes.None, null },
            { "NullableDecimalPrecision", 2.55m, "1", ValidationCodes.BusinessRuleDecimalPrecision, 1 },
            { "NullableDecimalPrecision", 2.500m, "1", ValidationCodes.None, null },
            { "NullableDecimalPrecision", null, "1", ValidationCodes.None, null },
            { "DateTimeRequired", null, null, ValidationCodes.BusinessRuleDateTimeRequired, null },
            { "DateTimeRequired", new DateTime(2020, 1, 1), null, ValidationCodes.None, null },
            { "DateTimeInvalid", new DateTime(1752, 12, 31), null, ValidationCodes.BusinessRuleDateTimeInvalid, null },
            { "DateTimeInvalid", new DateTime(1753, 1, 1), null, ValidationCodes.None, null },
            { "DateTimeInvalid", null, null, ValidationCodes.None, null },
            { "ItemRequired", null, null, ValidationCodes.BusinessRuleItemRequired, null },
            { "ItemRequired", 0, null, ValidationCodes.None, null },
            { "ForeignKeyRequired", 0, null, ValidationCodes.BusinessRuleForeignKeyRequired, null },
            { "ForeignKeyRequired", null, null, ValidationCodes.BusinessRuleForeignKeyRequired, null },
            { "ForeignKeyRequired", 1, null, ValidationCodes.None, null },
        };

        /// <summary>
        /// Several string rows pin edges. StringMinLength lets an empty string pass a minimum of 3,
        /// and StringRequiredLength fails null and abcd for 3 but passes abcd when the length is 0.
        /// RegularExpressionMatch passes an empty string, and StringNoTrailingSpaces counts a tab
        /// as trailing space. StringNoSpacesWithin ignores outer spaces, UpperCaseRequired allows
        /// digits and StringNotNull passes an empty string.
        /// </summary>
        [Theory]
        [MemberData(nameof(Cases))]
        public void RuleGivesCodeAndLimit(string method, object value, string parameter, ValidationCodes code, object limit)
        {
            // Null is handled per rule. DecimalNotZero, IntegerGreaterThanZero,
            // DoubleGreaterThanZero and ForeignKeyRequired fail it, while the Nullable variants,
            // DecimalMaxValue, DecimalMinValue and DateTimeInvalid pass it. ItemRequired fails
            // only null, so 0 passes. DoubleNotZero has no tolerance, so 1e-17 passes, and
            // DecimalPrecision ignores trailing zeros, so 2.500 passes with one place.
            var rule = Rule(method, parameter);

            // Assert.Single requires exactly one result whether the value passes or fails.
            var result = Assert.Single(rule.ValidateRule(new Holder { Value = value }));

            // The short rules report the integer codes and DoubleMinValue reports
            // NullableDoubleMinValue, so the expected code is not always named after the method.
            Assert.Equal(code, result.Code);
            // A failing bounded rule carries its parsed limit as its only parameter, of the
            // value's type: the parameter 5 is expected back as 5, 5L, (short) 5, 5.0 or 5m. Where
            // limit is null, Parameters must be null or hold only null, since Single throws on an
            // empty array.
            Assert.Equal(limit, result.Parameters?.Single());
        }

        [Fact]
        public void RuleOwnCodeReplacesTheMethodCode()
        {
            // The last argument gives the rule its own code, which the failing result carries
            // instead of BusinessRuleStringRequired.
            var rule = new BusinessRule(CommonBusinessRules.StringRequired, Severity.Error, "Value", "", default(RuleType), ValidationCodes.UpperCaseRequired);

            Assert.Equal(ValidationCodes.UpperCaseRequired, Assert.Single(rule.ValidateRule(new Holder { Value = "" })).Code);
        }

        /// <summary>
        /// For all three length rules, both a missing length and a length of -1 must be rejected.
        /// </summary>
        [Theory]
        [InlineData("StringMaxLength", null)]
        [InlineData("StringMaxLength", "-1")]
        [InlineData("StringMinLength", null)]
        [InlineData("StringMinLength", "-1")]
        [InlineData("StringRequiredLength", null)]
        [InlineData("StringRequiredLength", "-1")]
        public void LengthRuleWithoutValidLengthThrows(string method, string parameter)
        {
            var rule = Rule(method, parameter);

            // The exception comes from the call itself, before any result is enumerated.
            var exception = Assert.Throws<HuxleyApplicationException>(() => rule.ValidateRule(new Holder { Value = "abc" }));
            Assert.Equal(ExceptionCodes.InvalidNumberOfRuleParameters, exception.Code);
        }

        [Fact]
        public void RegularExpressionMatchWithoutPatternThrows()
        {
            // A missing pattern instead gives exactly an ArgumentException, not the
            // HuxleyApplicationException of the length rules.
            Assert.Throws<ArgumentException>(() => Rule("RegularExpressionMatch", null).ValidateRule(new Holder { Value = "abc" }));
        }
    }
}
