/*
 * Furniture anchor kinds stored as a byte; only Default exists.
 */
namespace Core.Building
{
    public enum FurnAnchorType : byte
    {
        Default
    }
}
