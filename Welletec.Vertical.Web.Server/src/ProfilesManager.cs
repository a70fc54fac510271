/*
 * Looks up a presentation model by name, first in the application's shared profile (opened with a
 * null user) and then, only if it is not found there, in the given user's profile. An empty or
 * null name returns null without opening any profile, and a profile that fails to open throws
 * InvalidOperationException at either step.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;

namespace Welletec.Vertical.Web.Server
{
	internal static class ProfilesManager
	{
		public static async Task<PresentationModelDto> GetPresentationModel( string presentationModelName,
			string databaseName, ProfilesClient profilesClient, Guid? userId, CancellationToken cancellationToken ) 
		{
			PresentationModelDto presentationModel = null;
			if ( !string.IsNullOrEmpty( presentationModelName ) ) 
			{
				// Сначала ищем в общем профиле
				var profile = await Profile.OpenAsync( profilesClient, VerticalEnvironment.ApplicationId, null, cancellationToken );
				if ( profile == null )
					throw new InvalidOperationException( Resources.TechModelNotFound );

				presentationModel = await PresentationModelLoader.GetPresentationModel( 
					profile, databaseName, presentationModelName, cancellationToken);

				// Only a null result from the shared profile triggers the second lookup, and the
				// user's result is returned as is, so null means the model is in neither profile.
				if ( presentationModel == null ) 
				{
					// Если не найдена - ищем в профиле пользователя
					profile = await Profile.OpenAsync( profilesClient, VerticalEnvironment.ApplicationId, userId, cancellationToken );
					if ( profile == null )
						throw new InvalidOperationException( Resources.TechModelNotFound );

					presentationModel = await PresentationModelLoader.GetPresentationModel( 
						profile, databaseName, presentationModelName, cancellationToken );
				}
			}
			return presentationModel;
		}
	}
}
