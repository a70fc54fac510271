/*
 * Serves reference data through POST endpoints. Measurements come from the UnitsDirectory
 * singleton converted to a DTO. Every other endpoint maps its route to one fixed JSON file in a
 * DataFiles folder and returns that file through PhysicalFile. The folder is resolved on each
 * request against the process's current working directory, not the application base directory, so
 * starting the server from another directory changes which files are served. Each file endpoint
 * creates the folder when it is absent, but none of them creates or checks the file itself.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;
using Welletec.Common.Web.Swagger;
using Microsoft.AspNetCore.Mvc;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Measurements;
using Welletec.Measurements.DataModels;

namespace Welletec.Vertical.Web
{
	/// <summary>
	/// Контроллер справочнных данных.
	/// </summary>
	[Route("/api/reference-data")]
	[ApiController]
	[SwaggerTag("Reference data")]
	class ReferenceDataController : ControllerBase
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public ReferenceDataController()
		{
		}
		/// <summary>
		/// Получения измерений.
		/// </summary>
		[HttpPost("measurements/get-all")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public ActionResult<MeasurementsDto> GetMeasurements(CancellationToken cancellationToken)
		{
			// Converts whatever UnitsDirectory.Instance holds at call time; no file access is
			// involved.
			return Ok(UnitsDirectory.Instance.ToDto());
		}
		/// <summary>
		/// Загрузка угловых допусков.
		/// </summary>
		[HttpPost("angles/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetAngleData(CancellationToken cancellationToken)
		{
			// angles/get-all serves AngleTolerances.json. The same name is passed as the download
			// name, so the response carries an attachment Content-Disposition with that file name.
			string filename = "AngleTolerances.json";
			// With the working directory at /srv/app, this resolves to /srv/app/DataFiles, and the
			// file path becomes /srv/app/DataFiles/AngleTolerances.json.
			string path = Path.GetFullPath("./DataFiles");
			// CreateDirectory does nothing when the folder already exists, so concurrent requests
			// reaching this point do not fail. A new folder is created empty.
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			// The content type is application/octet-stream whatever the Produces attribute says.
			// Task.FromResult only wraps a result that is already built; the file is read later,
			// when the framework writes the response.
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка угловых предпочтительных рядов.
		/// </summary>
		[HttpPost("angles/get-preferred-rows")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetAnglePreferredRows(CancellationToken cancellationToken)
		{
			// angles/get-preferred-rows serves AnglePreferredRows.json from the same folder, using
			// the same name for the download.
			string filename = "AnglePreferredRows.json";
            string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
            string file_path = Path.Combine(path, filename);
            // As in the other file endpoints, nothing checks that the file exists before the
            // result is returned. A missing file shows up only when the response is written.
            return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка линейных допусков.
		/// </summary>
		[HttpPost("dimensions/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetDimensionData(CancellationToken cancellationToken)
		{
			// dimensions/get-all serves DimensionTolerances.json; only the file name differs from
			// the angle endpoints.
			string filename = "DimensionTolerances.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка линейных предпочтительных рядов.
		/// </summary>
		[HttpPost("dimensions/get-preferred-rows")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetDimensionPreferredRows(CancellationToken cancellationToken)
		{
			// dimensions/get-preferred-rows serves DimensionPreferredRows.json from the
			// working-directory DataFiles folder.
			string filename = "DimensionPreferredRows.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка геометрических допусков.
		/// </summary>
		[HttpPost("geometrical-tolerances/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetGeometricalToleranceValueData(CancellationToken cancellationToken)
		{
			// geometrical-tolerances/get-all serves GeometricalTolerances.json.
			string filename = "GeometricalTolerances.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка геометрических характеристик с классами.
		/// </summary>
		[HttpPost("geometrical-tolerances/get-characteristics")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetGeometricalCharacteristicData(CancellationToken cancellationToken)
		{
			// geometrical-tolerances/get-characteristics serves GeometricalCharacteristics.json, a
			// separate file from the tolerance values above.
			string filename = "GeometricalCharacteristics.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка параметров шероховатости.
		/// </summary>
		[HttpPost("roughness/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetRoughnessData(CancellationToken cancellationToken)
		{
			// roughness/get-all serves Roughness.json. The folder is created if needed, but an
			// empty folder still leaves this file absent.
			string filename = "Roughness.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка резьб.
		/// </summary>
		[HttpPost("threads/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetThreads(CancellationToken cancellationToken)
		{
			// threads/get-all serves Threads.json, the first of five thread-related files that
			// share the DataFiles folder.
			string filename = "Threads.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}

		/// <summary>
		/// Загрузка предельных отклонений размеров резьбовых поверхностей.
		/// </summary>
		[HttpPost("threads/get-deviations")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetThreadDeviations(CancellationToken cancellationToken)
		{
			// threads/get-deviations serves ThreadDeviations.json.
			string filename = "ThreadDeviations.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}
		/// <summary>
		/// Загрузка длин свинчивания резьбовых поверхностей.
		/// </summary>
		[HttpPost("threads/get-engagement-lengths")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetThreadEngagementLengths(CancellationToken cancellationToken)
		{
			// threads/get-engagement-lengths serves ThreadEngagementLengths.json.
			string filename = "ThreadEngagementLengths.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}
		/// <summary>
		/// Загрузка допусков резьбовых поверхностей.
		/// </summary>
		[HttpPost("threads/tolerances/get-all")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetThreadTolerances(CancellationToken cancellationToken)
		{
			// threads/tolerances/get-all serves ThreadTolerances.json. The route nests under
			// threads/tolerances, but the file sits directly in DataFiles with no subfolder.
			string filename = "ThreadTolerances.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}
		/// <summary>
		/// Загрузка правил формирования обозначения допуска резьбовых поверхностей.
		/// </summary>
		[HttpPost("threads/tolerances/get-masks")]
		[Consumes("application/json")]
		[Produces("application/json")]
		[ProducesResponseType((int)HttpStatusCode.OK)]
		public async Task<PhysicalFileResult> GetThreadToleranceMasks(CancellationToken cancellationToken)
		{
			// threads/tolerances/get-masks serves ThreadToleranceMasks.json, built into a path the
			// same way as every other file endpoint here.
			string filename = "ThreadToleranceMasks.json";
			string path = Path.GetFullPath("./DataFiles");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			string file_path = Path.Combine(path, filename);
			// The returned result is executed by the framework after this method ends, so any read
			// error appears only during the response write.
			return await Task.FromResult(PhysicalFile(file_path, "application/octet-stream", filename));
		}
	}
}
