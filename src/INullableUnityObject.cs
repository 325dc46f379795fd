/// <summary>
/// Implements to provide isNull extension method on the object receiver.
/// </summary>
public interface INullableUnityObject
{
    // Marker Interface
}
