/*
 * Builds a tech data repository from the current HTTP request and forwards every member of
 * ITechDataRepository to it. The constructor reads the context header, the database name and the
 * user's roles from the request, loads that database's tech model through TechModelsManager, and
 * opens the underlying repository with TechDataRepositoryFactory. Data change events from that
 * repository are relayed to clients through ClientsNotificationService and are also exposed to
 * subscribers of DataChanged.
 */
using System;
using System.Linq;
using System.Text.Json;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;
using Microsoft.AspNetCore.Http;

namespace Welletec.Vertical.Web.Server
{
	internal class TechDataRepository : ITechDataRepository
	{
		readonly ITechDataRepository _SourceRepository;

		public TechDataRepository( IHttpContextAccessor httpContextAccessor,
			PolynomClient polynomClient, LoodsmanClient loodsmanClient, TechModelsManager modelsManager, ClientsNotificationService clientsNotificationService )
		{
			// A missing header or a missing HttpContext falls back to a serialized default
			// TechDataContextDto, so the deserialization below always has JSON to read.
			var context = httpContextAccessor.HttpContext?.Request.Headers[Globals.VerticalContextHeader].ToString();
			if ( string.IsNullOrEmpty( context ) )
				context = JsonSerializer.Serialize( new TechDataContextDto() );

			var databaseName = httpContextAccessor.HttpContext?.GetDatabaseName();
			if ( string.IsNullOrEmpty( databaseName ) )
				throw new InvalidOperationException( Resources.FailedToDetermineDatabaseName );

			// The constructor blocks on the async model load with .Result. A model already cached
			// by TechModelsManager is returned without reading the profile.
			var model = modelsManager.GetAsync( databaseName, default ).Result;
			if ( model == null )
				throw new InvalidOperationException( Resources.TechModelNotFound );

			var contextDto = JsonSerializer.Deserialize<TechDataContextDto>( context! ) ?? new TechDataContextDto();

			// Roles come from the first claim whose type contains "/role", split on ';'. For
			// example, "Admin;Editor" gives two roles, and no such claim gives an empty list.
			var currentUser = new TechUserInfoDto()
			{
				Roles = httpContextAccessor.HttpContext?.User?.Claims?.FirstOrDefault( claim => claim.Type.Contains( "/role" ) )?.Value?.Split( ';' ).ToList() ?? new()
			};
			_SourceRepository = TechDataRepositoryFactory.Open( loodsmanClient, polynomClient, model, contextDto, currentUser );

			// This handler is attached once per repository instance, before any outside subscriber
			// added through DataChanged.
			_SourceRepository.DataChanged += async ( _, args ) =>
			{
				await clientsNotificationService.SendMessage( args.Data, default );
			};
		}

		public event EventHandler<TechDataChangedEventArgs> DataChanged
		{
			add => _SourceRepository.DataChanged += value;
			remove => _SourceRepository.DataChanged -= value;
		}

		public ITechModel Model => _SourceRepository.Model;

		public ITechObjectsSource Objects => _SourceRepository.Objects;

		public ITechObjectsLinksSource ObjectsLinks => _SourceRepository.ObjectsLinks;

		public ITechObjectsDynamicLinksSource ObjectsDynamicLinks => _SourceRepository.ObjectsDynamicLinks;

		public ITechObjectsLinksSource ObjectsStaticLinks => _SourceRepository.ObjectsStaticLinks;

		public ITechObjectsConfigurationsSource ObjectsConfigurations => _SourceRepository.ObjectsConfigurations;

		public ITechCheckoutsSource Checkouts => _SourceRepository.Checkouts;

		public ITechDataContext Context => _SourceRepository.Context;

		public ITechTemplateManager TemplateManager => _SourceRepository.TemplateManager;

		public ITechCustomDataManager CustomDataManager => _SourceRepository.CustomDataManager;

		public ITechBatchOperations BatchOperations => _SourceRepository.BatchOperations;

		public ITechDocumentationManager DocumentationManager => _SourceRepository.DocumentationManager;

		public ITechTaggedTextLinkResolver TaggedTextLinkResolver => _SourceRepository.TaggedTextLinkResolver;

		public ITechGatheringManager GatheringManager => _SourceRepository.GatheringManager;
	}
}
