/*
 * Hosted service that, when the host starts, initializes the products kits manager and then the
 * units directory manager, awaiting each in turn; stopping does nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Welletec.Vertical.Web.Server
{
	internal class ServerInitializationService : IHostedService
	{
		readonly ProductsKitsManager _ProductsKitsManager;
		readonly UnitsDirectoryManager _UnitsDirectoryManager;

		public ServerInitializationService( ProductsKitsManager productsKitsManager, UnitsDirectoryManager unitsDirectoryManager )
		{
			_ProductsKitsManager = productsKitsManager;
			_UnitsDirectoryManager = unitsDirectoryManager;
		}

		public async Task StartAsync( CancellationToken cancellationToken )
		{
			// The units directory starts only after the products kits finish, and an exception
			// here skips it.
			await _ProductsKitsManager.InitializeAsync( cancellationToken );
			await _UnitsDirectoryManager.InitializeAsync( cancellationToken );
		}

		public Task StopAsync( CancellationToken cancellationToken ) =>
			Task.CompletedTask;
	}
}
