// Stand-in for MeshBaker's texture-combiner types that the project's DigitalOpus interfaces name
// but do not declare (MB3_TextureCombiner, MB3_TextureCombinerPipeline, MB2_EditorMethodsInterface,
// AtlasPackingResult, ShaderTextureProperty): empty holders, as nothing here combines textures.
namespace DigitalOpus.MB.Core
{
    public class MB3_TextureCombiner
    {
        public class CombineTexturesIntoAtlasesCoroutineResult
        {
        }
    }

    public class MB3_TextureCombinerPipeline
    {
        public class TexturePipelineData
        {
        }
    }

    public interface MB2_EditorMethodsInterface
    {
    }

    public class AtlasPackingResult
    {
    }

    public class ShaderTextureProperty
    {
    }
}
