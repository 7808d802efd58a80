/*
 * Holds per-request state for rule validation against one company file, with services created
 * through the company file's application. Objects fetched by id are kept in an identity map per
 * type, and existence checks are kept in a separate map of flags. Preferences, accounting
 * properties, the account tree and default accounts load on first read and are then reused.
 * Callers can pre-seed both maps with the inject methods so that later lookups skip the service,
 * and a string-keyed cache lets rules share any result.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.API;
using VALNEVIK.Huxley.Services.API.Core;
using VALNEVIK.Huxley.Services.API.EntityServices;
using VALNEVIK.Huxley.Services.API.Validation;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.ValidationFramework
{
    public class ValidationContext : IValidationContext
    {
        private IIntCompanyPreferences _preferences;
        private IUserPreferences _userPreferences;
        private IAccountingProperties _accountingProperties;
        private IEnumerable<IAccountTreeNodeSummary> _accountTreeSummary;
        private IEnumerable<IDefaultAccountSetting> _defaultAccounts;
        private IIntCompanyFile CompanyFile { get; set; }

        /// <summary>
        /// The validation manager reads this flag to drop warning rules before they run and to
        /// discard warning results afterwards.
        /// </summary>
        public bool IgnoreWarnings { get; set; }

        /// <summary>
        /// Backs TryGetFromCache and SaveInCache; callers choose the keys.
        /// </summary>
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        /// <summary>
        /// Consulted before any service call by both GetObjectById and ItemExists.
        /// </summary>
        private readonly IdentityMapper _identityMapper = new IdentityMapper();

        /// <summary>
        /// Used by ItemExists only when no object for that id is held in the identity map.
        /// </summary>
        private readonly ExistenceMapper _existenceMapper = new ExistenceMapper(); 

        public ValidationContext(IIntCompanyFile companyFile)
        {
            CompanyFile = companyFile;
        }

        public TService GetService<TService>()
        {
            return CompanyFile.Application.CreateService<TService>(CompanyFile);
        }

        public TObject GetObjectById<TService, TObject>(IDataSession session, int id)
            where TService : IBusinessObjectService<TObject>, IIntBusinessObjectService<TObject>
            where TObject : class, IAggregateRoot
        {
            // A held object of type TObject with this id is returned directly; otherwise it is
            // fetched through the service and then remembered.
            var outObj = _identityMapper.GetObjectByTypeAndId<TObject>(id);
            
            if (outObj == null)
            {
                // The created service is cast to reach GetItemById; the cast throws if the service
                // does not implement that interface.
                outObj = ((ISAPIBusinessObjectService<TObject>)CompanyFile.Application.CreateService<TService>(CompanyFile)).GetItemById(session, id);
                // Add ignores null, so an item that is not found is not remembered and is fetched
                // again on the next call.
                _identityMapper.Add(outObj);
                return outObj;
            }

            return outObj;
        }

        public bool ItemExists<TService, TObject>(IDataSession session, int id) 
            where TService : IBusinessObjectService<TObject>, IIntBusinessObjectService<TObject> 
            where TObject : class, IAggregateRoot
        {
            // A held object proves existence, so true is returned without consulting the existence
            // map or the service.
            var outObj = _identityMapper.GetObjectByTypeAndId<TObject>(id);

            if (outObj == null)
            {
                var exists = _existenceMapper.ObjectExists<TObject>(id);

                // A remembered answer, true or false, skips the service; null means no answer is
                // known yet.
                if (exists.HasValue)
                {
                    return exists.Value;
                }
                
                var result = CompanyFile.Application.CreateService<TService>(CompanyFile).ItemExists(session, id);
                // Both positive and negative answers are stored, so asking twice about a missing
                // id 7 calls the service only once.
                _existenceMapper.Add<TObject>(id, result);
                return result;
            }

            return true;
        }

        public void InjectObjectExistsIntoContext<TObject>(int id, bool exists) 
            where TObject : class, IAggregateRoot
        {
            // A pre-recorded flag overrides any earlier answer for the same type and id.
            _existenceMapper.Add<TObject>(id, exists);
        }

        public void InjectObjectIntoContext<TObject>(TObject @object)
            where TObject : class, IAggregateRoot
        {
            // Lets GetObjectById and ItemExists answer from memory for this object; a null object
            // is ignored.
            _identityMapper.Add(@object);
        }

        /// <summary>
        /// The as-cast gives null when the preferences are not IIntCompanyPreferences, and because
        /// ??= retries on null, the service would then be called again on each read.
        /// </summary>
        public IIntCompanyPreferences Preferences => _preferences ??= CompanyFile.Application.CreateService<ICompanyPreferencesService>(CompanyFile).GetPreferences() as IIntCompanyPreferences;

        /// <summary>
        /// Loaded for the current user at first read; later reads reuse that value.
        /// </summary>
        public IUserPreferences UserPreferences => _userPreferences ??= CompanyFile.Application.
                    CreateService<IUserPreferencesService>(CompanyFile)
                    .GetPreferences(CompanyFile.CurrentUser.Id);

        public IAccountingProperties AccountingProperties => _accountingProperties ??= CompanyFile.AccountingProperties;

        public IEnumerable<IAccountTreeNodeSummary> AccountTreeSummary
        {
            get
            {
                // Because a null field triggers loading, a null from the service is fetched again
                // on each read; the same holds for DefaultAccounts.
                if (_accountTreeSummary == null)
                {
                    var accountService = CompanyFile.Application.CreateService<ISAPIAccountService>(CompanyFile);
                    _accountTreeSummary = accountService.GetAccountTreeSummary();
                }

                return _accountTreeSummary;
            }
        }

        public IEnumerable<IDefaultAccountSetting> DefaultAccounts
        {
            get
            {
                if (_defaultAccounts == null)
                {
                    _defaultAccounts = CompanyFile.DefaultAccountSettingsService.GetDefaultAccounts();
                }

                return _defaultAccounts;
            }
        }

        public bool TryGetFromCache(string key, out object result)
        {
            return _cache.TryGetValue(key, out result);
        }

        public void SaveInCache(string key, object result)
        {
            // Indexer assignment inserts or overwrites, so saving the same key twice keeps the
            // last value.
            _cache[key] = result;
        }
    }

    /// <summary>
    /// The outer key is the generic argument used at the call, not the object's runtime type, so an
    /// object added as one type is not found when looked up as another.
    /// </summary>
    internal class IdentityMapper : Dictionary<Type, Dictionary<int, IBusinessObject>>
    {
        public T GetObjectByTypeAndId<T>(int id) where T : class, IBusinessObject
        {
            var typeDictionary = this.GetValueElseDefault(typeof(T));

            return typeDictionary == null ? null : (T)typeDictionary.GetValueElseDefault(id);
        }

        public void Add<T>(T obj) where T : class, IBusinessObject
        {
            if (obj == null) { return; }
            var typeDictionary = this.GetValueOrNew(typeof(T));
            // When the id is already present, the newer instance replaces the stored one.
            if (typeDictionary.ContainsKey(obj.Id))
            {
                typeDictionary[obj.Id] = obj;
                return;
            }

            typeDictionary.Add(obj.Id, obj);
        }
    }

    internal class ExistenceMapper : Dictionary<Type, Dictionary<int, bool?>>
    {
        public bool? ObjectExists<T>(int id) where T : class, IBusinessObject
        {
            var exists = this.GetValueElseDefault(typeof (T));

            // The ?. gives null when no inner map exists yet for the type.
            return exists?.GetValueElseDefault(id);
        }

        public void Add<T>(int id, bool exists) where T : class, IBusinessObject
        {
            var typeDictionary = this.GetValueOrNew(typeof (T));

            if (typeDictionary.ContainsKey(id))
            {
                typeDictionary[id] = exists;
            }
            else
            {
                typeDictionary.Add(id, exists);
            }
        }
    }
}
