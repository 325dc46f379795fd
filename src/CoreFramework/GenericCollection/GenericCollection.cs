// The namespace CoreFramework.GenericCollection, which SnowballController imports. None of its
// types are in the first commit and SnowballController uses none of them; the declaration makes
// the import resolve.
namespace CoreFramework.GenericCollection
{
}
