/*
 * Defines 29 tag strings as constants and repeats all of them, in declaration order, in the All
 * array. Callers can use one tag by its constant or enumerate the full set.
 */
using System;

namespace Welletec.Vertical.Web.Server
{
	internal static class SwaggerTags
	{
		// ReSharper disable InconsistentNaming
		public const string ROOT = "Root";
		/// <summary>
		/// The string value is the text of the tag. Changing a value changes every place that uses
		/// the tag, while renaming only the constant does not.
		/// </summary>
		public const string TECHNOLOGIES = "Technologies";
		public const string VARIATIVE_TECHNOLOGIES = "Variative technologies";
		public const string OBJECTS = "Objects";
		public const string OBJECT = "Object";
		public const string OBJECT_ATTRIBUTES = "Object attributes";
		public const string OBJECT_CHILDREN = "Object children";
		public const string OBJECT_FILES = "Object files";
		public const string OBJECT_NUMERATORS = "Object numerators";
		public const string OBJECT_PERMISSIONS = "Object permissions";
		public const string OBJECT_SECONDARY_VIEWS = "Object secondary views";
		public const string OBJECTS_GATHERING = "Objects gathering";
		public const string CONTROLLED_PARAMETERS = "Controlled parameters";
		public const string LINKS = "Links";
		public const string LINKS_ENTRIES = "Links entries";
		public const string CHECKOUTS = "Checkouts";
		public const string DYNAMIC_STRUCTURE = "Dynamic structure";

		/// <summary>
		/// The blank lines only split the tags into groups. All lists them as one flat sequence.
		/// </summary>
		public const string DOCUMENTATION_BUILDER = "Documentation builder";
		public const string DOCUMENTATION_PACKAGES = "Documentation packages";
		public const string DOCUMENTATION_DESIGNATIONS = "Documentation designations";
		public const string DOCUMENTATION_TEMPLATES = "Documentation templates";

		public const string CONFIGURATION = "Configuration";

		public const string CLIENT_SESSION = "Client session";
		public const string CLIENT_TECHNOLOGIES = "Client technologies";
		public const string CLIENT_OBJECTS_TREE = "Client objects tree";

		public const string C3D_SESSIONS = "C3d sessions";

		public const string ADMINISTRATION = "Administration";

		public const string MODEL = "Model";

		/// <summary>
		/// Any constant added here must also be appended to All below, which repeats each tag by
		/// hand; nothing makes the compiler check that the two lists agree.
		/// </summary>
		public const string REFERENCE_DATA = "Reference data";
		// ReSharper restore InconsistentNaming

		public static readonly string[] All = new[]
		{
			ROOT,
			TECHNOLOGIES,
			VARIATIVE_TECHNOLOGIES,
			OBJECTS,
			OBJECT,
			OBJECT_ATTRIBUTES,
			OBJECT_CHILDREN,
			OBJECT_FILES,
			OBJECT_NUMERATORS,
			OBJECT_PERMISSIONS,
			OBJECT_SECONDARY_VIEWS,
			OBJECTS_GATHERING,
			CONTROLLED_PARAMETERS,
			LINKS,
			LINKS_ENTRIES,
			CHECKOUTS,
			DYNAMIC_STRUCTURE,
			DOCUMENTATION_BUILDER,
			DOCUMENTATION_PACKAGES,
			DOCUMENTATION_DESIGNATIONS,
			DOCUMENTATION_TEMPLATES,
			CONFIGURATION,
			CLIENT_SESSION,
			CLIENT_TECHNOLOGIES,
			CLIENT_OBJECTS_TREE,
			C3D_SESSIONS,
			ADMINISTRATION,
			MODEL,
			REFERENCE_DATA
		};
	}
}
