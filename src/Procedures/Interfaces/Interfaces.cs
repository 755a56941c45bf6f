namespace Procedures.Interfaces
{
    /// <summary>
    /// An item of the procedure editor.
    /// </summary>
    public interface IItem
    {
    }

    /// <summary>
    /// An item shown in the procedure editor's tree.
    /// </summary>
    public interface ITreeListViewItem
    {
    }

    /// <summary>
    /// A step that works on one cube.
    /// </summary>
    public interface ICubeAction
    {
    }
}
