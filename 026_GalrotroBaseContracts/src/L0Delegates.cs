namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Represents a paramterless method performing an action.
    /// </summary>
    public delegate void MisaliaAction();

    /// <summary>
    /// Represents a method performing an action with 2 arguments
    /// </summary>
    public delegate void MisaliaAction<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// Represents a method performing an action with 3 arguments
    /// </summary>
    public delegate void MisaliaAction<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
}
