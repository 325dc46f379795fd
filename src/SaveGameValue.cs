/*
 * Memberless attribute classes sharing one abstract base; GetPropertiesWithAttributes looks for
 * them on component properties to pick which values are saved.
 */
using System;

public abstract class SaveGameValueBase : Attribute
{
    protected SaveGameValueBase()
    {
    }
}

public class SaveGameValue : SaveGameValueBase
{
    public SaveGameValue()
    {
    }
}

public class DefaultSaveGameValue : SaveGameValueBase
{
    public DefaultSaveGameValue()
    {
    }
}

public class DebugSaveGameValue : SaveGameValueBase
{
    public DebugSaveGameValue()
    {
    }
}

public class LocalSaveGameValue : SaveGameValueBase
{
    public LocalSaveGameValue()
    {
    }
}
