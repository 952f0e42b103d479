using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Infrastructure.Repositories
{
    public abstract class RRepositoryOfDeletable<T, U> : RRepository<T, U>, IRRepositoryOfDeletable<T, U>
        where T : class, IDeletableEntity<U>
    {
        protected RRepositoryOfDeletable(IDataAccessor dataAccessor)
            : base(dataAccessor)
        {
        }

        public virtual T FindEvenIfDeleted(U id)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .SingleOrDefault(x => x.Id.Equals(id));
        }

        public virtual IEnumerable<T> GetAll(
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .OrderByDescending(x => x.CreatedAt)
                .GetSkipped(offset, limit)
                .AsEnumerable();
        }

        public override T Find(U id)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .SingleOrDefault(x => x.Id.Equals(id));
        }


        public override T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .FirstOrDefault(predicate);
        }

        public override IEnumerable<T> Get(
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(x => x.CreatedAt)
                .GetSkipped(offset, limit)
                .AsEnumerable();
        }

        public override IEnumerable<T> GetOrdered(
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
             .Where(x => !x.IsDeleted)
             .OrderBy(orderBy)
             .Skip(offset)
             .Take(limit)
             .AsEnumerable();
        }
        public override IEnumerable<T> GetOrderedDescendingly(
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .GetSkipped(offset, limit)
                .AsEnumerable();
        }

        public override IEnumerable<V> GetFieldsOrdered<V>(
            Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(orderBy)
                .Select(selector)
                .GetSkipped(offset, limit)
                .AsEnumerable();
        }
        public override IEnumerable<V> GetFieldsOrderedDescendingly<V>(
            Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .Select(selector)
                .GetSkipped(offset, limit)
                .AsEnumerable();
        }

        public virtual async Task<T> FindEvenIfDeletedAsync(U id)
        {
            return await DataAccessor.GetDataQuery<T, U>()
                .FindAsync(id)
                .ConfigureAwait(false);
        }

        public virtual Task<IEnumerable<T>> GetAllAsync(
            int offset, int limit = 25)
        {
            return Task.FromResult(
                GetAll(offset, limit)
                );
        }
    }
}
