/*
 * Reads one presentation model description from a profile: it finds the PresentationModels node
 * under the database's node, picks the child whose name equals the model name, and maps that
 * child's parameters into a PresentationModelDto. GetParameter supplies each scalar field and
 * falls back to a default when a parameter is absent or stored with another value type. Items
 * holds JSON that is deserialized into the item list. A missing child list, model or parameter
 * list yields null.
 */
namespace Welletec.Vertical.Web.Server;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web;
using Welletec.Common.Web.Profiles;

/// <summary>
/// Загрузчик для моделей представления.
/// </summary>
static class PresentationModelLoader
{
	/// <summary>
	/// Получить модель представления.
	/// </summary>
	/// <param name="profile"> Профиль, откуда брать параметры.</param>
	/// <param name="databaseName"> Имя базы данных.</param>
	/// <param name="modelName"> Имя модели.</param>
	/// <param name="cancellationToken"> Токен отмены операции.</param>
	/// <returns> Описание модели, если не удалось получить данные, то null.</returns>
	/// <exception cref="InvalidOperationException"></exception>
	/// <exception cref="ArgumentNullException"></exception>
	public static async Task<PresentationModelDto?> GetPresentationModel(Profile profile, string databaseName, string modelName, CancellationToken cancellationToken)
	{
		if (profile is null)
			throw new ArgumentNullException(nameof(profile));

		if (string.IsNullOrEmpty(modelName))
			throw new ArgumentNullException(nameof(modelName));

		if (string.IsNullOrEmpty(databaseName))
			throw new ArgumentNullException(nameof(databaseName));

		// The node path is the database name followed by PresentationModels; unlike the later
		// lookups, a missing node here throws instead of returning null.
		var presentationModelsNode = await profile.GetNodeAsync(new List<string>() { databaseName, "PresentationModels" }, cancellationToken);

		if (presentationModelsNode is null)
			throw new InvalidOperationException("Не удалось получить перечень описаний моделей представления из профиля");

		try
		{
			var childModels = await presentationModelsNode.ChildNodes.GetAllAsync(cancellationToken);
			if (childModels is null)
				return null;

			// Names are compared exactly, so case matters; if names repeat, the first child wins.
			var modelNode = childModels.FirstOrDefault(node => node.Name == modelName);
			if (modelNode is null)
				return null;

			var parameters = await modelNode.Parameters.GetAllAsync(cancellationToken);
			if (parameters is null)
				return null;

			var resultModelName = modelNode.Name;
			var id = GetParameter(parameters, "Id", ProfileParameterValueType.String, string.Empty);
			var name = GetParameter(parameters, "DisplayName", ProfileParameterValueType.String, string.Empty);
			var description = GetParameter(parameters, "Description", ProfileParameterValueType.String, string.Empty);

			// Flags are stored as ints and any nonzero value means true; by default a model is not
			// system and is visible.
			var isSystem = GetParameter(parameters, "IsSystem", ProfileParameterValueType.Int, (int)0);
			var isVisible = GetParameter(parameters, "IsVisible", ProfileParameterValueType.Int, (int)1);

			var items = GetParameter(parameters, "Items", ProfileParameterValueType.String, string.Empty);
			return new PresentationModelDto
			{
				Id = id,
				Name = resultModelName,
				DisplayName = name,
				Description = description,
				IsSystem = isSystem != 0,
				IsVisible = isVisible != 0,
				Items = JsonSerializer.Deserialize<List<PresentationModelItemDto>>(items) ?? [],
			};
		}
		catch (Exception ex)
		{
			// Any failure inside the try block is wrapped here, and the original exception is kept
			// as the inner exception.
			throw new InvalidOperationException("Не удалось получить описание модели представления из профиля", ex);
		}
	}

	/// <summary>
	/// Takes the first parameter with the given name; a type mismatch returns the default, e.g.
	/// IsVisible stored as a string gives 1.
	/// </summary>
	internal static T GetParameter<T>(List<ProfileParameter> parameters, string name, ProfileParameterValueType type, T defaultValue)
	{
		var parameter = parameters.FirstOrDefault(item => item.Name == name);
		if (parameter is null || parameter.ValueType != type)
			return defaultValue;

		return parameter.GetValueAs<T>()!;
	}
}
