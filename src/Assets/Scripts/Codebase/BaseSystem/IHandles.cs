/// <summary>
/// Implemented by types that handle an argument of type T through Handle.
/// </summary>
public interface IHandles<T>
{
    void Handle(T args);
}
