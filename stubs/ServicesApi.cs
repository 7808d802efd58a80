// Replacement for the back end's services API assembly, which is not in this repo: only the
// types and members that the validation framework uses.
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Services.API
{
    public interface IIntCompanyPreferences
    {
    }

    public interface IUserPreferences
    {
    }

    public interface ICompanyPreferencesService
    {
        object GetPreferences();
    }

    public interface IUserPreferencesService
    {
        IUserPreferences GetPreferences(int userId);
    }
}

namespace VALNEVIK.Huxley.Services.API.Configuration
{
    /// <summary>
    /// The company file's business rule validation policy.
    /// </summary>
    public interface ISAPIBRVPolicy
    {
        IPolicyResourceSet PolicyResourceSet { get; }

        IRuleInfo GetRuleInfo(string ruleName, string typeName);
    }

    public interface IPolicyResourceSet
    {
        IProductProfile ProductProfile { get; }
    }

    /// <summary>
    /// The policy's setting for one rule.
    /// </summary>
    public interface IRuleInfo
    {
        bool IsActive { get; }

        IEnumerable<RuleParameter> Parameters { get; }
    }
}

namespace VALNEVIK.Huxley.Services.API.Core
{
    public interface ISAPIBusinessObjectService<T>
    {
        T GetItemById(IDataSession session, int id);
    }
}

namespace VALNEVIK.Huxley.Services.API.EntityServices
{
    using VALNEVIK.Huxley.Services.API.Core;

    public interface ISAPIAccountService : IBusinessObjectService<IAccount>, IIntBusinessObjectService<IAccount>, ISAPIBusinessObjectService<IAccount>
    {
        IEnumerable<IAccountTreeNodeSummary> GetAccountTreeSummary();
    }

    public interface ISAPICardService : IBusinessObjectService<ICard>, IIntBusinessObjectService<ICard>, ISAPIBusinessObjectService<ICard>
    {
    }

    public interface ISAPIJobService : IBusinessObjectService<IJob>, IIntBusinessObjectService<IJob>, ISAPIBusinessObjectService<IJob>
    {
    }

    public interface ISAPICategoryService : IBusinessObjectService<ICategory>, IIntBusinessObjectService<ICategory>, ISAPIBusinessObjectService<ICategory>
    {
    }

    public interface ISAPITaxCodeService : IBusinessObjectService<ITaxCode>, IIntBusinessObjectService<ITaxCode>, ISAPIBusinessObjectService<ITaxCode>
    {
    }
}

namespace VALNEVIK.Huxley.Services.API.Validation
{
    public interface IValidationContext
    {
        bool IgnoreWarnings { get; }

        bool ItemExists<TService, TObject>(IDataSession session, int id)
            where TService : IBusinessObjectService<TObject>, IIntBusinessObjectService<TObject>
            where TObject : class, IAggregateRoot;
    }
}
