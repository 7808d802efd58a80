// Replacement for the back end's API contracts assembly, which is not in this repo: only the
// types and members that the validation framework uses.
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        NullReference,
        InvalidBusinessRuleException,
        InvalidNumberOfRuleParameters
    }

    /// <summary>
    /// An application failure that carries its code.
    /// </summary>
    public class HuxleyApplicationException : Exception
    {
        public HuxleyApplicationException(ExceptionCodes code, string message = null)
            : base(message ?? code.ToString())
        {
            Code = code;
        }

        public ExceptionCodes Code { get; private set; }
    }
}

namespace VALNEVIK.Huxley.API.Configuration
{
    public enum ComplianceRegion
    {
        Australia,
        NewZealand
    }

    public enum ProductCode
    {
        Basics,
        Accounting
    }

    public interface IProductProfile
    {
        ComplianceRegion ComplianceRegion { get; }

        ProductCode ProductCode { get; }
    }
}

namespace VALNEVIK.Huxley.API.Core
{
    public interface IDataSession
    {
    }

    public interface IDomainObject
    {
    }

    public interface IBusinessObject : IDomainObject
    {
        int Id { get; }
    }

    public interface IAggregateRoot : IBusinessObject
    {
    }

    public interface IAmount
    {
        decimal Value { get; }
    }

    public interface ICompanyFile
    {
        /// <summary>
        /// The company file's rule policy; the services API's ISAPIBRVPolicy.
        /// </summary>
        object BRVPolicy { get; }

        IProductProfile ProductProfile { get; }
    }

    public interface IIntCompanyFile : ICompanyFile
    {
        IApplication Application { get; }

        IUser CurrentUser { get; }

        IAccountingProperties AccountingProperties { get; }

        IDefaultAccountSettingsService DefaultAccountSettingsService { get; }
    }

    public interface IApplication
    {
        TService CreateService<TService>(ICompanyFile companyFile);
    }

    public interface IUser
    {
        int Id { get; }
    }

    public interface IDefaultAccountSettingsService
    {
        IEnumerable<IDefaultAccountSetting> GetDefaultAccounts();
    }
}

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public enum Severity
    {
        Error,
        Warning
    }

    public enum RuleType
    {
    }

    public enum ValidationCodes
    {
        None = 0,
        Invalid = 0,
        BusinessRuleStringRequired,
        BusinessRuleStringRequiredNotWhitespace,
        BusinessRuleStringNoNumericCharacters,
        BusinessRuleStringNoLeadingSpaces,
        BusinessRuleStringNoSpacesWithin,
        BusinessRuleStringNoTrailingSpaces,
        BusinessRuleStringMaxLength,
        BusinessRuleStringMinLength,
        BusinessRuleStringNotNull,
        StringRequiredLength,
        UpperCaseRequired,
        BusinessRuleIntegerMaxValue,
        BusinessRuleIntegerMinValue,
        BusinessRuleLongMaxValue,
        BusinessRuleLongMinValue,
        BusinessRuleDoubleMaxValue,
        NullableDoubleMinValue,
        BusinessRuleDecimalMaxValue,
        BusinessRuleDecimalMinValue,
        BusinessRuleDecimalNotZero,
        BusinessRuleDecimalPrecision,
        BusinessRuleRegularExpressionMatch,
        BusinessRuleRegularExpressionMatchNotIncluded,
        IntegerNotZero,
        DoubleNotZero,
        IntegerGreaterThanZero,
        ShortGreaterThanZero,
        DecimalGreaterThanZero,
        DoubleGreaterThanZero,
        BusinessRuleItemRequired,
        BusinessRuleDateTimeRequired,
        BusinessRuleDateTimeInvalid,
        BusinessRuleForeignKeyRequired,
        EntityIdDoesNotExist
    }

    public class RuleParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public interface IValidationResult
    {
        Severity Severity { get; set; }

        object BusinessObject { get; set; }

        string PropertyName { get; set; }

        ValidationCodes Code { get; set; }

        object[] Parameters { get; set; }
    }

    public interface IBusinessRuleDescriptor
    {
        string RuleName { get; }

        string RuleTag { get; }

        IEnumerable<RuleParameter> Parameters { get; }

        bool IsServerIndependent { get; }
    }
}

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IAccount : IAggregateRoot
    {
    }

    public interface ICard : IAggregateRoot
    {
    }

    public interface IJob : IAggregateRoot
    {
    }

    public interface ICategory : IAggregateRoot
    {
    }

    public interface ITaxCode : IAggregateRoot
    {
    }

    public interface IAccountTreeNodeSummary
    {
    }

    public interface IDefaultAccountSetting
    {
    }

    public interface IAccountingProperties
    {
    }
}

namespace VALNEVIK.Huxley.API.Services.Core
{
    public interface IBusinessObjectService<T>
    {
        bool ItemExists(IDataSession session, int id);
    }

    public interface IIntBusinessObjectService<T>
    {
    }
}
