/*
 * Declares generic repository contracts in which a store of IEntity items, looked up by Guid id or
 * by an expression, is also a publisher: IPublisher<T>.Subscribe takes an IConsumer<T>, whose Next
 * receives IEntityChange<T> values that pair an entity with an EntityStatus, and which also has
 * Complete.
 */
using Oblano.Shared.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace Oblano.Shared.Common.Data {
	public enum EntityStatus {
		None,
		Inserting,
		Updated,
		Removing,
	}

	public interface IEntityChange<T> where T : class {
		EntityStatus State { get; }
		T Entity { get; }
	}

	public interface IConsumer<T> where T : class {
		void Next(IEntityChange<T> change);
		void Complete();
	}

	public interface IPublisher<T> where T : class {
		IDisposable Subscribe(IConsumer<T> observer);
	}

	/// <summary>
	/// Changes are kept until Commit; subscribers hear of each change that Commit tried to write.
	/// </summary>
	public interface IRepository<T> : IPublisher<T>, IDisposable where T : class, IEntity {
		IQueryable<T> Find();
		ICollection<T> Find(Expression<Func<T, bool>> expression);
		IPublisher<T> Subscriber();
		T Get(Guid id);
		ICollection<T> Get();
		T Insert(T entity);
		void Add(T entity);
		void Remove(T entity);
		void Remove(Guid id);
		void Update(T entity);
		void Commit();
		ObservableCollection<T> ToBinding();
		bool Exist(Guid id);
		bool Exist(T entity);
	}
}
