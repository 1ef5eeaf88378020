/*
 * Bitmask constants for change flags. The shared flags sit in bits 0 to 2. Each category's own
 * flags start again at bit 10, so animation_local, header_type, hierarchy_nodes, material,
 * mesh_type, view_camera, texture, camera, light_properties and rpc all equal 1024. A mask
 * therefore has meaning only once the kind of element it describes is known, and a flag is tested
 * with a bitwise AND against that category's constants.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET {
public sealed class dirty {

    public const ulong none    = 0b0UL;

    /// <summary>
    /// The three flags here hold the same bit positions for every kind, below the category range
    /// that begins at bit 10.
    /// </summary>
    public const ulong general     = 1UL << 0;
    public const ulong name        = 1UL << 1;
    public const ulong properties  = 1UL << 2;
    /// <summary>
    /// all sets every one of the 64 bits, so it matches any flag of any category, including bits 3
    /// to 9, which no constant here names.
    /// </summary>
    public const ulong all         = ulong.MaxValue;

      // animation
    public const ulong animation_local     = 1UL << 10;
    public const ulong animation_global    = 1UL << 11;

      // header
    public const ulong header_type             = 1UL << 10;
    /// <summary>
    /// Header flags run contiguously from header_type at bit 10 up to header_init_completed at bit
    /// 14.
    /// </summary>
    public const ulong header_process          = 1UL << 11;
    public const ulong header_target_app       = 1UL << 12;
    public const ulong header_creator          = 1UL << 13;
    public const ulong header_init_completed   = 1UL << 14;

      // hierarchy
    public const ulong hierarchy_nodes          = 1UL << 10;

      // material
    public const ulong material                 = 1UL << 10;
    /// <summary>
    /// Material flags cover bits 10 to 18, one per map after the general material bit.
    /// </summary>
    public const ulong material_albedo_map      = 1UL << 11;
    public const ulong material_normal_map      = 1UL << 12;
    public const ulong material_emissive_map    = 1UL << 13;
    public const ulong material_alpha_map       = 1UL << 14;
    public const ulong material_reflectivity_map = 1UL << 15;
    public const ulong material_roughness_map   = 1UL << 16;
    public const ulong material_metalness_map   = 1UL << 17;
    public const ulong material_displacement_map = 1UL << 18;

      // mesh
    public const ulong mesh_type               = 1UL << 10;
    /// <summary>
    /// Mesh flags use bits 10 to 26. The fourteen buffer flags from mesh_indices onward follow the
    /// order of MeshBuffers.All.
    /// </summary>
    public const ulong mesh_instances          = 1UL << 11;
    public const ulong mesh_material           = 1UL << 12;
    public const ulong mesh_indices            = 1UL << 13;
    public const ulong mesh_positions          = 1UL << 14;
    public const ulong mesh_normals            = 1UL << 15;
    public const ulong mesh_uvs0                = 1UL << 16;
    public const ulong mesh_uvs1                = 1UL << 17;
    public const ulong mesh_uvs2                = 1UL << 18;
    public const ulong mesh_uvs3                = 1UL << 19;
    public const ulong mesh_color0               = 1UL << 20;
    public const ulong mesh_color1               = 1UL << 21;
    public const ulong mesh_color2               = 1UL << 22;
    public const ulong mesh_color3               = 1UL << 23;
    public const ulong mesh_data               = 1UL << 24;
    public const ulong mesh_tangent            = 1UL << 25;
    public const ulong mesh_blend_info          = 1UL << 26;
    /// <summary>
    /// Every operand is a distinct single bit, so XOR gives the same result as OR. Bits 13 through
    /// 26 combine to 2^27 minus 2^13, which is 134209536 or 0x7FFE000.
    /// </summary>
    public const ulong mesh_geometry_any        = mesh_indices
                                                ^ mesh_positions
                                                ^ mesh_normals
                                                ^ mesh_uvs0
                                                ^ mesh_uvs1
                                                ^ mesh_uvs2
                                                ^ mesh_uvs3
                                                ^ mesh_color0
                                                ^ mesh_color1
                                                ^ mesh_color2
                                                ^ mesh_color3
                                                ^ mesh_data
                                                ^ mesh_tangent
                                                ^ mesh_blend_info;

      // views
    public const ulong view_enable = 1UL << 11;
    /// <summary>
    /// Within views, view_camera takes bit 10 and view_enable takes bit 11.
    /// </summary>
    public const ulong view_camera = 1UL << 10;

      // texture
    public const ulong texture     = 1UL << 10;

      // camera
    public const ulong camera      = 1UL << 10;

      // light source
    public const ulong light_properties = 1UL << 10;

      // rpc
    public const ulong rpc         = 1UL << 10;
}

} // LiveSyncNET
