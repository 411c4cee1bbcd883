/*
 * Declares a builder that produces the menu as a single root item.
 */
namespace Campus.Learning.UniversalPlayer
{
    public interface IMenuBuilder
    {
        IMenuItem BuildMenu();
    }
}
