/*
 * Creates the controller and the web control for a menu item by its type.
 */
namespace Campus.Learning.UniversalPlayer
{
    public interface INodeBuilder
    {
        INodeController GetNodeController(IMenuItem node, HTMLProcessor htmlProcessor);
        INodeControl GetNodeControl(IMenuItem node);
    }
}
