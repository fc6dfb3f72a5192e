/*
 * Content pipeline reader that builds SpriteSheetData from a stream by delegating to
 * SpriteSheetDataSerializer; the attribute marks it as instantiated implicitly.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Content;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render.Assets
{
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,
        ImplicitUseTargetFlags.WithMembers)]
    public sealed class SpriteSheetReader : ContentTypeReader<SpriteSheetData>
    {
        [NotNull]
        protected override SpriteSheetData Read([NotNull] ContentReader input,
            [CanBeNull] SpriteSheetData existingInstance)
        {
            // An existing instance is returned unchanged and nothing is read from input.
            existingInstance = existingInstance ?? SpriteSheetDataSerializer.Deserialize(input);
            return existingInstance;
        }
    }
}
