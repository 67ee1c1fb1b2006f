/*
 * Declares the steps an internal texture packer supplies for building atlases: making source
 * textures readable, computing atlas rectangles, then creating the atlas textures. The two
 * IEnumerator methods run as coroutines and report progress through ProgressUpdateDelegate.
 * Rectangle calculation returns its AtlasPackingResult array directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DigitalOpus.MB.Core;

namespace DigitalOpus.MB.Core
{
    internal interface MB_ITextureCombinerPacker
    {
        System.Collections.IEnumerator ConvertTexturesToReadableFormats(ProgressUpdateDelegate progressInfo, MB3_TextureCombiner.CombineTexturesIntoAtlasesCoroutineResult result,
                                                                MB3_TextureCombinerPipeline.TexturePipelineData data, MB3_TextureCombiner combiner, 
                                                                MB2_EditorMethodsInterface textureEditorMethods, MB2_LogLevel LOG_LEVEL);
        AtlasPackingResult[] CalculateAtlasRectangles(MB3_TextureCombinerPipeline.TexturePipelineData data, bool doMultiAtlas, MB2_LogLevel LOG_LEVEL);
        /// <summary>
        /// Takes a single AtlasPackingResult, the element type of the array
        /// CalculateAtlasRectangles returns, plus an atlases array to work on.
        /// </summary>
        System.Collections.IEnumerator CreateAtlases(ProgressUpdateDelegate progressInfo, MB3_TextureCombinerPipeline.TexturePipelineData data, MB3_TextureCombiner combiner,
                                                    AtlasPackingResult packedAtlasRects, Texture2D[] atlases, 
                                                    MB2_EditorMethodsInterface textureEditorMethods, 
                                                    MB2_LogLevel LOG_LEVEL);
    }
}
