///////////////////
/// StateExtensionAttribute, StateExtension<T>
///
public class StateExtension<T> where T : ISheepState
{
    /// <summary>
    /// The owning state, set by Init before ISheepStateExtendable calls BeginState.
    /// </summary>
    protected T mState;
    
    public void Init(T state)
    {
        mState = state;
    }
    
    public virtual void BeginState() {}
    public virtual void EndState() {}
    /// <summary>
    /// Returns false by default; the value goes back to the owning state through UpdateExtension.
    /// </summary>
    public virtual bool Update() { return false; }
}

/// <summary>
/// Multiple uses let one state class register one extension type per environment; the first match
/// found is used.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
public class StateExtensionAttribute : System.Attribute
{
    public StateExtensionAttribute(Environments _environment, System.Type _type)
    {
        environment = _environment;
        type = _type;
    }

    public Environments environment {get; private set;}
    public System.Type type {get; private set;}
}
