/*
 * Lets the XNA content pipeline load MapData by passing the content stream to MapDataSerializer.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    using Dalvetra.FarmFrenzy2.Gameplay.Map;
    using Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework.Content;

    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public sealed class MapDataReader : ContentTypeReader<MapData>
    {
        [NotNull]
        protected override MapData Read([NotNull] ContentReader input, [CanBeNull] MapData existingInstance)
        {
            // If the pipeline passes an existing instance, it is returned as is and nothing is
            // read from input. Otherwise a new MapData is deserialized.
            return existingInstance ?? MapDataSerializer.Deserialize(input);
        }
    }
}
