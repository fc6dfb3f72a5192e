/*
 * Parameter object for material assets, carrying a material type name that is read and assigned
 * implicitly.
 */
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Assets
{
	[UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature)]
	public class MaterialParameters
	{
		#region Properties

		public string MaterialTypeName { get; set; }

		#endregion
	}
}
