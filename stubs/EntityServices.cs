// Stand-in for the company-file server, which is not in this repo: minimal entities and the entity
// services over the company file's in-memory store.
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.API.Core;
using VALNEVIK.Huxley.Services.API.EntityServices;

namespace VALNEVIK.Huxley.Stubs
{
    public abstract class Entity : IAggregateRoot
    {
        public int Id { get; set; }
    }

    public class Account : Entity, IAccount
    {
    }

    public class Card : Entity, ICard
    {
    }

    public class Job : Entity, IJob
    {
    }

    public class Category : Entity, ICategory
    {
    }

    public class TaxCode : Entity, ITaxCode
    {
    }

    public class AccountTreeNodeSummary : IAccountTreeNodeSummary
    {
        public int AccountId { get; set; }
    }

    /// <summary>
    /// Finds the entities of one kind in the company file's store by id; the session is not used.
    /// </summary>
    public class EntityService<T> : IBusinessObjectService<T>, IIntBusinessObjectService<T>, ISAPIBusinessObjectService<T>
        where T : class, IAggregateRoot
    {
        private readonly IEnumerable<IAggregateRoot> _store;

        public EntityService(IEnumerable<IAggregateRoot> store)
        {
            _store = store;
        }

        protected IEnumerable<T> Items
        {
            get { return _store.OfType<T>(); }
        }

        public T GetItemById(IDataSession session, int id)
        {
            return Items.FirstOrDefault(x => x.Id == id);
        }

        public bool ItemExists(IDataSession session, int id)
        {
            return GetItemById(session, id) != null;
        }
    }

    public class AccountService : EntityService<IAccount>, ISAPIAccountService
    {
        public AccountService(IEnumerable<IAggregateRoot> store) : base(store) { }

        public IEnumerable<IAccountTreeNodeSummary> GetAccountTreeSummary()
        {
            return Items.Select(x => new AccountTreeNodeSummary { AccountId = x.Id }).ToList();
        }
    }

    public class CardService : EntityService<ICard>, ISAPICardService
    {
        public CardService(IEnumerable<IAggregateRoot> store) : base(store) { }
    }

    public class JobService : EntityService<IJob>, ISAPIJobService
    {
        public JobService(IEnumerable<IAggregateRoot> store) : base(store) { }
    }

    public class CategoryService : EntityService<ICategory>, ISAPICategoryService
    {
        public CategoryService(IEnumerable<IAggregateRoot> store) : base(store) { }
    }

    public class TaxCodeService : EntityService<ITaxCode>, ISAPITaxCodeService
    {
        public TaxCodeService(IEnumerable<IAggregateRoot> store) : base(store) { }
    }
}
