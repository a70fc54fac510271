using System;

namespace Welletec.Vertical.Core.Loodsman
{
	internal class TechAction : ITechAction
	{
		#region Constructor
		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="data">Дто с данными о техническом действии.</param>
		public TechAction(TechActionDto data)
		{
			// The DTO values are copied once here; later changes to the DTO do not reach this
			// object.
			Date = data.Date;
			AuthorName = data.AuthorName;
			AuthorFullName = data.AuthorFullName;
		}
		#endregion
		/// <summary>
		/// Дата действия.
		/// </summary>
		public DateTime? Date { get; }

		/// <summary>
		/// Имя автора действия.
		/// </summary>
		public string AuthorName { get; }

		/// <summary>
		/// Полное имя автора действия.
		/// </summary>
		public string AuthorFullName { get; }

		public TechActionDto ToDto()
		{
			// Ticks are copied unchanged and only the kind is set to UTC, so a local or
			// unspecified date is relabelled as UTC rather than converted; a null date stays null.
			return new TechActionDto { Date = Date == null ? null : new DateTime(Date.Value.Ticks, DateTimeKind.Utc), AuthorName = AuthorName, AuthorFullName = AuthorFullName };
		}

		#region Explicit implementation of ITechAction
		DateTime? ITechAction.Date => Date;

		string ITechAction.AuthorName => AuthorName;

		string ITechAction.AuthorFullName => AuthorFullName;

		/// <summary>
		/// The explicit interface members just forward to the public ones, so both paths return the
		/// same values.
		/// </summary>
		TechActionDto ITechAction.ToDto()
		{
			return ToDto();
		}
		#endregion
	}
}
