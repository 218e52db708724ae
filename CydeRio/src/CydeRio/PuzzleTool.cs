/*
 * Member names are lower-case with underscores, and ToString returns them exactly, so renaming one
 * changes every string produced from it.
 */
namespace CydeRio
{
    public enum PuzzleTool
    {
        solve_pieces_rotation,
        solve_border_pieces,
        move_inner_pieces_to_dropbar,
        place_preview_on_table,
        snap_to_preview,
        used_snap_to_preview,
        dropbar_piece,
        dropbar_chunk,
        dropbar_piece_group,
        dropbar_max_width
    }
}
