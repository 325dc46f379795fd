/// <summary>
/// A module of a resource shop popup: it deals with the resource the shop is opened for, which
/// the layout sets before the module is built.
/// </summary>
public class ResourceShopModule : FlexGridModule
{
    protected Resource mResourceType = Resource.Coin;

    public Resource ResourceType
    {
        get { return mResourceType; }
        set { mResourceType = value; }
    }
}
