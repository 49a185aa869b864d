/*
 * Empty internal class that only declares the Indbo.Resources namespace.
 */
namespace Indbo.Resources
{
    internal class ResourcesNameSpaceDef
    {}
}
