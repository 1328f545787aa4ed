/*
 * Five arrow orientations with implicit values, Down at 0 through LeftTop at 4.
 */
namespace Alsaren.Modules.CommentModule
{
    public enum ArrowOrientation
    {
        Down,
        Left,
        Up,
        Right,
        LeftTop
    }
}
