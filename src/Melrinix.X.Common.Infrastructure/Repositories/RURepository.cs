/*
 * Adds write operations to the base reader, each forwarding to the data accessor. Updates go
 * through the query returned by GetDataQuery, while transactions and saving go to the accessor
 * itself. Updating and saving are separate calls, and the update methods shown never call
 * SaveChanges.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Infrastructure.Repositories
{
	public abstract class RURepository<TEntity, TEntityId> :
		RRepository<TEntity, TEntityId>, IRURepository<TEntity, TEntityId>
		where TEntity : class, IEntity<TEntityId>
	{
		protected RURepository(IDataAccessor dataAccessor)
			: base(dataAccessor)
		{
		}

		public virtual void Update(TEntity t)
		{
			DataAccessor.GetDataQuery<TEntity, TEntityId>().Update(t);
		}

		public virtual async Task UpdateAsync(TEntity t)
		{
			await DataAccessor.GetDataQuery<TEntity, TEntityId>()
				.UpdateAsync(t)
				.ConfigureAwait(false);
		}

		public virtual void UpdateRange(IEnumerable<TEntity> ts)
		{
			DataAccessor.GetDataQuery<TEntity, TEntityId>().UpdateRange(ts);
		}

		public virtual async Task UpdateRangeAsync(IEnumerable<TEntity> ts)
		{
			await DataAccessor.GetDataQuery<TEntity, TEntityId>()
				.UpdateRangeAsync(ts)
				.ConfigureAwait(false);
		}

		public virtual void RunInATransaction(Action action)
		{
			DataAccessor.RunInATransaction(action);
		}

		/// <summary>
		/// This method is not virtual, unlike SaveChangesAsync, so a subclass cannot override the
		/// synchronous save.
		/// </summary>
		public int SaveChanges()
		{
			return DataAccessor.SaveChanges();
		}

		public virtual async Task<int> SaveChangesAsync()
		{
			return await DataAccessor.SaveChangesAsync()
				.ConfigureAwait(false);
		}
	}
}
