/*
 * Caches tech models per database in IMemoryCache under the key "Model:<database>". On a cache
 * miss it loads the model from the shared profile parameter <database>/Models/Default, and it
 * saves models back to that parameter. Loading deserializes the binary value and adjusts its
 * version, while saving first checks that the version matches the current one. Load failures are
 * logged and become a null result, while save failures throw.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Implementations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Welletec.Vertical.Web.Server
{
	internal class TechModelsManager
	{
		readonly ProfilesClient _ProfilesClient;
		readonly IMemoryCache _Cache;
		readonly ILogger<TechModelsManager> _Logger;

		public TechModelsManager( ProfilesClient profilesClient, IMemoryCache cache, ILogger<TechModelsManager> logger )
		{
			_ProfilesClient = profilesClient;
			_Cache = cache;
			_Logger = logger;
		}

		public async Task<ITechModel> GetAsync( string database, CancellationToken cancellationToken )
		{
			var cacheKey = GetCacheKey( database );
			// A cached entry that is null counts as a miss.
			if ( _Cache.TryGetValue( cacheKey, out ITechModel model ) && model != null )
				return model;

			var modelDto = await LoadAsync( database, cancellationToken );
			// A failed load is not cached, so the next call reads the profile again.
			if ( modelDto == null )
				return null;

			model = TechModelFactory.Load( modelDto );
			_Cache.Set( cacheKey, model );

			return await Task.FromResult( model );
		}

		/// <summary>
		/// The model is built before saving, so invalid data fails before anything is written; the
		/// cache is updated only after SaveAsync succeeds.
		/// </summary>
		public async Task<ITechModel> AddAsync( string database, TechModelDto data, CancellationToken cancellationToken )
		{
			var model = TechModelFactory.Load( data );
			await SaveAsync( database, data, cancellationToken );
			_Cache.Set( GetCacheKey( database ), model );
			return model;
		}

		static string GetCacheKey( string database ) =>
			$"Model:{database}";

		async Task<TechModelDto> LoadAsync( string databaseName, CancellationToken cancellationToken )
		{
			var profile = await Profile.OpenAsync( _ProfilesClient, VerticalEnvironment.ApplicationId, null, cancellationToken );
			if ( profile == null )
			{
				_Logger.LogError( "Не удалось открыть профиль продукта" );
				return null;
			}

			var parameter = await profile.GetParameterAsync( new List<string> { databaseName, "Models", "Default" }, cancellationToken );
			if ( parameter == null )
			{
				_Logger.LogError( "Отсутствует параметр профиля с данными модели технологических данных" );
				return null;
			}

			try
			{
				// If reading the value or deserializing it throws, the catch below logs the error
				// and returns null, the same as the other failures.
				var data = parameter.GetValueAs<byte[]>();
				if ( data.Length == 0 )
				{
					_Logger.LogError( "Не заполнен параметр профиля с данными модели технологических данных" );
					return null;
				}
				var model = TechModelBinarySerializer.Deserialize( data );

				// Модель с основной версией 40 приводится к версии 24.0.0.1
				if ( model.Version.Major == 40 )
				{
					model.Version = new TechVersionInfoDto
					{
						Major = 24,
						Minor = 0,
						Patch = 0,
						Build = 1,
					};
				}
				else
				{
					var modelVersion = new TechVersionInfo( model.Version );
					// Otherwise, when TechVersions.Current and the model's version compare equal
					// under CompareTo with the argument 2, the model's build number is replaced
					// with the current build. Any other version is returned unchanged.
					if ( TechVersions.Current.CompareTo( modelVersion, (ushort)2 ) == 0 )
						model.Version.Build = TechVersions.Current.Build;
				}

				return model;
			}
			catch ( Exception exception )
			{
				_Logger.LogError( exception, "Не удалось прочитать данные модели технологических данных" );
				return null;
			}
		}

		async Task SaveAsync( string databaseName, TechModelDto model, CancellationToken cancellationToken )
		{
			var modelVersion = new TechVersionInfo( model.Version );

			// Saving runs two checks before the profile is opened. CompareTo with 2 must be equal,
			// otherwise the model needs updating, and then the full CompareTo must be equal;
			// either mismatch throws.
			if ( TechVersions.Current.CompareTo( modelVersion, (ushort)2 ) != 0 )
				throw new InvalidOperationException( Resources.ModelNeedsToBeUpdated );
			if ( modelVersion.CompareTo( TechVersions.Current ) != 0 )
				throw new InvalidOperationException( Resources.ThisVersionNotEqualCurrentModelVersion );

			var profile = await Profile.OpenAsync( _ProfilesClient, VerticalEnvironment.ApplicationId, null, cancellationToken );
			if ( profile == null )
			{
				_Logger.LogError( "Не удалось открыть профиль продукта" );
				throw new InvalidOperationException( "Не удалось открыть профиль продукта" );
			}

			// Describes Default as a binary parameter with an empty value. The serialized model is
			// written into it right after.
			var profileParameterDto = new ProfileParameterDto
			{
				Name = "Default",
				Value = string.Empty,
				ValueType = ProfileParameterValueType.Binary
			};

			try
			{
				// Ensures the Default binary parameter exists under <database>/Models before
				// writing; write errors are logged and rethrown.
				var parameter = await profile.EnsureParameterAsync( new List<string> { databaseName, "Models" }, profileParameterDto, cancellationToken );
				await parameter.SetValueAsync( TechModelBinarySerializer.Serialize( model ), cancellationToken );
			}
			catch ( Exception exception )
			{
				_Logger.LogError( exception, "Не удалось записать данные модели технологических данных в профиль" );
				// Rethrowing stops AddAsync from updating the cache after a failed write.
				throw;
			}
		}
	}
}
