/*
 * Provides write-only repository operations without a reader base class. It holds its own data
 * accessor and forwards updates, range updates, transactions and saves to it, like RURepository
 * but with every member virtual.
 */
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Infrastructure.Repositories
{
	public abstract class URepository<T, U> : IURepository<T, U>
		where T : class, Core.Entities.IEntity<U>
	{
		/// <summary>
		/// Set once by the constructor with no null check, so a null accessor shows up only when a
		/// member first uses it.
		/// </summary>
		protected readonly IDataAccessor DataAccessor;
		protected URepository(IDataAccessor dataAccessor)
		{
			DataAccessor = dataAccessor;
		}
		public virtual void Update(T t)
		{
			DataAccessor.GetDataQuery<T, U>().Update(t);
		}

		public virtual async Task UpdateAsync(T t)
		{
			await DataAccessor.GetDataQuery<T, U>()
				.UpdateAsync(t)
				.ConfigureAwait(false);
		}

		public virtual void UpdateRange(IEnumerable<T> ts)
		{
			DataAccessor.GetDataQuery<T, U>().UpdateRange(ts);
		}

		public virtual async Task UpdateRangeAsync(IEnumerable<T> ts)
		{
			await DataAccessor.GetDataQuery<T, U>()
				.UpdateRangeAsync(ts)
				.ConfigureAwait(false);
		}

		public virtual void RunInATransaction(Action action)
		{
			DataAccessor.RunInATransaction(action);
		}
		public virtual int SaveChanges()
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
