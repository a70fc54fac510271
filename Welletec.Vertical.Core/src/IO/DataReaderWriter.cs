using System;
using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core.IO
{
	/// <summary>
	/// Базовый класс для чтения и записи информации о модели через источник данных
	/// </summary>
	/// <typeparam name="T">Тип репозитория, через который выполняется работа с данными</typeparam>
	abstract class DataReaderWriter<T> : IDisposable where T : class 
	{
		readonly T _Repository;
		bool _IsDisposed;

		public abstract TechModelDto ReadModel();

		public abstract TechVersionInfo ReadModelVersion();

		public abstract void WriteModel(TechModelDto model);

		protected DataReaderWriter(T repository)
		{
			// A null repository is rejected here, so Repository is never null.
			_Repository = repository ?? throw new ArgumentNullException("repository");
		}

		#region IDisposable

		/// <summary>
		/// The finalizer passes false so the repository, itself a managed object, is not touched
		/// during finalization.
		/// </summary>
		~DataReaderWriter()
		{
			Dispose(false);
		}

		/// <summary>
		/// Индикатор наличия освобожденных ресурсов
		/// </summary>
		protected bool IsDisposed 
		{ 
			get
			{
				return _IsDisposed;
			}
		}

		/// <summary>
		/// Репозиторий, через который выполняется работа с данными
		/// </summary>
		protected T Repository 
		{
			get
			{
				return _Repository;
			}
		}

		/// <summary>
		/// Disposal is reachable only through an IDisposable reference, since the method is
		/// implemented explicitly.
		/// </summary>
		void IDisposable.Dispose()
		{
			// Dispose of the managed and unmanaged resources.
			Dispose(true);

			// Tell the garbage collector that Dispose doesn't have to be called.
			GC.SuppressFinalize(this);
		}

		void Dispose(bool disposing)
		{
			// Repeated calls do nothing, so the repository is disposed at most once.
			if (!_IsDisposed)
			{
				if (disposing)
				{
					// Освобождение управляемых ресурсов
					var disposableRepo = _Repository as IDisposable;
					if (disposableRepo != null)
					{
						disposableRepo.Dispose();
					}
				}

				_IsDisposed = true;
			}
		}
		#endregion
	}
}
