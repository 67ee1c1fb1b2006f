namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// No member has an explicit value, so each integer is the member's position. Inserting or
    /// reordering members changes what stored integers mean.
    /// </summary>
    public enum MB2_LightmapOptions
    {
        //Respects user set lightmap scale and tiling & offset values
        preserve_current_lightmapping,
        //Resets lightmap scale and tiling & offset values
        ignore_UV2,
        //Combined meshes must have UV2 and the layout for lightmap portion of atlas will exactly match each source mesh's lightmap 
        copy_UV2_unchanged,
        //UV2 will be remapped to fit the lightmap portion of the atlas
        generate_new_UV2_layout,
        //This options will modify UV2 of combined mesh. Mesh Baker will copy a texture's UV2 to a separate rectangle of the UV2 layout even
        //if a previous mesh had the exact same texture and lightmap texture. This ensures that an atlas texture cannot bleed across lightmaps.
        copy_UV2_unchanged_to_separate_rects
    }

    /// <summary>
    /// Declared order gives none=0 up to trace=5, so comparing levels numerically treats later
    /// members as more verbose.
    /// </summary>
    public enum MB2_LogLevel
    {
        none,
        error,
        warn,
        info,
        debug,
        trace
    }

    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject, bakeMeshAssetsInPlace, bakeIntoPrefab
    }

    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures,
        MeshBakerTexturePacker,
        MeshBakerTexturePacker_Fast,
        MeshBakerTexturePacker_Horizontal,
        MeshBakerTexturePacker_Vertical
    }

    public enum MB2_ValidationLevel
    {
        none,
        quick,
        robust
    }
}
