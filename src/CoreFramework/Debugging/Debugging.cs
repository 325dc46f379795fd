// The namespace CoreFramework.Debugging, which ObjectPool imports. None of its types are in the
// first commit and ObjectPool uses none of them; the declaration makes the import resolve.
namespace CoreFramework.Debugging
{
}
