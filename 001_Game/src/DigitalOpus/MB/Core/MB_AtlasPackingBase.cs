/*
 * Declares enums choosing source object kind, output destination and renderer type.
 */
namespace DigitalOpus.MB.Core{
    public enum MB_ObjsToCombineTypes {
        prefabOnly, sceneObjOnly, dontCare
    }
    public enum MB_OutputOptions { bakeIntoPrefab, bakeMeshsInPlace, bakeTextureAtlasesOnly, bakeIntoSceneObject }
    public enum MB_RenderType { meshRenderer, skinnedMeshRenderer }
}
