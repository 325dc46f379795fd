// The namespace Helpers, which EnvironmentsManager imports. None of its types are in the first
// commit and EnvironmentsManager uses none of them; the declaration makes the import resolve.
namespace Helpers
{
}
